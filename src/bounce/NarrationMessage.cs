/*
 * Shows narration text on a TextMeshPro label, letting callers replace the text and change its
 * colour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace bounce
{
    public class NarrationMessage : MonoBehaviour
    {
        [SerializeField] private TMP_Text _narrationText;
        public void SetNewNarrationMessage(string message)
        {
            _narrationText.text = message;
        }

        public void SetColor(Color color)
        {
            _narrationText.color = color;
        }
    }
}
