/*
 * Runs the playoffs team-selection screen. Awake clones one selector per team, sorted by name and
 * split into western and eastern grids, and arranges them with a MatrixNavigator into rows of 8
 * holding 4 eastern then 4 western teams. Pressing a team clones it into its conference's upper
 * banner and moves the hover right to the next free team, until each conference holds as many
 * picks as the bracket length. When both are full, the first and last rows gain a fake accept
 * button as neighbour; otherwise their saved neighbours are restored. Accepting writes the picked
 * ids to the tournament and fires an event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    public class TeamSelectUI_Playoffs : MonoBehaviour
    {
        [SerializeField] private GameObject m_oFakeAcceptButton;
        [SerializeField] private Button m_oAcceptButton;
        private INavigable m_oFakeNavigableButton;
        [SerializeField] private SelectTeamElement m_oTeamElement;
        [SerializeField] private SelectTeamElement m_oUpperBannerSelecTeam;
        [SerializeField] private GameObject m_oEmptyTeamElement;
        [SerializeField] private SelectHumanTeamsUI_Playoffs m_oSelectHumanTeamsUI;
        [SerializeField] private Transform m_oWestGrid;
        [SerializeField] private Transform m_oEastGrid;
        [SerializeField] private Transform m_oSelectedWestGrid;
        [SerializeField] private Transform m_oSelectedEastGrid;


        /// <summary>
        /// One banner clone per picked team; its count decides whether the limit is reached and its
        /// order is the order AcceptButton writes.
        /// </summary>
        private List<SelectTeamElement> m_oUpperBannerSelectedTeams = new List<SelectTeamElement>();
        private MatrixNavigator m_oMatrixNavigator = new MatrixNavigator();
        private List<SelectTeamElement> m_aoSelectTeamElements = new List<SelectTeamElement>();
        /// <summary>
        /// Picks allowed per conference, taken from the bracket length; the total limit is twice
        /// this.
        /// </summary>
        private int m_iMaxSelectionCount;
        /// <summary>
        /// When true, OnEnable keeps the current picks; BackAction clears it so the next OnEnable
        /// starts over.
        /// </summary>
        public bool m_bComingBack;
        private PlayOffsTournament m_oLastOpenSlot;
        
        /// <summary>
        /// Copies of the neighbour matrices of indices 0–7 and 24–31, taken right after the grid is
        /// built, used to undo the accept-button links.
        /// </summary>
        private List<INavigable[,]> m_aoSavedTopNormalNavigations = new List<INavigable[,]>();
        private List<INavigable[,]> m_aoSavedDownNormalNavigations = new List<INavigable[,]>();
        /// <summary>
        /// Index ranges paired with actions that point the first row's up slot and the last row's
        /// down slot at the fake accept button.
        /// </summary>
        private List<(int, int, Action<INavigable>)> aoRangeCases = new List<(int, int, Action<INavigable>)>();
        

        private void OnEnable()
        {
            var paOStepButtons = MenuNavigation.Button.Back | MenuNavigation.Button.Random |
                                 MenuNavigation.Button.SelectWithA;
            m_iMaxSelectionCount = SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.GetBracketLenght();
            SceneSingleton<MenuNavigation>.Instance.setButtons(paOStepButtons);
            // Awake runs before OnEnable on the same object, so the navigator is already built
            // when ResetSelectedTeams uses it.
            if (m_bComingBack)
            {
                Utils.play(m_oAcceptButton.animator, m_oAcceptButton.animationTriggers.selectedTrigger, false);
            }
            else
            {
                ResetSelectedTeams();
            }
        }

        private void ResetSelectedTeams()
        {
            // Setting the flag here means later OnEnable calls keep the picks until BackAction
            // clears it.
            m_bComingBack = true;
            m_aoSelectTeamElements.ForEach(oSelect => oSelect.setSelected(false, false));

            m_oUpperBannerSelectedTeams.ForEach(oTeam => Destroy(oTeam.gameObject));
            m_oUpperBannerSelectedTeams.Clear();
            Utils.play(m_oAcceptButton.animator, m_oAcceptButton.animationTriggers.disabledTrigger, false);
            m_oMatrixNavigator.resetNavigation().WithFirstSelected(0);
        }

        void Awake()
        {
            m_oMatrixNavigator.m_bCanNavigate = true;
            Utils.play(m_oAcceptButton.animator, m_oAcceptButton.animationTriggers.disabledTrigger, false);
            m_oFakeNavigableButton = m_oFakeAcceptButton.GetComponent<INavigable>();
            // Assigning null first drops any handler already attached, so AcceptButton is the only
            // handler at this point.
            m_oFakeNavigableButton.OnPressed = null;
            m_oFakeNavigableButton.OnPressed += AcceptButton;
            m_oFakeNavigableButton.m_bCanHover = true;

            var aoBasketTeams = SceneSingleton<BasketTeamManager>.Instance.getTeams();
            // The comparison ignores case, so each grid lists its conference alphabetically.
            aoBasketTeams.Sort((first, second) =>
                string.Compare(first.m_sTeam, second.m_sTeam, StringComparison.OrdinalIgnoreCase));

            List<INavigable> aoWesternTeamsSelect = new List<INavigable>();
            List<INavigable> aoEastTeamSelect = new List<INavigable>();
            foreach (var oBasketTeam in aoBasketTeams)
            {
                var asdf = oBasketTeam.m_eConference == BasketTeam.eConference.WESTERN
                                ? aoWesternTeamsSelect
                                : aoEastTeamSelect;
                var padre = oBasketTeam.m_eConference == BasketTeam.eConference.WESTERN
                                ? m_oWestGrid
                                : m_oEastGrid;
                // Each selector goes under its conference's grid, into the matching list for the
                // navigator, and into m_aoSelectTeamElements for later lookups.
                var oTeam = Utils.clone(m_oTeamElement, padre, true);
                oTeam.setupTeamSelector(oBasketTeam, Vector3.zero, false);
                m_aoSelectTeamElements.Add(oTeam);
                asdf.Add(oTeam);
            }

            //Matrix de navegacion

            aoRangeCases.Add((0, 7, m_oMatrixNavigator.CreateModifyNeighborsAction(0, 1, m_oFakeNavigableButton)));
            // In the 8-column layout 0–7 is the first row and, for 32 teams, 24–31 the last; these
            // actions only run later, from CheckMaxTeamsSelected.
            aoRangeCases.Add((24, 31, m_oMatrixNavigator.CreateModifyNeighborsAction(2, 1, m_oFakeNavigableButton)));

            // West is the left list and east the right, so each row holds 4 eastern then 4 western
            // teams in sorted chunks.
            m_oMatrixNavigator.SetUpBySplitedLists(aoWesternTeamsSelect, aoEastTeamSelect, 4, 8).WithFirstSelected();


            // The accept button's up slot leads to element 27 in the last row and its down slot to
            // element 3 in the first, so leaving it vertically returns into the grid.
            var special = new INavigable[3, 3];
            special[0, 1] = m_oMatrixNavigator.Navegables[27];
            special[2, 1] = m_oMatrixNavigator.Navegables[3];
            m_oFakeNavigableButton.m_aoNeighbors = special;

            // Saved after the grid is built, so these hold the wrapping neighbours; the range
            // actions later swap in new arrays and leave these copies intact.
            m_aoSavedDownNormalNavigations = m_oMatrixNavigator.SaveMatrixRangeNavigation(0, 7);
            m_aoSavedTopNormalNavigations = m_oMatrixNavigator.SaveMatrixRangeNavigation(24, 31);
            m_oMatrixNavigator.m_bCanNavigate = true;
            m_oMatrixNavigator.currentNavigable.Hovered();
            m_aoSelectTeamElements.ForEach(oTeamSelect =>
            {
                oTeamSelect.OnPressed = null;
                oTeamSelect.OnPressed += OnTeamPressed;
            });
        }


        void Update()
        {
            // Directional input is handled first, then at most one of submit, cancel or random.
            m_oMatrixNavigator.UpdateMatrixNavigation();
            if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UISubmit"))
            {
                SetActionIndividual(m_oMatrixNavigator.currentNavigable);
                return;
            }

            if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UICancel"))
            {
                BackAction();
                return;
            }

            if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UIRandom"))
            {
                RandomAction();
            }
        }

        void RandomAction()
        {
            // Does nothing when every slot is filled, when the accept button is hovered, or when
            // the hovered element is not a team.
            if (m_oUpperBannerSelectedTeams.Count == m_iMaxSelectionCount * 2 ||
                m_oMatrixNavigator.currentNavigable == m_oFakeNavigableButton) return;

            if (!(m_oMatrixNavigator.currentNavigable is SelectTeamElement oTeamSelect)) return;

            // The random pick stays in the hovered team's conference and excludes teams already in
            // that conference's banner.
            var oSelectedSide = oTeamSelect.m_oTeam.m_eConference == BasketTeam.eConference.WESTERN
                                    ? m_oUpperBannerSelectedTeams.Where(oTeam =>
                                          oTeam.m_oTeam.m_eConference == BasketTeam.eConference.WESTERN).ToList()
                                    : m_oUpperBannerSelectedTeams.Where(oTeam =>
                                          oTeam.m_oTeam.m_eConference == BasketTeam.eConference.EASTERN).ToList();
            if (oSelectedSide.Count == m_iMaxSelectionCount) return;
            List<SelectTeamElement> aoAvailables = m_aoSelectTeamElements.Where(team =>
                                                                                    team.m_oTeam.m_eConference ==
                                                                                    oTeamSelect.m_oTeam.m_eConference &&
                                                                                    oSelectedSide.All(selected =>
                                                                                        selected.m_oTeam
                                                                                            .m_iTeamUniqueId !=
                                                                                        team.m_oTeam
                                                                                            .m_iTeamUniqueId))
                                                                                .ToList();
            int randomIndex = UnityEngine.Random.Range(0, aoAvailables.Count);
            var oTeamElement = aoAvailables[randomIndex];
            oTeamElement.SetPressed();
            m_oMatrixNavigator.NavigateTo(oTeamElement);
        }

        void OnTeamPressed(INavigable oNavigable, bool bPressed)
        {
            if (!(oNavigable is SelectTeamElement oTeamSelect)) return;
            var padre = oTeamSelect.m_oTeam.m_eConference == BasketTeam.eConference.WESTERN
                            ? m_oSelectedWestGrid
                            : m_oSelectedEastGrid;
            // Counted before any clone is added, so it reflects picks made before this press.
            var iNumOftheSameConference = m_oUpperBannerSelectedTeams.Count(team =>
                                              team.m_oTeam.m_eConference == oTeamSelect.m_oTeam.m_eConference);
            if (bPressed)
            {
                // At the limit the press is undone and the team stays highlighted; this return
                // also skips CheckMaxTeamsSelected.
                if (iNumOftheSameConference >= m_iMaxSelectionCount)
                {
                    //NO se puede presionar, se alcanzo el limite.
                    oTeamSelect.Press(false, false);
                    oTeamSelect.m_bIsPressed = false;
                    oTeamSelect.setHighlighted(true);
                    return;
                }

                BasketTeam.eConference eNextConference = oTeamSelect.m_oTeam.m_eConference;
                //Se clona el equipo a la barra superior.
                var oUpperBanner = Utils.clone(m_oUpperBannerSelecTeam, padre, true);
                oUpperBanner.setupTeamSelector(oTeamSelect.m_oTeam, Vector3.zero, false);
                m_oUpperBannerSelectedTeams.Add(oUpperBanner);
                // If this pick fills the conference, the hover jumps to the first team of the
                // other conference and steps right until it rests on an unpicked team of that
                // conference; otherwise it steps right at least once, then until it rests on an
                // unpicked team of the same conference.
                if (iNumOftheSameConference + 1 == m_iMaxSelectionCount)
                {
                    m_oMatrixNavigator.NavigateTo(
                        m_aoSelectTeamElements.First(oTeam => oTeam.m_oTeam.m_eConference != eNextConference));
                    while (CheckNexMovement(
                               eNextConference == BasketTeam.eConference.EASTERN
                                   ? BasketTeam.eConference.WESTERN
                                   : BasketTeam.eConference.EASTERN,
                               m_oUpperBannerSelectedTeams))
                    {
                        m_oMatrixNavigator.Navigate(new Vector2(1, 2));
                    }
                }
                else
                {
                    m_oMatrixNavigator.Navigate(new Vector2(1, 2));
                    while (CheckNexMovement(eNextConference, m_oUpperBannerSelectedTeams))
                    {
                        m_oMatrixNavigator.Navigate(new Vector2(1, 2));
                    }
                }
            }
            else
            {
                // A release re-highlights the team and removes and destroys its banner clone if
                // one exists.
                oTeamSelect.setHighlighted(true);
                if (m_oUpperBannerSelectedTeams.Any(team =>
                                                        team.m_oTeam.m_iTeamUniqueId == oTeamSelect.m_oTeam.m_iTeamUniqueId))
                {
                    var oTeam = m_oUpperBannerSelectedTeams.FirstOrDefault(team =>
                                                                               team.m_oTeam.m_iTeamUniqueId ==
                                                                               oTeamSelect.m_oTeam.m_iTeamUniqueId);
                    m_oUpperBannerSelectedTeams.Remove(oTeam);
                    Destroy(oTeam.gameObject);
                }
            }

            CheckMaxTeamsSelected();
        }

        /// <summary>
        /// Returns true while the hover must keep moving: the hovered team is in another conference
        /// or already has a banner clone. With no clone, oUpperBannerTeam is null and
        /// Contains(null) is false.
        /// </summary>
        private bool CheckNexMovement(BasketTeam.eConference eConference, List<SelectTeamElement> aoSelectedTeams)
        {
            var oTeam = SceneSingleton<BasketTeamManager>.Instance.getTeam(m_oMatrixNavigator.GetNavigableID());
            var oUpperBannerTeam = m_oUpperBannerSelectedTeams.FirstOrDefault(team =>
                                                                                  team.m_oTeam.m_iTeamUniqueId ==
                                                                                  oTeam.m_iTeamUniqueId);
            return oTeam.m_eConference != eConference || aoSelectedTeams.Contains(oUpperBannerTeam);
        }

        public void AcceptButton(INavigable navigable, bool b)
        {
            AudioHelper.PlayUISelect();

            // Ids are written in pick order, split by conference.
            SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.WesternPlayingTeamIds =
                m_oUpperBannerSelectedTeams.Where(team => team.m_oTeam.m_eConference ==
                                                          BasketTeam.eConference.WESTERN)
                                           .Select(oTeamSelect => oTeamSelect.m_oTeam.m_iTeamUniqueId).ToArray();
            SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.EasternPlayingTeamIds =
                m_oUpperBannerSelectedTeams.Where(team => team.m_oTeam.m_eConference ==
                                                          BasketTeam.eConference.EASTERN)
                                           .Select(oTeamSelect => oTeamSelect.m_oTeam.m_iTeamUniqueId).ToArray();



            // m_bComingBack stays true here, so returning to this screen keeps the picks.
            SceneSingleton<EventManager>.Instance.TriggerEvent("SELECT_HUMANS_TEAMS_PLAYOFF");
        }

        private void CheckMaxTeamsSelected()
        {
            // With all slots filled, rows 0–7 and 24–31 get the accept button as vertical
            // neighbour and the hover moves straight to it, bypassing m_bCanNavigate.
            if (m_oUpperBannerSelectedTeams.Count == m_iMaxSelectionCount * 2)
            {
                m_oMatrixNavigator.WithSpecialListCases(aoRangeCases);
                m_oMatrixNavigator.currentNavigable.Hovered(false);
                m_oMatrixNavigator.currentNavigable = m_oFakeNavigableButton.Hovered();
            }
            else
            {
                // Below the limit the saved copies are put back, undoing the accept-button links
                // after a pick is released.
                Utils.play(m_oAcceptButton.animator, m_oAcceptButton.animationTriggers.disabledTrigger, false);
                m_oMatrixNavigator.SetSavedMatrixRange(m_aoSavedTopNormalNavigations, 24, 31);
                m_oMatrixNavigator.SetSavedMatrixRange(m_aoSavedDownNormalNavigations, 0, 7);
            }
        }

        void BackAction()
        {
            if (m_oMatrixNavigator.currentNavigable == m_oFakeNavigableButton)
            {
                AudioHelper.PlayUIBack();
                // Moves through the up slot, which Awake pointed at element 27 for the accept
                // button.
                m_oMatrixNavigator.Navigate(new Vector2(0, 1));
            }
            else
            {
                // Clearing the flag makes the next OnEnable reset all picks.
                m_bComingBack = false;
                AudioHelper.PlayUIBack();
                SceneSingleton<EventManager>.Instance.TriggerEvent("BACK");
            }
        }

        void SetActionIndividual(INavigable oCurrentNavigable)
        {
            oCurrentNavigable.SetPressed();
        }
    }
}
