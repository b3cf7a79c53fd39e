/*
 * Shows the two team logos for the upcoming match and waits for player 0 to confirm or back out.
 * Awake caches the scene managers. OnEnable reads the current match settings on each activation.
 * Update polls submit before cancel. Submit raises "SelectSide". Cancel raises a back event for
 * whichever mode is flagged and then clears both mode flags.
 */
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    public class SeasonMatchDisplayUI : MonoBehaviour
    {
        [SerializeField]
        private Image m_oLeftTeamLogo;
        [SerializeField]
        private Image m_oRightTeamLogo;

        private SeasonManager m_oSeasonManager;
        private BasketTeamManager m_oBasketTeamManager;
        private PlayOffsManager m_oPlayOffsManager;

        private BasketTeam m_oBasketTeamA;

        private BasketTeam m_oBasketTeamB;


        private GameCommon m_oGameCommon;

        void Awake()
        {
            m_oSeasonManager = SceneSingleton<SeasonManager>.Instance;
            m_oBasketTeamManager = SceneSingleton<BasketTeamManager>.Instance;
            m_oGameCommon = SceneSingleton<GameCommon>.Instance;
            m_oPlayOffsManager = SceneSingleton<PlayOffsManager>.Instance;

        }

        /// <summary>
        /// The logos are read here rather than in Awake, so a match set up between activations
        /// shows its own teams.
        /// </summary>
        void OnEnable()
        {
            BasketMatchSettings oMatchSettings = m_oGameCommon.getMatchSettings();
            m_oLeftTeamLogo.sprite = oMatchSettings.m_oTeam0.getLogoSprite();
            m_oRightTeamLogo.sprite = oMatchSettings.m_oTeam1.getLogoSprite();
        }

        void Update()
        {
            // Only player 0's input counts. Submit is tested first, so if both are pressed in one
            // frame, the accept action wins.
            if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UISubmit"))
            {
                acceptAction();
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UICancel"))
            {
                backAction();
            }
        }

        private void backAction()
        {
            // The season flag is tested first, so if both flags are set, only BACK_SEASON is
            // raised.
            if (m_oSeasonManager.IsPlayingSeasonMatch == true)
            {
                SceneSingleton<EventManager>.Instance.TriggerEvent("BACK_SEASON");
            }
            else if (m_oPlayOffsManager.IsPlayingPlayOffs == true)
            {
                SceneSingleton<EventManager>.Instance.TriggerEvent("BACK_PLAYOFFS");
            }

            // Both flags are cleared even when neither was set, which leaves no mode marked as
            // playing after backing out.
            m_oSeasonManager.IsPlayingSeasonMatch = false;
            m_oPlayOffsManager.IsPlayingPlayOffs = false;

        }

        private void acceptAction()
        {
            SceneSingleton<EventManager>.Instance.TriggerEvent("SelectSide");

            AudioHelper.PlayUISelect();
        }
    }
}
