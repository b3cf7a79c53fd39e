using TMPro;
using UnityEngine;

namespace bounce
{
    /// <summary>
    /// The pop-up of the practice's fake pause: the button to press, shown at a place of the
    /// screen.
    /// </summary>
    public class PracticePauseButton : MonoBehaviour
    {
        [SerializeField] Animator m_oAnimator;
        [SerializeField] TMP_Text m_oText;

        public Animator Animator => m_oAnimator;

        public void play(string _sAnimation)
        {
            Utils.play(m_oAnimator, _sAnimation);
        }

        public void SetPosition(Vector2 _v2Position)
        {
            GetComponent<RectTransform>().anchoredPosition = _v2Position;
        }

        public void SetText(string _sText)
        {
            m_oText.text = _sText;
        }
    }
}
