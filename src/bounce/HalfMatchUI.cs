/*
 * Fills the half-time screen with both teams' abbreviations, icons and scores when it is enabled.
 * It also hides the in-game scoreboard, turns on menu navigation and shows only the menu crowds.
 * Disabling it undoes those three switches.
 */
using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    public class HalfMatchUI : MonoBehaviour
    {
        [SerializeField] private RTLTextMeshPro m_oNameTeam0;
        [SerializeField] private RTLTextMeshPro m_oNameTeam1;
        [SerializeField] private RTLTextMeshPro m_oScoreLeft;
        [SerializeField] private RTLTextMeshPro m_oScoreRight;
        [SerializeField] private Image m_oLeftLogo;
        [SerializeField] private Image m_oRightLogo;

        private void OnEnable()
        {
            SceneSingleton<InGameUI>.Instance.setScoreBoardVisibility(false);

            MatchState matchState = StateMachineSingleton<GameplayManager>.Instance.m_oMatchState;

            m_oNameTeam0.text = matchState.m_aoTeam0.getAbreviation();
            m_oNameTeam1.text = matchState.m_aoTeam1.getAbreviation();

            m_oLeftLogo.sprite = matchState.m_aoTeam0.getIcon();
            m_oRightLogo.sprite = matchState.m_aoTeam1.getIcon();

            // Score index 0 belongs to team 0 on the left, and index 1 to team 1 on the right.
            m_oScoreLeft.text = matchState.m_aiScore[0].ToString();
            m_oScoreRight.text = matchState.m_aiScore[1].ToString();

            SceneSingleton<MenuNavigation>.Instance.setEnabled(true);
            SceneSingleton<CrowdManager>.Instance.showOnlyMenuCrowds(true);
		}

        private void OnDisable()
        {
            // Only the menu navigation call is null-conditional here, so the scoreboard and crowd
            // singletons must still exist when this runs.
            SceneSingleton<MenuNavigation>.Instance?.setEnabled(false);
            SceneSingleton<InGameUI>.Instance.setScoreBoardVisibility(true);
            SceneSingleton<CrowdManager>.Instance.showOnlyMenuCrowds(false);
        }
    }
}
