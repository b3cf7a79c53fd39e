/*
 * Screen for choosing a playoffs bracket size. A bracket button calls OnBracketSelected, which
 * locks the buttons and opens the settings panel with two callbacks; while that panel is active
 * Update drives it, otherwise Cancel leaves the screen. Accepting configures PlayOffsManager with
 * the bracket type, conference team lists for the largest bracket and a copy of the match
 * settings, then raises the event for the next screen; declining only unlocks the buttons.
 */
using System.Linq;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace bounce
{
    public class PlayoffsBracketSelectorUI : MonoBehaviour
    {
        [FormerlySerializedAs("m_oSettingsPanel"), SerializeField]
        private TournamentSettingsSelectorUI mOSettingsSelectorPanel;
        [SerializeField]
        private TeamSelectUI_Playoffs m_oTeamSelectUI;
        [SerializeField]
        private SelectHumanTeamsUI_Playoffs m_oSelectHumanTeamsUI;
        [SerializeField]
        private Button[] m_aoBracketButtons;
        private Button m_oBracketSelectButton;
        private PlayOffsManager m_oPlayoffsManager;
        private BasketTeamManager m_oBasketTeamManager;
        private int m_iSelectionIndex;
        private bool m_bSettingsEnabled;

        /// <summary>
        /// Caches both scene singletons once; OnSettingsAccepted relies on them being set.
        /// </summary>
        private void Awake()
        {
            m_oBasketTeamManager = SceneSingleton<BasketTeamManager>.Instance;
            m_oPlayoffsManager = SceneSingleton<PlayOffsManager>.Instance;
        }
        private void OnEnable()
        {
            var a_buttons = MenuNavigation.Button.Continue | MenuNavigation.Button.Back;
            SceneSingleton<MenuNavigation>.Instance.setButtons(a_buttons);
            // Buttons are unlocked on every enable, since a previous visit may have left them
            // locked while settings were open.
            setButtonsEnabled(true);
        }
        private void Update()
        {
            // While the settings panel is open it receives this screen's frame updates and Cancel
            // is not checked here, so Cancel goes only to the panel.
            if (mOSettingsSelectorPanel.gameObject.activeSelf)
                mOSettingsSelectorPanel.update();
            else if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UICancel"))
            {
                AudioHelper.PlayUIBack();
                SceneSingleton<EventManager>.Instance.TriggerEvent("BACK");
            }
        }
        private void setButtonsEnabled(bool bEnabled)
        {
            // Clears both enabled and interactable so the buttons neither react to input nor show
            // as interactable while settings are open.
            m_aoBracketButtons.ForEach((button) =>
            {
                button.enabled = bEnabled;
                button.interactable = bEnabled;
            });
        }

        /// <summary>
        /// The index stays stored until the accept callback reads it to pick the bracket type and
        /// next event.
        /// </summary>
        public void OnBracketSelected(int iIndex)
        {
            AudioHelper.PlayUISelect();
            m_iSelectionIndex = iIndex;

            setButtonsEnabled(false);

            mOSettingsSelectorPanel.SetOnDisableAction(this.OnSettingsAccepted);
            mOSettingsSelectorPanel.SetOnNotAcceptedSettings(this.OnSettingsNotAccepted);
            // Both callbacks are registered before enable so the panel knows where to report when
            // it closes.
            mOSettingsSelectorPanel.enable(eGameMode.QUICK_MATCH);
        }

        void OnSettingsNotAccepted()
        {
            AudioHelper.PlayUIBack();
            this.setButtonsEnabled(true);
        }
        private void OnSettingsAccepted(BasketMatchSettings oSettings)
        {
            AudioHelper.PlayUISelect();

            // Index 1 gives PlayOffs16; any index outside 0 to 2 falls back to PlayOffs8.
            ePlayOffsType type = m_iSelectionIndex switch
            {
                0 => ePlayOffsType.PlayOffs8,
                1 => ePlayOffsType.PlayOffs16,
                2 => ePlayOffsType.PlayOffs32,
                _ => ePlayOffsType.PlayOffs8
            };

            m_oPlayoffsManager.SetupPlayOffsTypeSlot(type);

            // Only the 32-team bracket fills the per-conference id lists, taking every team from
            // BasketTeamManager in its listed order.
            if (m_iSelectionIndex == 2)
            {
                m_oPlayoffsManager.PlayingPlayOffsTournament.WesternPlayingTeamIds = m_oBasketTeamManager.getTeams()
                    .Where(team => team.m_eConference == BasketTeam.eConference.WESTERN)
                        .Select(team => team.m_iTeamUniqueId)
                          .ToArray();
                m_oPlayoffsManager.PlayingPlayOffsTournament.EasternPlayingTeamIds = m_oBasketTeamManager.getTeams()
                   .Where(team => team.m_eConference == BasketTeam.eConference.EASTERN)
                       .Select(team => team.m_iTeamUniqueId)
                         .ToArray();
            }

            // Copies each chosen value into save data that becomes the tournament's settings
            // below.
            var settingData = new MatchSettingsSaveData()
            {
                m_iDifficulty = oSettings.m_iDifficulty,
                m_iPeriodLengthInSeconds = oSettings.m_iPeriodLengthInSeconds,
                m_iMaxPossessionInSeconds = oSettings.m_iMaxPossessionInSeconds,
                m_iBallType = oSettings.m_iBallType,
                m_oBestOf = oSettings.m_iBestOf
            };
            DebugManager.log(settingData.m_oBestOf.ToString(), eLogFlags.TALREFEN);

            m_oTeamSelectUI.m_bComingBack = false;

            m_oPlayoffsManager.PlayingPlayOffsTournament.GetPlayOffsSettings = settingData;

            // Example: index 2 raises SELECT_HUMANS_TEAMS_PLAYOFF, while 0, 1 or any other index
            // raise SELECT_TEAMS_PLAYOFF.
            SceneSingleton<EventManager>.Instance.TriggerEvent(m_iSelectionIndex == 2 ? "SELECT_HUMANS_TEAMS_PLAYOFF" : "SELECT_TEAMS_PLAYOFF");
        }
    }
}
