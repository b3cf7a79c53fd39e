/*
 * Builds a team-picking grid for starting a new season and turns the chosen team and match
 * settings into a new season slot. Awake clones one grid element per team and wires them into a
 * MatrixNavigator. Update sends input either to the open settings panel or to the grid. Submitting
 * a team opens the settings panel with onSettingsAccepted as its action. That action creates the
 * tournament slot, stores the settings on it and raises CONTINUE_SEASON.
 */
namespace bounce
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Serialization;
    using UnityEngine.UI;
    using System.Linq;

    public class NewSeasonMenuUI : MonoBehaviour
    {
        [SerializeField] private Transform m_oGrid = null;
        [SerializeField] private SelectTeamElement m_oTeamElement = null;
        [SerializeField] private RectTransform m_oTeamSelector;
        
        [SerializeField] private Image m_SelectedTeamLogo = null;
        
        [FormerlySerializedAs("m_oSettingsPanel")]
        [SerializeField] private TournamentSettingsSelectorUI mOSettingsSelectorPanel;

        [SerializeField] private SelectTeamElement[] m_aoSelectTeamElements = null;
        [SerializeField] private SelectTeamElement m_oTeamSelected = null;

        [SerializeField] private int m_iColumns;
        [SerializeField] private int m_iRows;

        private MatrixNavigator m_oMatrixNavigator;
        private SeasonManager m_oSeasonManager;
        
        void Awake()
        {
            m_oSeasonManager = SceneSingleton<SeasonManager>.Instance;
            // The column count comes from the grid layout's constraint and replaces any serialized
            // value, so the navigator's columns match the layout's.
            m_iColumns = m_oGrid.GetComponent<GridLayoutGroup>().constraintCount;
            var availableTeams = new List<BasketTeam>(SceneSingleton<BasketTeamManager>.Instance.getTeams());
            // Sorting is ordinal on m_sTeam, so order follows character codes, not culture. The
            // two RemoveAt calls then drop the last two teams in that order, and they need at
            // least two teams in the list.
            availableTeams.Sort((BasketTeam first, BasketTeam second) => string.Compare(first.m_sTeam, second.m_sTeam, System.StringComparison.Ordinal));
            availableTeams.RemoveAt(availableTeams.Count-1);
            availableTeams.RemoveAt(availableTeams.Count-1);

            m_aoSelectTeamElements = new SelectTeamElement[availableTeams.Count];

            for (int i = 0; i < m_aoSelectTeamElements.Length; i++)
            {
                // Every element is cloned from the one template under the grid, and the navigator
                // list is built from the same array, so index i in both is team availableTeams[i].
                m_aoSelectTeamElements[i] = Utils.clone(m_oTeamElement, m_oGrid, true);
            }
            
            List<INavigable> list = m_aoSelectTeamElements.Cast<INavigable>().ToList();
            
            for (int i = 0; i < m_aoSelectTeamElements.Length; i++)
            {
                m_aoSelectTeamElements[i].setupTeamSelector(availableTeams[i], Vector3.zero);
            }

            // Hover events from every element go to OnTeamHovered, and the first element starts
            // selected until OnEnable picks the favorite team.
            m_oMatrixNavigator = new MatrixNavigator().SetUpNormalMatrix(list, m_iColumns).SetUpAllHoveredEvents(OnTeamHovered).WithFirstSelected();
            
            Canvas.ForceUpdateCanvases();
        }

        private void OnTeamHovered(INavigable oNavigable, bool bHovered, bool bRightPlayer)
        {
            // Only SelectTeamElement items change the logo. The hover and side flags are not read,
            // so the logo follows whichever element the event carries.
            var element = oNavigable as SelectTeamElement;
            if (element == null)
            {
                return;
            }

            m_SelectedTeamLogo.sprite = element.m_oTeam.getIcon();
        }

        private void OnEnable()
        {
            // Awake runs before OnEnable, so the navigator exists here; the saved favorite team ID
            // selects the starting element.
            m_oMatrixNavigator.SetNavigableWithID(SceneSingleton<SaveManager>.Instance.m_oSaveData.m_iFavoriteTeam);
            var eWhichButtons = MenuNavigation.Button.Continue | MenuNavigation.Button.Back | MenuNavigation.Button.Random;
            SceneSingleton<MenuNavigation>.Instance.setButtons(eWhichButtons);
        }

        private void Update()
        {
            // While the settings panel is open, it gets the per-frame update and grid input is
            // ignored. Otherwise submit, cancel, random and move are checked in that order, and at
            // most one of them acts per frame.
            if (mOSettingsSelectorPanel.gameObject.activeSelf)
            {
                mOSettingsSelectorPanel.update();
            }
            else
            {
                if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UISubmit"))
                {
                    acceptAction(m_oMatrixNavigator.currentNavigable);
                }
                else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UICancel"))
                {
                    SceneSingleton<EventManager>.Instance.TriggerEvent("BACK");
                }
                else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UIRandom"))
                {
                    m_oMatrixNavigator.NavigateRandom();
                }
                else
                {
                    m_oMatrixNavigator.UpdateMatrixNavigation();
                }
            }
        }
        
        private void acceptAction(INavigable oNavigable)
        {
            if (oNavigable is SelectTeamElement)
            {
                mOSettingsSelectorPanel.SetOnDisableAction(onSettingsAccepted);
                mOSettingsSelectorPanel.enable(eGameMode.QUICK_MATCH);
            }
        }
        
        private void onSettingsAccepted(BasketMatchSettings oSettings)
        {
            AudioHelper.PlayUISelect();
            // The slot is created for the navigator's current ID. The four settings are then
            // copied into save data on whatever tournament SeasonManager holds as playing after
            // that call.
            m_oSeasonManager.CreateNewTournamentSlot(m_oMatrixNavigator.GetNavigableID());

            var matchSettingSaveData = new MatchSettingsSaveData()
            {
                m_iDifficulty = oSettings.m_iDifficulty,
                m_iPeriodLengthInSeconds = oSettings.m_iPeriodLengthInSeconds,
                m_iMaxPossessionInSeconds = oSettings.m_iMaxPossessionInSeconds,
                m_iBallType = oSettings.m_iBallType,
            };
            
            m_oSeasonManager.PlayingSeasonTournament.SeasonMatchSetting = matchSettingSaveData;
            SceneSingleton<EventManager>.Instance.TriggerEvent("CONTINUE_SEASON");
        }
    }
}
