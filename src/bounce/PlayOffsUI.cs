/*
 * Drives the play-offs bracket screen. It picks the bracket panels that fit the running
 * tournament's size, fills them from the tournament save data and highlights the teams of the next
 * match-up the player can play. It also shows winner banners and result notifications. Unity calls
 * Awake first, which maps each play-offs type to its ordered list of panels; OnEnable then shows
 * the first panel and refreshes buttons, board, selector, highlights, winners and notifications in
 * that order. Update polls menu input each frame and routes it to match-up cycling, panel paging,
 * starting a match, going back or simulating. Starting a match builds BasketMatchSettings from the
 * selected match-up and hands them to the GameCommon singleton before firing an event.
 */
using System;
using RTLTMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Button = bounce.MenuNavigation.Button;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

namespace bounce
{


    /// <summary>
    /// The serialized references below are assigned in the scene. Several arrays are indexed by
    /// round state or by fixed positions, so their lengths must cover those indexes.
    /// </summary>
    public class PlayOffsUI : MonoBehaviour
    {
        [SerializeField] 
        private GameObject m_oNotification;
        [SerializeField] 
        private RTLTextMeshPro m_oNotificationText;
        /// <summary>
        /// Indexed by fixed position in SetNextHumanMatchUpDisplay: 0 for PlayOffs8, 1 for
        /// PlayOffs16, and 2 and 3 for the western and eastern panels of PlayOffs32, so it needs at
        /// least four entries. OnDisable calls SaveLastIndex on every entry.
        /// </summary>
        [SerializeField]
        private NextMatchSelector[] m_oNextMatchSelector;
        [SerializeField] 
        private Image m_oVersusMatchIcon;
        [SerializeField] 
        private GameObject m_oPlayOffsPanel4x4;
        [SerializeField] 
        private GameObject m_oPlayOffsPanel8x8;
        [SerializeField] 
        private GameObject m_oPlayOffsPanel16x16Western;
        [SerializeField] 
        private GameObject m_oPlayOffsPanel16x16Eastern;
        [SerializeField] 
        private GameObject m_oPlayOffsFinals;
        [SerializeField] 
        private SelectTeamElement m_o4x4WinnerBanner;
        /// <summary>
        /// Indexed by the tournament's current round state in ClosestMatchElements, so each of
        /// these per-conference arrays needs one entry per round before the final.
        /// </summary>
        [SerializeField] 
        PlayOffsVisualizer.BracketVisualizer[] m_oWesternFourBracketVisualizer;
        [SerializeField] 
        PlayOffsVisualizer.BracketVisualizer[] m_oEasternFourBracketVisualizer;
        /// <summary>
        /// SetWinnersText hides the winner labels using m_aoWinnersText4x4.Length as the loop bound
        /// for this array and for the 8x8, both 16x16 and m_aoWinners arrays. Each of those must
        /// therefore be at least as long as this one.
        /// </summary>
        [SerializeField] 
        GameObject[] m_aoWinnersText4x4;
        [SerializeField] 
        private PlayOffsVisualizer.BracketVisualizer m_oFinalsFourBracketVisualizer;
        [SerializeField]
        private SelectTeamElement m_o8x8WinnerBanner;
        [SerializeField] 
        PlayOffsVisualizer.BracketVisualizer[] m_oWesternEightBracketVisualizer;
        [SerializeField] 
        PlayOffsVisualizer.BracketVisualizer[] m_oEasternEightBracketVisualizer;
        [SerializeField] 
        GameObject[] m_aoWinnersText8x8;
        [SerializeField] 
        PlayOffsVisualizer.BracketVisualizer m_oFinalsEightBracketVisualizer;
        [SerializeField]
        private SelectTeamElement m_o16x16WinnerBannerEast;
        [SerializeField]
        private SelectTeamElement m_o16x16WinnerBannerWest;
        [SerializeField] 
        PlayOffsVisualizer.BracketVisualizer[] m_oEasternSixtenBracketVisualizer;
        [SerializeField] 
        PlayOffsVisualizer.BracketVisualizer[] m_oWesternSixtenBracketVisualizer;
        [SerializeField] 
        GameObject[] m_aoWinnersText16x16West;
        [SerializeField] 
        GameObject[] m_aoWinnersText16x16East;
        [SerializeField] 
        PlayOffsVisualizer.BracketVisualizer m_oFinalsSixtenBracketVisualizer;
        [SerializeField]
        GameObject[] m_aoWinners;
        [SerializeField] 
        PlayOffsVisualizer m_oPlayOffsVisualizer;
        [SerializeField] 
        TournamentPlayOffs m_oTournamentPlayOffs;

         
        /// <summary>
        /// Holds up to two bracket elements currently highlighted for the selected match-up. It
        /// starts as two nulls, which the null-conditional call in SetAsSelectedMatchElements skips
        /// when clearing.
        /// </summary>
        private SelectTeamElement[] m_oNextMatchSelectors = new SelectTeamElement[2];
        
        /// <summary>
        /// Filled once in Awake. Each list is the order in which page-left and page-right step
        /// through panels, and the finals panel is always last in it.
        /// </summary>
        private readonly Dictionary<ePlayOffsType, List<GameObject>> m_oPossiblesScreensByPlayOffsType = new Dictionary<ePlayOffsType, List<GameObject>>();

        /// <summary>
        /// Re-queries the tournament on every read, so each use in one method, as in
        /// SetCorrectButtons, gets a fresh list.
        /// </summary>
        private List<PlayOffsMatchUp> m_oNextMatchUps => m_oTournament.GetNextHumanMatchUps();
        
        private List<PlayOffsMatchUp> GetNextMatchUpsByConference(BasketTeam.eConference conference)
        {
            return m_oTournament.GetNextHumanMatchUpsByConference(conference);
        }

        private PlayOffsTournamentSaveData m_oTournamentSaveData => m_oPlayOffsManager.PlayingPlayOffsTournament.m_PlayOffsTournamentSaveData;

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a play-offs type that Awake did
        /// not register. Awake registers PlayOffs8, PlayOffs16 and PlayOffs32.
        /// </summary>
        private List<GameObject> GetActualScreens
        {
            get { return m_oPossiblesScreensByPlayOffsType[m_oPlayOffsManager.PlayingPlayOffsTournament.m_ePlayOffsType]; }
        }

        private PlayOffsTournament m_oTournament => m_oPlayOffsManager.PlayingPlayOffsTournament;
        private ePlayOffsType m_ePlayOffsType => m_oTournament.m_ePlayOffsType;

        private PlayOffsManager m_oPlayOffsManager;
        private BasketTeamManager m_oBasketTeamManager;
        private GameCommon m_oGameCommon;
        /// <summary>
        /// The panel currently shown. Buttons, selector choice, highlighting, paging and accept all
        /// branch on which panel this is.
        /// </summary>
        private GameObject m_oLastPanel;
        private Button m_iNavigationButtonsBeforeSettings;
        private PlayOffsTournamentSaveData m_oLastTournamentSaveData;
        /// <summary>
        /// The selector chosen by the last SetNextHumanMatchUpDisplay call. Highlighting, cycling
        /// and starting a match all read the match-up from it.
        /// </summary>
        private NextMatchSelector m_oActualSelector;
        /// <summary>
        /// Position of m_oLastPanel inside GetActualScreens; OnEnable resets it to 0 together with
        /// showing the first panel.
        /// </summary>
        private int m_iSelectionIndex;
        /// <summary>
        /// The last highlighted match-up, compared by reference so the select sound plays only when
        /// the highlighted match-up changes.
        /// </summary>
        private PlayOffsMatchUp m_oLastSelected;

        /// <summary>
        /// Picks the bracket elements that can hold the next match-up's teams. It returns false
        /// when the selector has no match-up or when the PlayOffs32 finals panel is shown. At the
        /// tournament's maximum round it uses the finals bracket. Otherwise it uses the bracket for
        /// the current round state: it joins western and eastern for PlayOffs8 and PlayOffs16, and
        /// takes only the shown conference for PlayOffs32.
        /// </summary>
        private bool ClosestMatchElements(out SelectTeamElement[] selectTeamElements)
        {
            selectTeamElements = null;
            // Round state doubles as the index into the per-round visualizer arrays. For example,
            // round 1 of PlayOffs16 reads m_oWesternEightBracketVisualizer[1], followed by
            // m_oEasternEightBracketVisualizer[1].
            int iRoundState  = m_oTournament.m_iPlayOffsRoundState;
            if (!m_oActualSelector.TryToGetNextMatchUp(out var oNextMatch))
            {
                return false;
            }
            switch (m_ePlayOffsType)
            {
                case ePlayOffsType.PlayOffs8:
                    selectTeamElements = iRoundState == m_oTournament.GetMaxRoundValue
                        ? m_oFinalsFourBracketVisualizer.oBracket
                        : m_oWesternFourBracketVisualizer[iRoundState].oBracket
                            .Concat(m_oEasternFourBracketVisualizer[iRoundState].oBracket).ToArray();
                    break;
                case ePlayOffsType.PlayOffs16:
                    selectTeamElements = iRoundState == m_oTournament.GetMaxRoundValue
                        ? m_oFinalsEightBracketVisualizer.oBracket
                        : m_oWesternEightBracketVisualizer[iRoundState].oBracket
                            .Concat(m_oEasternEightBracketVisualizer[iRoundState].oBracket).ToArray();
                    break;
                case ePlayOffsType.PlayOffs32:
                {
                    
                    // The final round uses one bracket whichever panel is shown, so this returns
                    // before the panel checks.
                    if (iRoundState == m_oTournament.GetMaxRoundValue)
                    {
                        selectTeamElements =  m_oFinalsSixtenBracketVisualizer.oBracket;
                        return true;
                    }

                    if (m_oLastPanel == m_oPlayOffsPanel16x16Western)
                    {
                        selectTeamElements =  m_oWesternSixtenBracketVisualizer[iRoundState].oBracket;
                    }
                    else if (m_oLastPanel == m_oPlayOffsPanel16x16Eastern)
                    {
                        selectTeamElements =  m_oEasternSixtenBracketVisualizer[iRoundState].oBracket;
                    }
                    else if(m_oLastPanel == m_oPlayOffsFinals)
                    {
                        //Finals
                        return false;
                    }
                    break;
                }
                // Any play-offs type other than the three handled here throws.
                default:
                    selectTeamElements = null;
                    throw new ArgumentOutOfRangeException();
            }

            return true;
        }
        /// <summary>
        /// Caches the scene singletons and builds the panel lists. Unity runs Awake before
        /// OnEnable, which indexes those lists through GetActualScreens.
        /// </summary>
        private void Awake()
        {
            m_oPlayOffsManager = SceneSingleton<PlayOffsManager>.Instance;
            m_oGameCommon = SceneSingleton<GameCommon>.Instance;
            m_oBasketTeamManager = SceneSingleton<BasketTeamManager>.Instance;

            m_oPossiblesScreensByPlayOffsType.Add(ePlayOffsType.PlayOffs8, new List<GameObject> {m_oPlayOffsPanel4x4, m_oPlayOffsFinals});
            m_oPossiblesScreensByPlayOffsType.Add(ePlayOffsType.PlayOffs16, new List<GameObject> {m_oPlayOffsPanel8x8, m_oPlayOffsFinals});
            m_oPossiblesScreensByPlayOffsType.Add(ePlayOffsType.PlayOffs32, new List<GameObject> {m_oPlayOffsPanel16x16Western,m_oPlayOffsPanel16x16Eastern, m_oPlayOffsFinals});

        }

        /// <summary>
        /// Order matters here. m_oLastPanel must be set before the button and selector steps
        /// compare against it. SetNextHumanMatchUpDisplay must run before
        /// SetAsSelectedMatchElements because it sets m_oActualSelector.
        /// </summary>
        private void OnEnable()
        {
            m_oLastPanel = GetActualScreens[0];
            m_oLastPanel.SetActive(true);
            // Only the first panel is activated. OnDisable hides every panel of the type, so
            // enabling the screen always starts from the first panel.
            m_oLastPanel.GetComponent<Animator>().Play("right_enter");

            m_iSelectionIndex = 0;
            SetCorrectButtons();
            SetCorrectPlayOffsBoard();
            SetNextHumanMatchUpDisplay();
            SetAsSelectedMatchElements();
            SetWinnersText();
            CheckNotifications();
        }

        /// <summary>
        /// Resets every winner banner and label, then turns on the ones that save data supports.
        /// The conference champions of a 16x16 bracket show whenever TryGet16x16Finals reports
        /// them, and the overall winner shows only once the play-offs have ended.
        /// </summary>
        private void SetWinnersText()
        {
            for (int i = 0; i < m_aoWinnersText4x4.Length; i++)
            {
                m_aoWinnersText4x4[i].SetActive(false);
                m_aoWinnersText8x8[i].SetActive(false);
                m_aoWinnersText16x16West[i].SetActive(false);
                m_aoWinnersText16x16East[i].SetActive(false);
                m_aoWinners[i].SetActive(false);
            }
            
            m_o4x4WinnerBanner.gameObject.SetActive(false);
            m_o8x8WinnerBanner.gameObject.SetActive(false);
            m_o16x16WinnerBannerEast.gameObject.SetActive(false);
            m_o16x16WinnerBannerWest.gameObject.SetActive(false);
            
            if (m_oTournament.m_PlayOffsTournamentSaveData.TryGet16x16Finals(BasketTeam.eConference.WESTERN, out int index, out int teamId))
            {
                m_o16x16WinnerBannerWest.gameObject.SetActive(true);

                m_o16x16WinnerBannerWest.setUpWinner(SceneSingleton<BasketTeamManager>.Instance.getTeam(teamId));
                // The label lit is the opposite of the reported slot: index 1 lights element 0,
                // and any other index lights element 1.
                m_aoWinnersText16x16West[index == 1 ? 0 : 1].SetActive(true);
            }
            
            if (m_oTournament.m_PlayOffsTournamentSaveData.TryGet16x16Finals(BasketTeam.eConference.EASTERN, out int index2, out int teamId2))
            {
                m_o16x16WinnerBannerEast.gameObject.SetActive(true);

                m_o16x16WinnerBannerEast.setUpWinner(SceneSingleton<BasketTeamManager>.Instance.getTeam(teamId2));
                m_aoWinnersText16x16East[index2 == 1 ? 0 : 1].SetActive(true);
            }
            
            // Conference results can appear while the tournament is still running; everything
            // below needs the play-offs to be over.
            if (!m_oTournament.m_bHasPlayOffsEnded) 
                return;
            
            
            ePlayOffsType type = m_oTournament.m_ePlayOffsType;
            int winningIndex = m_oTournament.m_PlayOffsTournamentSaveData.GetFinals().GetWinnerIndex();
            var wonTeamId = m_oTournament.m_PlayOffsTournamentSaveData.GetFinals().m_iWinner;
            
            switch (type)
            {
                case ePlayOffsType.PlayOffs8:
                    m_o4x4WinnerBanner.gameObject.SetActive(true);
                    m_o4x4WinnerBanner.setUpWinner(SceneSingleton<BasketTeamManager>.Instance.getTeam(wonTeamId));
                    m_aoWinnersText4x4[winningIndex == 1 ? 0 : 1].SetActive(true);
                    // goto case jumps into the PlayOffs32 branch, so PlayOffs8 and PlayOffs16 also
                    // show the shared m_aoWinners label. PlayOffs32 shows only that label in this
                    // switch.
                    goto case ePlayOffsType.PlayOffs32;
                case ePlayOffsType.PlayOffs16:
                    m_o8x8WinnerBanner.gameObject.SetActive(true);
                    m_o8x8WinnerBanner.setUpWinner(SceneSingleton<BasketTeamManager>.Instance.getTeam(wonTeamId));
                    // Unlike the 4x4 branch, the 8x8 label is picked with winningIndex directly,
                    // not with the 1-to-0 flip.
                    m_aoWinnersText8x8[winningIndex].SetActive(true);
                    goto case ePlayOffsType.PlayOffs32;
                case ePlayOffsType.PlayOffs32:
                    m_aoWinners[winningIndex == 1 ? 0 : 1].SetActive(true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Clears the previous highlight, then highlights the bracket elements whose team plays in
        /// the selector's current match-up, stopping after two. Nothing is highlighted while the
        /// tournament is in its finals, or when no match-up or bracket elements are available.
        /// </summary>
        private void SetAsSelectedMatchElements(bool bFromSimulate = false)
        {
            foreach (var oNextMatchSelector in m_oNextMatchSelectors)
            {
                oNextMatchSelector?.SetSelectedByPlayOffs(false);
            }

            if (m_oPlayOffsManager.PlayingPlayOffsTournament.m_bFinals)
            {
                return;
            }
            
            
            int iIndex = 0;
            if (!m_oActualSelector.TryToGetNextMatchUp(out var  oFirstMatchUp))
            {
                return;
            }

            if (!ClosestMatchElements(out var selectTeamElements))
            {
                return;
            }

            // Reference comparison, so moving back onto the same match-up object stays silent.
            if (m_oLastSelected != oFirstMatchUp)
            {
                m_oLastSelected = oFirstMatchUp;
                AudioHelper.PlayUISelect();
            }
            
            foreach (var oSelectTeamElement in selectTeamElements)
            {
                // Teams are matched by unique id against the Second value of each side's player
                // data, and an element matching either side is taken.
                if (oSelectTeamElement.m_oTeam.m_iTeamUniqueId == oFirstMatchUp.m_oPlayerAdata.Second ||
                    oFirstMatchUp.m_oPlayerBdata.Second == oSelectTeamElement.m_oTeam.m_iTeamUniqueId)
                {
                    // Slots not reached in this loop keep earlier references, but those were
                    // already un-highlighted at the top of the method.
                    m_oNextMatchSelectors[iIndex] = oSelectTeamElement;
                    iIndex++;
                    oSelectTeamElement.SetSelectedByPlayOffs(true);
                }

                // A match-up has two teams, so the scan ends once both are found.
                if (iIndex >= 2)
                {
                    break;
                }
            }

           
            
        }

        /// <summary>
        /// Hides all panels of the current type, not just the shown one, and calls SaveLastIndex on
        /// every selector, including those not used by this play-offs type.
        /// </summary>
        private void OnDisable()
        {
            m_oLastTournamentSaveData = m_oTournamentSaveData;
            foreach (var oPanel in GetActualScreens)
                oPanel.gameObject.SetActive(false);

            foreach (var oMatchConfigure in m_oNextMatchSelector)
            {
                oMatchConfigure.SaveLastIndex();
            }
        }

        /// <summary>
        /// Chooses which selector drives the screen and gives it the human match-ups it may cycle
        /// through. For PlayOffs32 only the shown conference's match-ups are given. On the finals
        /// panel nothing changes, so m_oActualSelector keeps the previous conference's selector.
        /// </summary>
        private void SetNextHumanMatchUpDisplay()
        {
            switch (m_ePlayOffsType)
            {
                case ePlayOffsType.PlayOffs8:
                    ConfigureNextMatchSelector(m_oNextMatchSelector[0],m_oNextMatchUps);
                    break;
                case ePlayOffsType.PlayOffs16:
                    ConfigureNextMatchSelector(m_oNextMatchSelector[1],m_oNextMatchUps);
                    break;
                case ePlayOffsType.PlayOffs32:
                    if (m_oLastPanel == m_oPlayOffsPanel16x16Western)
                    {
                        ConfigureNextMatchSelector(m_oNextMatchSelector[2],GetNextMatchUpsByConference(BasketTeam.eConference.WESTERN));
                    }
                    else if (m_oLastPanel == m_oPlayOffsPanel16x16Eastern)
                    {
                        ConfigureNextMatchSelector(m_oNextMatchSelector[3],GetNextMatchUpsByConference(BasketTeam.eConference.EASTERN));
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

        }
        
        /// <summary>
        /// The shared selector is set before it is filled, so later highlight and accept steps read
        /// from the selector that was just given these match-ups.
        /// </summary>
        private void ConfigureNextMatchSelector(NextMatchSelector oMatchSelector, List<PlayOffsMatchUp> oMatchUps)
        {
            m_oActualSelector = oMatchSelector;
            oMatchSelector.SetNextMatchUps(oMatchUps);
        }

        /// <summary>
        /// Hands the visualizer the bracket objects for the tournament size. For PlayOffs8 and
        /// PlayOffs16 it also sets up a round from the eastern round-0 save data and the final
        /// match-up's bracket matches.
        /// </summary>
        private void SetCorrectPlayOffsBoard()
        {
            var oPlayOffsTournament = m_oPlayOffsManager.PlayingPlayOffsTournament;

            ePlayOffsType eType = oPlayOffsTournament.m_ePlayOffsType;

            // The highest round state reached, taken from save data rather than the tournament's
            // current round state.
            int iRoundState = m_oTournamentSaveData.m_iMaxRoundState;

            switch (eType)
            {
                case ePlayOffsType.PlayOffs8:
                    m_oPlayOffsVisualizer.SetUpFourBracketPlayOffs(m_oEasternFourBracketVisualizer, m_oWesternFourBracketVisualizer, m_oFinalsFourBracketVisualizer);
                    m_oPlayOffsVisualizer.SetUpPlayOffsRound(m_oFinalsSixtenBracketVisualizer.oBracket, m_oTournamentSaveData[BasketTeam.eConference.EASTERN, 0, true].ToList(), 0, m_oTournamentSaveData.m_oPlayOffsFinalMatchUp.oBracketMatches, iRoundState);
                    break;
                case ePlayOffsType.PlayOffs16:
                    m_oPlayOffsVisualizer.SetUpFourBracketPlayOffs(m_oEasternEightBracketVisualizer,m_oWesternEightBracketVisualizer,m_oFinalsEightBracketVisualizer);
                    m_oPlayOffsVisualizer.SetUpPlayOffsRound(m_oFinalsSixtenBracketVisualizer.oBracket, m_oTournamentSaveData[BasketTeam.eConference.EASTERN, 0, true].ToList(), 0, m_oTournamentSaveData.m_oPlayOffsFinalMatchUp.oBracketMatches, iRoundState);
                    break;
                case ePlayOffsType.PlayOffs32:
                    m_oPlayOffsVisualizer.SetUpFourBracketPlayOffs(m_oEasternSixtenBracketVisualizer,m_oWesternSixtenBracketVisualizer,m_oFinalsSixtenBracketVisualizer);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Polls menu input once per frame. While the notification is open, only submit and cancel
        /// are read, and both just close it. Otherwise the first matching action in the else chain
        /// wins, so at most one action runs per frame.
        /// </summary>
        private void Update()
        {
            if (m_oNotification.gameObject.activeSelf)
            {
                if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UISubmit"))
                {
                    m_oNotification.gameObject.SetActive(false);
                }
                else
                {
                    if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UICancel"))
                    {
                        m_oNotification.gameObject.SetActive(false);
                    }
                }
            }
            else {
                // Right and down step forward through match-ups; left and up step back.
                if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UIRight"))
                {
                    ManageNextMatchSelector(true);
                }
                else
                {
                    if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UILeft"))
                    {
                        ManageNextMatchSelector(false);
                    }
                    else
                    {
                        if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UIUp"))
                        {
                            ManageNextMatchSelector(false);
                        }
                        else
                        {
                            if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UIDown"))
                            {
                                ManageNextMatchSelector(true);
                            }
                            else
                            {
                                // Page actions switch bracket panels; submit starts the selected
                                // match, cancel leaves the screen and delete simulates.
                                if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UIPageLeft"))
                                {
                                    ManageScreens(false);
                                }
                                else
                                {
                                    if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UIPageRight"))
                                    {
                                        ManageScreens(true);
                                    }
                                    else
                                    {
                                        if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UISubmit"))
                                        {
                                            acceptAction();
                                        }
                                        else
                                        {
                                            if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UICancel"))
                                            {
                                                backAction();
                                            }
                                            else
                                            {
                                                if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UIDelete"))
                                                {
                                                    SimulateNextRound();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Leaving the screen clears IsPlayingPlayOffs, which acceptAction sets to true when a
        /// match starts.
        /// </summary>
        private void backAction() {
            AudioHelper.PlayUIBack();
            SceneSingleton<PlayOffsManager>.Instance.IsPlayingPlayOffs = false;
            SceneSingleton<EventManager>.Instance.TriggerEvent("BACK");
        }

        /// <summary>
        /// Ignored on the finals panel. Otherwise the selector moves and the highlight is refreshed
        /// to follow it.
        /// </summary>
        private void ManageNextMatchSelector(bool bForward)
        {
            if (m_oLastPanel == m_oPlayOffsFinals) 
                return;
            m_oActualSelector.ManageNextMatchSelector(bForward);
            SetAsSelectedMatchElements();
        }

        /// <summary>
        /// Pages between panels without wrapping: forward stops on the finals panel, and back stops
        /// at index 0. Because the finals panel is last in every list, the modulo never wraps in
        /// practice. For example, with the three PlayOffs32 panels, going back from index 1 gives
        /// ((1-1)+3)%3 = 0.
        /// </summary>
        private void ManageScreens(bool bForward)
        {
            if (m_oLastPanel == m_oPlayOffsFinals  && bForward) return;

            if (m_iSelectionIndex == 0 && !bForward)
            {
                return;
            }
            
            if (bForward)
            {
                m_iSelectionIndex = (m_iSelectionIndex + 1) % GetActualScreens.Count;
            }
            else
            {
                m_iSelectionIndex = ((m_iSelectionIndex - 1) + GetActualScreens.Count) % GetActualScreens.Count;
            }

            // The old panel is only animated out here, not deactivated. OnDisable is where all
            // panels are hidden.
            GameObject lastPanel = m_oLastPanel;
            m_oLastPanel = GetActualScreens[m_iSelectionIndex];

            m_oLastPanel.gameObject.SetActive(true);
            // Forward slides the old panel out to the left and brings the new one in from the
            // right; back does the reverse.
            if (bForward)
            {
                lastPanel.GetComponent<Animator>().Play("left_out");
                m_oLastPanel.GetComponent<Animator>().Play("right_enter");

            }
            else
            {
                lastPanel.GetComponent<Animator>().Play("right_out");
                m_oLastPanel.GetComponent<Animator>().Play("left_enter");
            }
           

            AudioHelper.PlayUISelect();
            // Buttons, selector and highlight all depend on the new m_oLastPanel, so they are
            // refreshed after the switch.
            SetCorrectButtons();
            SetNextHumanMatchUpDisplay();
            SetAsSelectedMatchElements();
        }
        
        /// <summary>
        /// Builds the set of prompt buttons from the shown panel and the number of next human
        /// match-ups, then passes it to MenuNavigation.
        /// </summary>
        private void SetCorrectButtons()
        {
            Button iButtons = Button.None;
            if (m_ePlayOffsType == ePlayOffsType.PlayOffs32)
            {
                if (m_oLastPanel == m_oPlayOffsPanel16x16Western)
                {
                    // Move appears only when more than one unfinished western match-up can be
                    // cycled. The fallback checks the total match-up count across both conferences
                    // to decide whether Continue and Simulate still show.
                    if (m_oNextMatchUps.Count(match => 
                            match.m_eConferenceMatchUp == BasketTeam.eConference.WESTERN && !match.m_bIsMatchOver) > 1)
                    {
                        iButtons =  Button.Continue | Button.Back | Button.EasternConferenceRight | Button.Move | Button.Simulate;
                    }
                    else
                    {
                        if (m_oNextMatchUps.Count <= 0)
                        {
                            iButtons =  Button.Back | Button.EasternConferenceRight;
                        }
                        else
                        {
                            iButtons =  Button.Continue | Button.Back | Button.EasternConferenceRight | Button.Simulate;
                        }
                    }
                }
                else if (m_oLastPanel == m_oPlayOffsPanel16x16Eastern)
                {
                    // Same rules as the western panel, with the eastern count, and with
                    // TournamentFinals and WesternConference as the page prompts.
                    if (m_oNextMatchUps.Count(match => match.m_eConferenceMatchUp == BasketTeam.eConference.EASTERN && !match.m_bIsMatchOver) > 1)
                    {
                        iButtons =  Button.Continue | Button.Back | Button.Move | Button.TournamentFinals | Button.Simulate | Button.WesternConference;
                    }
                    else
                    {
                        if (m_oNextMatchUps.Count <= 0)
                        {
                            iButtons =  Button.Back | Button.TournamentFinals | Button.WesternConference ;
                        }
                        else
                        {
                            iButtons =  Button.Continue | Button.Back | Button.TournamentFinals | Button.Simulate | Button.WesternConference;
                        }
                    }
                }
                else if (m_oLastPanel == m_oPlayOffsFinals)
                {
                    // On the PlayOffs32 finals panel, Continue and Simulate need at least one next
                    // match-up.
                    if (m_oNextMatchUps.Count >= 1)
                    {
                        iButtons = Button.Continue | Button.Back |  Button.Simulate | Button.EasternConferenceLeft;
                    }
                    else
                    {
                        iButtons = Button.Back | Button.EasternConferenceLeft;    
                    }
                   
                }
            }
            else
            {
                // For PlayOffs8 and PlayOffs16, Move needs two or more match-ups, Continue and
                // Simulate need at least one, and Back and TournamentFinals always show. For
                // example, a count of 1 gives Back | Continue | Simulate | TournamentFinals.
                int iMatchUpCount = m_oNextMatchUps.Count;
                if (m_oLastPanel == m_oPlayOffsPanel8x8 || m_oLastPanel == m_oPlayOffsPanel4x4)
                {
                    iButtons =(iMatchUpCount == 0 ? 0 :  iMatchUpCount > 1 ? Button.Move : 0) | Button.Back |
                              (iMatchUpCount != 0 ? Button.Continue : 0) | (iMatchUpCount == 0 ? 0 : Button.Simulate) | 
                              Button.TournamentFinals;
                }
                else if (m_oLastPanel == m_oPlayOffsFinals)
                {
                    // The finals panel replaces TournamentFinals with EasternConferenceLeft and
                    // never offers Move.
                    iButtons = Button.Back | (iMatchUpCount != 0 ? Button.Continue : 0) | (iMatchUpCount == 0 ? 0 : Button.Simulate) | Button.EasternConferenceLeft;
                }
               
            }
            // When the panel matches no branch, Button.None is sent.
            SceneSingleton<MenuNavigation>.Instance.setButtons(iButtons);
        }

        /// <summary>
        /// Runs SimulateAllPlayOffsRounds with a null argument. It then refreshes board, selector,
        /// highlight, buttons, winners and notifications from the updated tournament, keeping the
        /// selector step before the highlight step.
        /// </summary>
        private void SimulateNextRound()
        {
            m_oTournamentPlayOffs.SimulateAllPlayOffsRounds(null);
            
            SetCorrectPlayOffsBoard();
            SetNextHumanMatchUpDisplay();
            SetAsSelectedMatchElements();
            SetCorrectButtons();
            SetWinnersText();
            CheckNotifications();
        }

        /// <summary>
        /// Shows at most one pending notification per call. It takes the newest entry, removes it
        /// and then saves, so the removal is kept. Older entries stay queued for the next call from
        /// OnEnable or SimulateNextRound.
        /// </summary>
        private void CheckNotifications()
        {
            if (m_oTournament.m_oPlayOffsNotificationType.Count == 0)
            {
                return;
            }
            
            var iNotificationType = m_oTournament.m_oPlayOffsNotificationType.Last();
            m_oNotification.gameObject.SetActive(true);
            
            // A lost play-offs also fires a season narration event for the finals loss.
            if (iNotificationType == ePlayOffsNotificationType.PlayOffsLost)
            {
                SignalBus.AbstractFire<SeasonNarrationEvent>(new SeasonNarrationEvent(
                        eSeasonGamesType.Empty,
                        eSeasonNotificationType.InSeasonFinalsLost),
                    true);
            }
            
            // Any type other than PlayOffsLost is shown with the winner congratulation text.
            m_oNotificationText.text = iNotificationType == ePlayOffsNotificationType.PlayOffsLost
                ? Localization.getTranslation("menus_ui", "season_lost")
                : Localization.getTranslation("menus_ui", "menu_tournament_winner_congrat");

            Utils.removeLast(m_oTournament.m_oPlayOffsNotificationType);
            
            SaveManager.save();
        }

        /// <summary>
        /// Starts the selected match. It builds fresh BasketMatchSettings for the selector's
        /// match-up, orders the two teams by locality advantage, copies the tournament's rules,
        /// assigns player 0 to one side and fires SHOW_PLAYOFFS_MATCH.
        /// </summary>
        private void acceptAction()
        {
            // On the finals panel, a match can start only once the tournament is in its finals.
            if (m_oLastPanel == m_oPlayOffsFinals && !m_oPlayOffsManager.PlayingPlayOffsTournament.m_bFinals)
            {
                return;
            }

            BasketMatchSettings oMatchSettings = m_oGameCommon.getMatchSettings();
            oMatchSettings = new BasketMatchSettings();
            

            PlayOffsTournament playingConference = m_oTournament;
            if (!m_oActualSelector.TryToGetNextMatchUp(out var match))
            {
                return;
            }

            if (match == null)
                return;

            m_oTournament.PlayingMatchUp = match;
            // With locality advantage false, side A's team becomes team 0 and B's team becomes
            // team 1; with it true the two are swapped. Teams are found by unique id, and
            // FirstOrDefault gives null if no team matches.
            bool bLocality = match.GetLocalityAdvantage();
            if (!bLocality)
            {
                oMatchSettings.m_oTeam0 =
                    m_oBasketTeamManager.getTeams().FirstOrDefault(
                        basketContainer => basketContainer.m_iTeamUniqueId == match.m_oPlayerAdata.Second);
                oMatchSettings.m_oTeam1 =m_oBasketTeamManager.getTeams().FirstOrDefault(
                    basketContainer => basketContainer.m_iTeamUniqueId == match.m_oPlayerBdata.Second);
            }
            else
            {
              
                oMatchSettings.m_oTeam1 =
                    m_oBasketTeamManager.getTeams().FirstOrDefault(
                        basketContainer => basketContainer.m_iTeamUniqueId == match.m_oPlayerAdata.Second);
                oMatchSettings.m_oTeam0 =m_oBasketTeamManager.getTeams().FirstOrDefault(
                    basketContainer => basketContainer.m_iTeamUniqueId == match.m_oPlayerBdata.Second);
            }

            // Match rules are copied field by field from the tournament's play-offs settings.
            oMatchSettings.m_iDifficulty = playingConference.GetPlayOffsSettings.m_iDifficulty;
            oMatchSettings.m_iPeriodLengthInSeconds = playingConference.GetPlayOffsSettings.m_iPeriodLengthInSeconds;
            oMatchSettings.m_iMaxPossessionInSeconds = playingConference.GetPlayOffsSettings.m_iMaxPossessionInSeconds;
            oMatchSettings.m_iBallType = playingConference.GetPlayOffsSettings.m_iBallType;

            // A single input with player id 0 goes to the slot holding A's team when
            // m_oPlayerAdata.First is true, and otherwise to the slot holding B's team. For
            // example, First true with locality true puts A in team 1, so the input goes to team
            // 1.
            if (match.m_oPlayerAdata.First)
            {
                if (bLocality)
                {
                    oMatchSettings.m_aoPlayerInputsForTeam1 = new BasketMatchSettings.PlayerInput[1];
                    BasketMatchSettings.PlayerInput temp = default(BasketMatchSettings.PlayerInput);
                    temp.m_iPlayerId = 0;
                    oMatchSettings.m_aoPlayerInputsForTeam1[0] = temp;
                }
                else
                {
                    oMatchSettings.m_aoPlayerInputsForTeam0 = new BasketMatchSettings.PlayerInput[1];
                    BasketMatchSettings.PlayerInput temp = default(BasketMatchSettings.PlayerInput);
                    temp.m_iPlayerId = 0;
                    oMatchSettings.m_aoPlayerInputsForTeam0[0] = temp;
                }
            }
            else
            {
                if (bLocality)
                {
                    oMatchSettings.m_aoPlayerInputsForTeam0 = new BasketMatchSettings.PlayerInput[1];
                    BasketMatchSettings.PlayerInput temp = default(BasketMatchSettings.PlayerInput);
                    temp.m_iPlayerId = 0;
                    oMatchSettings.m_aoPlayerInputsForTeam0[0] = temp;
                }
                else
                {
                    oMatchSettings.m_aoPlayerInputsForTeam1 = new BasketMatchSettings.PlayerInput[1];
                    BasketMatchSettings.PlayerInput temp = default(BasketMatchSettings.PlayerInput);
                    temp.m_iPlayerId = 0;
                    oMatchSettings.m_aoPlayerInputsForTeam1[0] = temp;
                }
            }

            // Both PickTeamUI sides are allowed to select and the play-offs are marked as in play.
            // The match settings are stored in GameCommon before the event fires.
            PickTeamUI.m_oConfig.m_bCanSelectTeamLeft = true;
            PickTeamUI.m_oConfig.m_bCanSelectTeamRight = true;
            m_oPlayOffsManager.IsPlayingPlayOffs = true;
            SceneSingleton<GameCommon>.Instance.setMatchSettings(oMatchSettings);
            SceneSingleton<EventManager>.Instance.TriggerEvent("SHOW_PLAYOFFS_MATCH");
            
        }
    }
}
