/*
 * Drives the in-season hub menu: it lists conference standings ordered by wins, fills the bracket
 * and cup visualizers, lists the playing team's remaining opponents, and turns menu input into
 * paging, playing, simulating or settings changes. Awake caches the scene singletons and builds
 * the per-sub-state screen lists that GetActualScreenStack reads, so it has to run before anything
 * pages or refreshes. OnEnable rebuilds the whole display from
 * SeasonManager.PlayingSeasonTournament each time the menu opens. SimulateNextRound writes a
 * random result and then calls OnEnable again, using m_bJustSimulated to keep the current page
 * instead of resetting to the first one. The opponent tiles cloned into m_aoSelectTeamElements are
 * destroyed on disable and before each rebuild.
 */
using RTLTMPro;
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace bounce
{
    public class ContinueSeasonMenuUI : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] m_oSeparatorsEastern = new GameObject[2];
        [SerializeField]
        private GameObject[] m_oSeparatorsWestern = new GameObject[2];
        [SerializeField]
        private GameObject[] m_oNBACupWinner;
        [SerializeField]
        private GameObject[] m_oPlayOffsWinner;
        [SerializeField]
        private SeasonNotificationManager m_oSeasonNotificationManager;
        [SerializeField]
        private SeasonNotificationPopUp m_oSeasonNotificationPopUp;
        [SerializeField]
        private SeasonSettingsPanel m_oSeasonSettingsPanel;
        [SerializeField]
        private RTLTextMeshPro m_oNextGameTextDisplay;
        [SerializeField]
        private Image m_oPlayingTeamLogo;

        [SerializeField]
        private Transform m_oGrid;

        [SerializeField]
        private SelectTeamElement m_oTeamElement;

        [SerializeField]
        private GameObject m_oNextMatchPanel;

        [SerializeField]
        private GameObject m_oSeasonFirstMenu;

        [SerializeField]
        private GameObject m_oPlayOffsBracketPanel;


        [SerializeField]
        private GameObject m_oInSeasonTournamentInfoPanel;

        [SerializeField]
        private GameObject m_oInSeasonPlayOffsBracketsInfoPanel;

        [SerializeField]
        private GameObject m_oPlayInBracketPanel;

        [SerializeField]
        private Transform m_oWesternRecordsPanel;
        [SerializeField]
        private Transform m_oEasternRecordsPanel;
        [SerializeField]
        private TeamRecord[] m_oWesternTeamRecords;
        [SerializeField]
        private TeamRecord[] m_oEasternTeamRecords;

        /// <summary>
        /// Maps a team ID to the standings row that shows it; each team in the tournament's western
        /// records must have an entry here or the lookup in OnEnable throws.
        /// </summary>
        [SerializeField]
        private List<Pair<int, TeamRecord>> m_oWesternTeamRecordsByID;

        [SerializeField]
        private List<Pair<int, TeamRecord>> m_oEasternTeamRecordsByID;

        [SerializeField]
        private PlayOffsVisualizer m_oPlayOffsVisualizer;

        [FormerlySerializedAs("m_oEasternInSeasonBrackets")]
        [SerializeField]
        private PlayOffsVisualizer.PlayOffsFourTournamentBrackets mOEasternPlayOffsFourBrackets;

        [FormerlySerializedAs("m_oWesternInSeasonBrackets")]
        [SerializeField]
        private PlayOffsVisualizer.PlayOffsFourTournamentBrackets mOWesternPlayOffsFourBrackets;

        [FormerlySerializedAs("m_oWesternPlayOffsBracketVisualizer")]
        [SerializeField]
        private PlayOffsVisualizer.PlayOffsEightBracketVisualizer mOWesternPlayOffsEightBracketVisualizer;
        [FormerlySerializedAs("m_oEasternPlayOffsBracketVisualizer")]
        [SerializeField]
        private PlayOffsVisualizer.PlayOffsEightBracketVisualizer mOEasternPlayOffsEightBracketVisualizer;

        [SerializeField]
        private PlayOffsVisualizer.InSeasonGroupsVisualizer m_oInSeasonGroupsVisualizer;

        [SerializeField]
        private PlayOffsVisualizer.PlayInBracketsVisualizer m_oPlayInWesternBracketsVisualizer;
        [SerializeField]
        private PlayOffsVisualizer.PlayInBracketsVisualizer m_oPlayInEasternBracketsVisualizer;

        [SerializeField]
        private SelectTeamElement m_oInSeasonFinalsWinner;

        [SerializeField]
        private SeasonTextType m_oSeasonTextType;

        /// <summary>
        /// Set by SimulateNextRound just before it calls OnEnable, so that pass keeps
        /// iSelectionIndex and the visible screens; OnEnable clears it when it finishes.
        /// </summary>
        bool m_bJustSimulated = false;

        /// <summary>
        /// Ordered screens the player pages through, keyed by season sub-state; filled once in
        /// Awake.
        /// </summary>
        private Dictionary<eSeasonSubState, List<GameObject>> m_oPossiblesScreensBySeasonState = new Dictionary<eSeasonSubState, List<GameObject>>();

        private SeasonTournament m_oTournament
        {
            get { return m_oSeasonManager.PlayingSeasonTournament; }
        }

        /// <summary>
        /// Throws KeyNotFoundException if the tournament is in a sub-state that Awake did not
        /// register.
        /// </summary>
        private List<GameObject> GetActualScreenStack
        {
            get {
                return m_oPossiblesScreensBySeasonState[m_oSeasonManager.PlayingSeasonTournament.m_eSeasonTournamentSubState];
            }
        }



        private SeasonManager m_oSeasonManager;
        private BasketTeamManager m_oBasketTeamManager;
        private GameCommon m_oGameCommon;
        private SelectTeamElement[] m_aoSelectTeamElements;
        private MenuNavigation.Button m_iNavigationButtonsBeforeSettings;
        /// <summary>
        /// True when OnEnable showed a notification pop-up, which stops SetNewMatchUpsList from
        /// also firing a narration event for that refresh.
        /// </summary>
        private bool m_bNotification;


        [Serializable]
        public class SeasonTextType
        {
            public List<Pair<eSeasonGamesType, string>> m_oSeasonStringsByType = new List<Pair<eSeasonGamesType, string>>();

            /// <summary>
            /// Finds the first pair whose key matches the game type and passes its string to the
            /// "menus_ui" translation table.
            /// </summary>
            public String GetText(eSeasonGamesType eType) => Localization.getTranslation("menus_ui", m_oSeasonStringsByType.FirstOrDefault(pair => pair.First == eType).Second);
        }


        void Awake()
        {


            // Switches the navigation bar on if it is inactive, because OnEnable sets its buttons
            // right after this.
            if (!MenuNavigation.Instance.gameObject.activeInHierarchy)
            {
                MenuNavigation.Instance.setEnabled(true);
            }
            m_oSeasonManager = SceneSingleton<SeasonManager>.Instance;
            m_oBasketTeamManager = SceneSingleton<BasketTeamManager>.Instance;
            m_oGameCommon = SceneSingleton<GameCommon>.Instance;


            // All five registered sub-states share the same five-screen order, so paging acts the
            // same in each of them; index 0 is the first menu that OnEnable shows.
            m_oPossiblesScreensBySeasonState.Add(eSeasonSubState.RegularSeason, new List<GameObject>()
            {
                m_oSeasonFirstMenu,
                m_oInSeasonTournamentInfoPanel,
                m_oInSeasonPlayOffsBracketsInfoPanel,
                m_oPlayInBracketPanel,
                m_oPlayOffsBracketPanel
            });

            m_oPossiblesScreensBySeasonState.Add(eSeasonSubState.RegularSeasonPlayInClassified, new List<GameObject>()
            {
                m_oSeasonFirstMenu,
                m_oInSeasonTournamentInfoPanel,
                m_oInSeasonPlayOffsBracketsInfoPanel,
                m_oPlayInBracketPanel,
                m_oPlayOffsBracketPanel
            });

            m_oPossiblesScreensBySeasonState.Add(eSeasonSubState.SeasonPlayOffsFromPlayIn, new List<GameObject>()
            {
                m_oSeasonFirstMenu,
                m_oInSeasonTournamentInfoPanel,
                m_oInSeasonPlayOffsBracketsInfoPanel,
                m_oPlayInBracketPanel,
                m_oPlayOffsBracketPanel
            });

            m_oPossiblesScreensBySeasonState.Add(eSeasonSubState.SeasonDirectPlayOffs, new List<GameObject>()
            {
                m_oSeasonFirstMenu,
                m_oInSeasonTournamentInfoPanel,
                m_oInSeasonPlayOffsBracketsInfoPanel,
                m_oPlayInBracketPanel,
                m_oPlayOffsBracketPanel
            });

            m_oPossiblesScreensBySeasonState.Add(eSeasonSubState.SeasonLost, new List<GameObject>()
            {
                m_oSeasonFirstMenu,
                m_oInSeasonTournamentInfoPanel,
                m_oInSeasonPlayOffsBracketsInfoPanel,
                m_oPlayInBracketPanel,
                m_oPlayOffsBracketPanel
            });

        }

        /// <summary>
        /// Moves one screen along the current stack and plays the matching exit and enter
        /// animations; an open notification pop-up takes the press and is closed instead.
        /// </summary>
        void ManageScreens(bool bForward)
        {
            if (m_oSeasonNotificationPopUp.gameObject.activeSelf)
            {
                m_oSeasonNotificationPopUp.gameObject.SetActive(false);
                return;
            }

            if (bForward)
            {
                GameObject goActual;
                goActual = GetActualScreenStack[iSelectionIndex];
                iSelectionIndex++;
                // Clamps at the last screen. For example, with five screens the index goes from 4
                // to 5 and back to 4, so goActual and goPress are the same object and nothing
                // animates or plays a sound.
                if (iSelectionIndex >= GetActualScreenStack.Count - 1)
                {
                    iSelectionIndex = GetActualScreenStack.Count - 1;
                }

                GameObject goPress = GetActualScreenStack[iSelectionIndex];

                if (goActual != goPress)
                {
                    AudioHelper.PlayUISelect();
                    goActual.GetComponent<Animator>().Play("left_out");
                    goPress.gameObject.SetActive(true);
                    goPress.GetComponent<Animator>().Play("right_enter");
                }
            }
            else
            {
                GameObject goActual = GetActualScreenStack[iSelectionIndex];
                iSelectionIndex--;
                // Clamps at the first screen; pressing back on screen 0 leaves the index at 0, so
                // no animation plays.
                if (iSelectionIndex < 0)
                {
                    iSelectionIndex = 0;
                }
                GameObject goPress = GetActualScreenStack[iSelectionIndex];
                if (goActual != goPress)
                {

                    AudioHelper.PlayUISelect();
                    goPress.gameObject.SetActive(true);//set enable the new screen to avoid dissapear the old one too soon
                    goActual.GetComponent<Animator>().Play("right_out");
                    goPress.gameObject.SetActive(true);
                    goPress.GetComponent<Animator>().Play("left_enter");

                }
            }

        }

        /// <summary>
        /// Position in GetActualScreenStack of the screen on show. It is reset to 0 on a normal
        /// open and kept after a simulation.
        /// </summary>
        private int iSelectionIndex;

        /// <summary>
        /// Refreshes the whole hub. It sets the navigation buttons by tournament state, resets the
        /// screens unless this pass follows a simulation, shows any queued notification, updates
        /// the visualizers, reorders the standings and rebuilds the opponent tiles.
        /// </summary>
        void OnEnable()
        {



            // Once the tournament has ended there is no next match, so the next-game text and
            // panel are hidden and only Back and the group draw stay on the bar.
            if (m_oSeasonManager.PlayingSeasonTournament.m_eSeasonTournamentState == eSeasonTournamentState.Ended)
            {
                m_oNextGameTextDisplay.gameObject.SetActive(false);
                m_oNextMatchPanel.gameObject.SetActive(false);
                MenuNavigation.Instance.setButtons(MenuNavigation.Button.Back |
                    MenuNavigation.Button.SeasonDrawGroups);
            }
            else
            {
                m_oNextGameTextDisplay.gameObject.SetActive(true);
                m_oNextMatchPanel.gameObject.SetActive(true);
                MenuNavigation.Instance.setButtons(MenuNavigation.Button.Continue |
                    MenuNavigation.Button.Back |
                    MenuNavigation.Button.Simulate |
                    MenuNavigation.Button.MatchSettings |
                    MenuNavigation.Button.SeasonDrawGroups);

            }

            iSelectionIndex = m_bJustSimulated ? iSelectionIndex : 0;


            if (m_bJustSimulated == false)
            {

                // On a normal open every screen is hidden and only the first menu slides in. After
                // a simulation this is skipped so the page the player was on stays up.
                foreach (var go in GetActualScreenStack)
                {
                    go.SetActive(false);
                }

                m_oSeasonFirstMenu.SetActive(true);


                m_oSeasonFirstMenu.GetComponent<Animator>().Play("right_enter");


            }

            // Records the button set that was just applied.
            m_iNavigationButtonsBeforeSettings = MenuNavigation.Instance.getButtons();

            // TryShowNotification decides whether a queued notification exists and fills the
            // pop-up; the flag it sets is read and cleared in SetNewMatchUpsList.
            if (m_oSeasonNotificationManager.TryShowNotification(m_oSeasonNotificationPopUp))
            {
                m_bNotification = true;
                m_oSeasonNotificationPopUp.gameObject.SetActive(true);
            }
            else
            {
                m_oSeasonNotificationPopUp.gameObject.SetActive(false);
            }



            DisplaySeasonVisualizers();

            // Both info panels are hidden only on a normal open; after a simulation they keep
            // their current state.
            if(m_bJustSimulated == false)
                m_oInSeasonTournamentInfoPanel.SetActive(false);

            if (m_bJustSimulated == false)
                m_oInSeasonPlayOffsBracketsInfoPanel.SetActive(false);

            SeasonTournament m_oSeasonTournament = m_oSeasonManager.PlayingSeasonTournament;

            var wTeams = SceneSingleton<BasketTeamManager>.Instance.GetWesternTeams();
            var eTeams = SceneSingleton<BasketTeamManager>.Instance.GetEasternTeams();
            // OrderByDescending is stable, so teams with equal victories keep their order from the
            // tournament's record list.
            var wRecord = m_oSeasonTournament.m_oWesternBasketTeamRecords.OrderByDescending(record => record.m_iVictories).ToList();
            var eRecord = m_oSeasonTournament.m_oEasternBasketTeamRecords.OrderByDescending(record => record.m_iVictories).ToList();

            var teamPositionChanger= new Dictionary<int, int>();

            // Sibling index for each standings rank. It starts at 2 and skips 8 and 13, which the
            // separators take below. Ranks 0 to 5 map to 2 to 7, ranks 6 to 9 to 9 to 12, and
            // ranks 10 to 14 to 14 to 18; the list has 15 entries, so the ID list it is built from
            // must not be longer.
            var listPos = new List<int>(){2, 3, 4, 5, 6, 7, 9, 10, 11, 12, 14, 15, 16, 17, 18};
            for (int i = 0; i < m_oEasternTeamRecordsByID.Count; i++)
            {
                teamPositionChanger.Add(i, listPos[i]);
            }

            for (int i = 0; i < eRecord.Count; i++)
            {

                var x = eRecord[i];
                // First throws if a record's team ID has no row in m_oEasternTeamRecordsByID; the
                // matching team may be null if the eastern team list lacks it.
                var rec = m_oEasternTeamRecordsByID.First(pair => pair.First == x.m_iPlayingTeamID);
                var team = eTeams.FirstOrDefault(team => team.m_iTeamUniqueId == x.m_iPlayingTeamID);
                rec.Second.SetUpTeamRecord(team , x);
                
                // Ranks are placed in ascending order, so each SetSiblingIndex shifts the rows
                // already placed; the separators are set afterwards so they land at 8 and 13 in
                // the final order.
                rec.Second.transform.SetSiblingIndex(teamPositionChanger[i]);

            }
            
            m_oSeparatorsEastern[0].transform.SetSiblingIndex(8);
            m_oSeparatorsEastern[1].transform.SetSiblingIndex(13);

            for (int i = 0; i < wRecord.Count; i++)
            {
                var x = wRecord[i];
                var rec = m_oWesternTeamRecordsByID.First(pair => pair.First == x.m_iPlayingTeamID);
                var team = wTeams.FirstOrDefault(team => team.m_iTeamUniqueId == x.m_iPlayingTeamID);
                rec.Second.SetUpTeamRecord(team , x);
                // Reuses the position map that was sized from the eastern row count.
                rec.Second.transform.SetSiblingIndex(teamPositionChanger[i]);

            }
            m_oSeparatorsWestern[0].transform.SetSiblingIndex(8);
            m_oSeparatorsWestern[1].transform.SetSiblingIndex(13);

            BasketTeam oPlayingTeam = m_oBasketTeamManager.getTeams().FirstOrDefault(basketContainer => basketContainer.m_iTeamUniqueId == m_oSeasonTournament.m_iPlayingTeamID);

            // Throws if no team has the tournament's playing team ID, since FirstOrDefault then
            // returns null.
            m_oPlayingTeamLogo.sprite = oPlayingTeam.getIcon();


            // Sorts the manager's team list in place by team name using ordinal comparison, so
            // other code that reads getTeams() afterwards sees this order.
            SceneSingleton<BasketTeamManager>.Instance.getTeams().Sort((first, second) => string.Compare(first.m_sTeam, second.m_sTeam, StringComparison.Ordinal));
            SetNewMatchUpsList(m_oSeasonTournament.m_iPlayingTeamID, m_oSeasonTournament.m_iPlayingGameIndex);

            m_bJustSimulated = false;


        }

        /// <summary>
        /// Refreshes every season visualizer and switches on the winner badges. Both badge arrays
        /// are cleared first, so a badge only shows when a winner exists on this pass.
        /// </summary>
        void DisplaySeasonVisualizers()
        {
            for (int i = 0; i < m_oPlayOffsWinner.Length; i++)
            {
                m_oPlayOffsWinner[i].SetActive(false);
                m_oNBACupWinner[i].SetActive(false);
            }

            m_oPlayOffsVisualizer.SetUpInSeasonGroups(m_oInSeasonGroupsVisualizer);


            m_oPlayOffsVisualizer.SetUpPlayInBrackets(m_oPlayInWesternBracketsVisualizer, m_oPlayInEasternBracketsVisualizer);


            m_oPlayOffsVisualizer.SetUpInSeasonTournamentBrackets(mOWesternPlayOffsFourBrackets, mOEasternPlayOffsFourBrackets);

            m_oPlayOffsVisualizer.SetUpPlayOffs(mOWesternPlayOffsEightBracketVisualizer, mOEasternPlayOffsEightBracketVisualizer);




            // The play-offs trophy is shown once the finals match is over: index 0 for an eastern
            // winner, 1 otherwise.
            if (m_oTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_oSeasonFinals.IsMatchOver())
            {
                int winnerTeamIndex = m_oTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_oSeasonFinals.GetWinner();
                m_oPlayOffsWinner[m_oBasketTeamManager.getTeam(winnerTeamIndex).m_eConference == BasketTeam.eConference.EASTERN ? 0 : 1].SetActive(true);
            }

            // A winner ID of 0 means the in-season cup has no winner yet.
            var inSeasonWinnerId = m_oTournament.InSeasonFinalsWinner;


            //if win
            if (inSeasonWinnerId != 0)
            {
                // The cup badge array is indexed the other way round from the play-offs one: index
                // 1 for an eastern winner, 0 otherwise.
                m_oNBACupWinner[m_oBasketTeamManager.getTeam(inSeasonWinnerId).m_eConference == BasketTeam.eConference.EASTERN ? 1 : 0].SetActive(true);
            }

            ////Final Visualizer
            int InSeasonWinnerTeam = m_oTournament.InSeasonFinalsWinner;
            if (InSeasonWinnerTeam == 0)
            {
                // With no cup winner yet, the finals slot shows its to-be-confirmed state.
                m_oInSeasonFinalsWinner.setupTBC();
            }
            else
            {
                BasketTeam winnerTeam = SceneSingleton<BasketTeamManager>.Instance.getTeam(InSeasonWinnerTeam);
                m_oInSeasonFinalsWinner.setUpWinner(winnerTeam);
            }



        }


        /// <summary>
        /// Writes the label for the next game and creates one tile for each remaining match that
        /// involves teamIndex. The opponents come from the tournament's schedule starting at
        /// m_iPlayingGameIndex, not from the playingGame argument.
        /// </summary>
        void SetNewMatchUpsList(int teamIndex, int playingGame)
        {

            SeasonTournament oTournament = m_oSeasonManager.PlayingSeasonTournament;

            // An ended tournament clears the label and creates no tiles, which leaves
            // m_aoSelectTeamElements as it was.
            if (oTournament.m_eSeasonTournamentState == eSeasonTournamentState.Ended)
            {
                m_oNextGameTextDisplay.text = "";
                return;
            }





            SeasonMatch[] matchArray = m_oSeasonManager.PlayingSeasonTournament.m_oSeasonMatches.Skip(oTournament.m_iPlayingGameIndex).ToArray();

            List<int> rivalteamsArray = new List<int>();
            List<bool> rivalIsInSeasonArray = new List<bool>();

            // Keeps only matches that involve the team and records the other side. For example,
            // with remaining matches A-B, C-D and B-E and team B, the rivals are A then E, with
            // their in-season flags in the same order.
            foreach (SeasonMatch match in matchArray)
            {
                int team = match.m_iTeamAId;
                int rivalTeam = match.m_iTeamBId;

                if (team == teamIndex || rivalTeam == teamIndex)
                {
                    int nextRivalTeamIndex = team == teamIndex ? rivalTeam : team;
                    rivalteamsArray.Add(nextRivalTeamIndex);
                    rivalIsInSeasonArray.Add(match.m_bIsInSeasonGame);
                }
            }

            List<BasketTeam> rivalTeams = rivalteamsArray.Select(nextRivalTeamIndex => SceneSingleton<BasketTeamManager>.Instance.getTeams().FirstOrDefault(oTeam => oTeam.m_iTeamUniqueId == nextRivalTeamIndex)).ToList();

            if (matchArray.Length > 0)
            {
                // The label describes the first remaining match in the whole schedule, which may
                // not involve the playing team. CPU-only in-season games are labelled as regular
                // season games.
                eSeasonGamesType qLocalizedSeasonGameType = matchArray[0].m_eSeasonGamesType;

                if (qLocalizedSeasonGameType == eSeasonGamesType.InSeasonCPU)
                {
                    qLocalizedSeasonGameType = eSeasonGamesType.RegularSeasonGame;
                }


                m_oNextGameTextDisplay.text = m_oSeasonTextType.GetText(qLocalizedSeasonGameType);
                // The narration event fires only when no notification pop-up opened during this
                // refresh; the flag is then cleared for the next refresh.
                if (m_bNotification == false)
                {
                    SignalBus.AbstractFire(new SeasonNarrationEvent(matchArray[0].m_eSeasonGamesType));
                }
                m_bNotification = false;
            }

            m_aoSelectTeamElements = new SelectTeamElement[rivalTeams.Count];

            for (int i = 0; i < rivalTeams.Count; i++)
            {
                m_aoSelectTeamElements[i] = m_oTeamElement.clone(m_oGrid);
            }
            // Forces a layout pass so the grid has placed the new clones before their positions
            // are read below.
            Canvas.ForceUpdateCanvases();

            for (int i = 0; i < m_aoSelectTeamElements.Length; i++)
            {
                // Reads the position from the grid's i-th child, which is the i-th clone only when
                // the grid holds no other children ahead of them.
                Vector3 moPos = m_oGrid.GetChild(i).GetComponent<RectTransform>().localPosition;
                m_aoSelectTeamElements[i].setupTeamSelector(rivalTeams[i], moPos, rivalIsInSeasonArray[i]).withIcon();

            }
        }

        /// <summary>
        /// Reads menu input once per frame. All input is ignored while the settings panel is open,
        /// and Cancel and PageLeft return before the other actions are checked.
        /// </summary>
        void Update()
        {
            if (m_oSeasonSettingsPanel.gameObject.activeSelf) return;

            if (RewiredManager.Instance.GetMenuPlayerActionDown("UICancel"))
            {



                // Leaving the menu hides every screen in the current stack and clears the
                // season-match flag before the BACK event is sent.
                for (int i = 0; i < GetActualScreenStack.Count; i++)
                {
                    GetActualScreenStack[i].SetActive(false);
                }

                m_oSeasonManager.IsPlayingSeasonMatch = false;


                EventManager.Instance.TriggerEvent("BACK");

                return;
            }

            if (RewiredManager.Instance.GetMenuPlayerActionDown("UIPageLeft"))
            {
                ManageScreens(false);
                return;
            }



            if (RewiredManager.Instance.GetActionDown(0, "UISubmit"))
            {
                acceptAction();
            }
            else if (RewiredManager.Instance.GetActionDown(0, "UIRandom"))
            {
                // The random action first closes an open notification pop-up. Otherwise it opens
                // the settings panel with the tournament's saved match settings, unless the season
                // has ended.
                if (m_oSeasonNotificationPopUp.gameObject.activeSelf)
                {
                    m_oSeasonNotificationPopUp.gameObject.SetActive(false);
                    return;
                }

                if (m_oSeasonManager.PlayingSeasonTournament.m_eSeasonTournamentState != eSeasonTournamentState.Ended)
                {
                    m_oSeasonSettingsPanel.setUp(m_oSeasonManager.PlayingSeasonTournament.SeasonMatchSetting.returnAsSettings(), onSettingsAccepted);
                }


            }
            else if (RewiredManager.Instance.GetActionDown(0, "UIPageRight"))
            {
                ManageScreens(true);
            }
            else if (RewiredManager.Instance.GetActionDown(0, "UIDelete"))
            {
                SimulateNextRound();
            }
        }

        /// <summary>
        /// Resolves the current match without playing it. The result is a random score, the season
        /// manager records it, and the menu is refreshed in place.
        /// </summary>
        private void SimulateNextRound()
        {
            if (m_oSeasonManager.PlayingSeasonTournament.m_eSeasonTournamentState == eSeasonTournamentState.Ended) return;
            if (m_oSeasonNotificationPopUp.gameObject.activeSelf) return;

            // Must be set before OnEnable is called at the end, so the current page is kept.
            m_bJustSimulated = true;

            SeasonTournament m_oSeasonManagerTour = m_oSeasonManager.PlayingSeasonTournament;
            SeasonMatch playingMatch = m_oSeasonManagerTour.m_oSeasonMatches[m_oSeasonManagerTour.m_iPlayingGameIndex];


            BasketMatchSettings settings = m_oGameCommon.getMatchSettings();
            settings = new BasketMatchSettings();
            settings.m_oTeam0 = m_oBasketTeamManager.getTeam(playingMatch.m_iTeamAId);
            settings.m_oTeam1 = m_oBasketTeamManager.getTeam(playingMatch.m_iTeamBId);
            settings.m_iDifficulty = m_oSeasonManagerTour.SeasonMatchSetting.m_iDifficulty;
            settings.m_iPeriodLengthInSeconds = m_oSeasonManagerTour.SeasonMatchSetting.m_iPeriodLengthInSeconds;
            settings.m_iMaxPossessionInSeconds = m_oSeasonManagerTour.SeasonMatchSetting.m_iMaxPossessionInSeconds;
            settings.m_iBallType = m_oSeasonManagerTour.SeasonMatchSetting.m_iBallType;


            MatchState state = new MatchState(false);
            // Range with integer bounds excludes the upper one, so each score is between 80 and
            // 149.
            state.m_aiScore[0] = UnityEngine.Random.Range(80, 150);
            state.m_aiScore[1] = UnityEngine.Random.Range(80, 150);
            state.m_aoTeam0 = settings.m_oTeam0;
            state.m_aoTeam1 = settings.m_oTeam1;

            // A tie is broken in favour of team A; for example 112-112 becomes 117-112. A score of
            // 149-149 becomes 154-149, above the usual range.
            if (state.m_aiScore[0] == state.m_aiScore[1]) state.m_aiScore[0] += 5;

            m_oSeasonManager.PlayingSeasonTournament.m_oSimulationData.AddSimulatedGame(playingMatch);

            m_oSeasonManager.MarkSeasonMatchAsCompleted(state);
            m_oSeasonManager.PlayingSeasonTournament = m_oSeasonManagerTour;

            // The old opponent tiles are destroyed before OnEnable clones a new set; otherwise the
            // grid would hold both sets.
            if (m_aoSelectTeamElements != null)
            {
                m_aoSelectTeamElements?.ForEach(team => Destroy(team.gameObject));
                m_aoSelectTeamElements = null;
            }


            // Queues the notifications the completed match produced, so the OnEnable call below
            // can show the first one.
            m_oSeasonNotificationManager.SetNewSeasonNotificationQueue(m_oSeasonManager.PlayingSeasonTournament.m_oPendingSeasonNotificationTypes);

            OnEnable();
        }

        /// <summary>
        /// Callback from the settings panel. It copies the four editable values into the
        /// tournament's saved match settings and writes the save at once.
        /// </summary>
        private void onSettingsAccepted(BasketMatchSettings oSettings)
        {
            MatchSettingsSaveData qSettings = new MatchSettingsSaveData
            {
                m_iDifficulty = oSettings.m_iDifficulty,
                m_iPeriodLengthInSeconds = oSettings.m_iPeriodLengthInSeconds,
                m_iMaxPossessionInSeconds = oSettings.m_iMaxPossessionInSeconds,
                m_iBallType = oSettings.m_iBallType,
            };



            m_oSeasonManager.PlayingSeasonTournament.SeasonMatchSetting = qSettings;
            SaveManager.save();
        }


        /// <summary>
        /// Starts the current season match. An open pop-up or an ended season takes the press
        /// instead. Otherwise it builds match settings from the scheduled teams and the saved
        /// season settings, hands them to GameCommon and fires SHOW_SEASON_MATCH.
        /// </summary>
        private void acceptAction()
        {

            if (m_oSeasonNotificationPopUp.gameObject.activeSelf)
            {
                m_oSeasonNotificationPopUp.gameObject.SetActive(false);
                return;
            }

            if (m_oSeasonManager.PlayingSeasonTournament.m_eSeasonTournamentState == eSeasonTournamentState.Ended)
            {
                AudioHelper.PlayUIMoveWeak();
                return;
            }

            AudioHelper.PlayUISelect();


            BasketMatchSettings oSettings = m_oGameCommon.getMatchSettings();
            oSettings = new BasketMatchSettings();
            SeasonTournament m_oSeasonManagerTour = m_oSeasonManager.PlayingSeasonTournament;
            SeasonMatch playingMatch = m_oSeasonManagerTour.m_oSeasonMatches[m_oSeasonManagerTour.m_iPlayingGameIndex];


            oSettings.m_oTeam0 = m_oBasketTeamManager.getTeam(playingMatch.m_iTeamAId);
            oSettings.m_oTeam1 = m_oBasketTeamManager.getTeam(playingMatch.m_iTeamBId);

            oSettings.m_iDifficulty = m_oSeasonManagerTour.SeasonMatchSetting.m_iDifficulty;
            oSettings.m_iPeriodLengthInSeconds = m_oSeasonManagerTour.SeasonMatchSetting.m_iPeriodLengthInSeconds;
            oSettings.m_iMaxPossessionInSeconds = m_oSeasonManagerTour.SeasonMatchSetting.m_iMaxPossessionInSeconds;
            oSettings.m_iBallType = m_oSeasonManagerTour.SeasonMatchSetting.m_iBallType;


            // Player 0 controls whichever side is the season's playing team; the other side gets
            // no player input.
            if (oSettings.m_oTeam0.m_iTeamUniqueId == m_oSeasonManager.PlayingSeasonTournament.m_iPlayingTeamID)
            {
                oSettings.m_aoPlayerInputsForTeam0 = new BasketMatchSettings.PlayerInput[1];
                BasketMatchSettings.PlayerInput playerInput = new BasketMatchSettings.PlayerInput();
                playerInput.m_iPlayerId = 0;
                oSettings.m_aoPlayerInputsForTeam0[0] = playerInput;
            }
            else
            {
                oSettings.m_aoPlayerInputsForTeam1 = new BasketMatchSettings.PlayerInput[1];
                BasketMatchSettings.PlayerInput playerInput = new BasketMatchSettings.PlayerInput();
                playerInput.m_iPlayerId = 0;
                oSettings.m_aoPlayerInputsForTeam1[0] = playerInput;
            }


            // Both team slots are made selectable in the shared pick-team config before the match
            // screen opens.
            PickTeamUI.m_oConfig.m_bCanSelectTeamLeft = true;
            PickTeamUI.m_oConfig.m_bCanSelectTeamRight = true;
            SceneSingleton<GameCommon>.Instance.setMatchSettings(oSettings);


            // Marks the next match as a season match; the Cancel branch in Update clears this flag
            // again.
            m_oSeasonManager.IsPlayingSeasonMatch = true;
            EventManager.Instance.TriggerEvent("SHOW_SEASON_MATCH");
        }

        /// <summary>
        /// Destroys the cloned opponent tiles so the next OnEnable starts with an empty set.
        /// </summary>
        void OnDisable()
        {
            if (m_aoSelectTeamElements != null)
            {
                m_aoSelectTeamElements?.ForEach(team => Destroy(team.gameObject));
                m_aoSelectTeamElements = null;
            }
        }
    }
}
