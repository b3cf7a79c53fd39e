/*
 * Holds inspector references to a canvas, a text field and a team.
 */
using UnityEngine;

namespace bounce
{
    public class TeamDebug : MonoBehaviour
    {
        [SerializeField] private GameObject m_oCanvas;
        [SerializeField] private TMPro.TMP_Text m_oText;

        private TeamEntity m_oTeam;
    }
}
