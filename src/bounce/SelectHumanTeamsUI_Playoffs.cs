/*
 * Runs a playoffs screen where the player marks which teams are human-controlled before the
 * tournament starts. OnEnable sets the menu buttons and calls SetMatrixEvents, which destroys old
 * team tiles and has setUpNewMatrix clone one tile per team into two grids, build a
 * MatrixNavigator over them and save the plain links of a top and a bottom index range. Update
 * drives the navigator each frame and routes submit, cancel and random input. OnTeamPressed keeps
 * m_oSelectedHumanTeams and swaps those ranges between their saved links and links to a hidden
 * accept button. AcceptButton writes the chosen team IDs to the tournament and starts it.
 */
using System;
using System.Linq;
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace bounce
{
    public class SelectHumanTeamsUI_Playoffs : MonoBehaviour
    {
        [SerializeField] private GameObject m_oFakeAcceptButton;
        [SerializeField] private RectTransform m_oWesternSelectionGrid;
        [SerializeField] private RectTransform m_oEasternSelectionGrid;
        [SerializeField] private SelectTeamElement m_oSelectTeamElement;
        [SerializeField] private Button m_oContinueButton;
        private MatrixNavigator m_oMatrixNavigator = new MatrixNavigator();
        private List<SelectTeamElement> m_oSelectedHumanTeams = new List<SelectTeamElement>();
        private List<SelectTeamElement> m_aoSelectTeamElements = new List<SelectTeamElement>();
        private INavigable m_oFakeAcceptButtonNavigable;

        /// <summary>
        /// m_aoSavedDownNormalNavigations holds the links saved from the top range and
        /// m_aoSavedTopNormalNavigations those from the bottom range; ChangeNavigation(true) writes
        /// each back onto the range it came from.
        /// </summary>
        List<INavigable[,]> m_aoSavedTopNormalNavigations = new List<INavigable[,]>();
        List<INavigable[,]> m_aoSavedDownNormalNavigations = new List<INavigable[,]>();
        private Pair<int, int> m_oTopsIndex;
        private Pair<int, int> m_oBottomsIndex;
        /// <summary>
        /// Index ranges paired with neighbour changes that link them to the hidden accept button;
        /// they are applied by ChangeNavigation(false).
        /// </summary>
        List<(int, int, Action<INavigable>)> aoRangeCases = new List<(int, int, Action<INavigable>)>();
        /// <summary>
        /// When true, OnEnable and setUpNewMatrix return early, so the existing tiles and selection
        /// stay as they are; backAction sets it to false.
        /// </summary>
        private bool m_bComingBack;


        private void OnEnable()
        {
            if (m_bComingBack)
            {
                return;
            }
            MenuNavigation.Button eButtons = MenuNavigation.Button.Back | MenuNavigation.Button.Random | MenuNavigation.Button.SelectWithA;
            SceneSingleton<MenuNavigation>.Instance.setButtons(eButtons);
            SetMatrixEvents();
        }

        void setUpNewMatrix()
        {
            if (m_bComingBack)
            {
                return;
            }
            m_oMatrixNavigator = new MatrixNavigator();
            m_oSelectedHumanTeams = new List<SelectTeamElement>();
            m_oFakeAcceptButtonNavigable = m_oFakeAcceptButton.GetComponent<INavigable>();
            // Clearing OnPressed before adding AcceptButton keeps repeated setups from stacking
            // handlers.
            m_oFakeAcceptButtonNavigable.OnPressed = null;
            m_oFakeAcceptButtonNavigable.OnPressed += AcceptButton;
            m_oFakeAcceptButtonNavigable.m_bCanHover = true;
            m_oFakeAcceptButtonNavigable.Hovered(false, true);
            var to = m_oFakeAcceptButtonNavigable as UINavigableButton;
            to.m_oParentMatrixNavigator = m_oMatrixNavigator;
            to.m_bGoToEntryPoint = false;

            m_aoSavedTopNormalNavigations.Clear();
            m_aoSavedDownNormalNavigations.Clear();
            // Continue shows its disabled animation until a team is picked.
            m_oContinueButton.animator.Play(m_oContinueButton.animationTriggers.disabledTrigger);

            bool isPlayOffs32 = SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.m_ePlayOffsType == ePlayOffsType.PlayOffs32;
            bool isPlayOffs16 = SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.m_ePlayOffsType == ePlayOffsType.PlayOffs16;

            var westLayout = m_oWesternSelectionGrid.GetComponent<GridLayoutGroup>();
            var eastLayout = m_oEasternSelectionGrid.GetComponent<GridLayoutGroup>();
            // Each grid is 4 columns wide for PlayOffs32 and 2 for the other types, matching the
            // column count given to the navigator below.
            westLayout.constraintCount = isPlayOffs32 ? 4 : 2;
            eastLayout.constraintCount = isPlayOffs32 ? 4 : 2;

            // With PlayOffs32 every team of the conference is listed, otherwise only the
            // tournament's playing team IDs; aoTeamsWest ends up with Eastern teams and
            // aoTeamsEast with Western teams.
            List<BasketTeam> aoTeamsWest = isPlayOffs32 ? SceneSingleton<BasketTeamManager>.Instance.getTeams().Where(team => team.m_eConference == BasketTeam.eConference.EASTERN).ToList() : SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.EasternPlayingTeamIds.Select(iTeamID => SceneSingleton<BasketTeamManager>.Instance.getTeam(iTeamID)).ToList();
            List<BasketTeam> aoTeamsEast = isPlayOffs32 ? SceneSingleton<BasketTeamManager>.Instance.getTeams().Where(team => team.m_eConference == BasketTeam.eConference.WESTERN).ToList() : SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.WesternPlayingTeamIds.Select(iTeamID => SceneSingleton<BasketTeamManager>.Instance.getTeam(iTeamID)).ToList();
            m_aoSelectTeamElements = new List<SelectTeamElement>();
            // After AddRange the loop visits the Western teams first, then the Eastern ones.
            aoTeamsEast.AddRange(aoTeamsWest);

            List<INavigable> west = new List<INavigable>();
            List<INavigable> east = new List<INavigable>();

            foreach(var team in aoTeamsEast)
            {
                // Eastern teams go into the west list and m_oWesternSelectionGrid, Western teams
                // into east and m_oEasternSelectionGrid, so each grid and list holds one
                // conference.
                var list = team.m_eConference == BasketTeam.eConference.EASTERN ? west : east;
                var transform = team.m_eConference == BasketTeam.eConference.EASTERN ? m_oWesternSelectionGrid : m_oEasternSelectionGrid;
                SelectTeamElement oSelectTeam = Utils.clone(m_oSelectTeamElement, transform);
                oSelectTeam.setupTeamSelector(team, new Vector3());

                m_aoSelectTeamElements.Add(oSelectTeam);
                list.Add(oSelectTeam);
            }

            // Evaluates to 27 for PlayOffs32, 13 for PlayOffs16 and 5 otherwise; the tile at that
            // index becomes the accept button's neighbour.
            int iFirstHumanIndex = isPlayOffs32 ? 4 * 6 + 3 : isPlayOffs16 ? 2 * 6 + 1 : 2 * 2 + 1;

            // The top range is 0 to 7 for PlayOffs32 and 0 to 3 otherwise; the bottom range is 24
            // to 31, 12 to 15, or 4 to 7.
            m_oTopsIndex = new Pair<int, int>(0, isPlayOffs32 ? 7 : 3);
            m_oBottomsIndex = new Pair<int, int>(isPlayOffs32 ? 4 * 6 : isPlayOffs16 ? 2 * 6 : 4, isPlayOffs32 ? 4 * 7 + 3 : isPlayOffs16 ? 2 * 7 + 1 : 4 + 3);

            // Only cell [0,1] is filled below, so the accept button's neighbour matrix holds a
            // single tile.
            INavigable[,] oMatrixNavigables = new INavigable[3, 3];

            // The top range is linked to the accept button through neighbour cell [0,1] and the
            // bottom range through [2,1].
            aoRangeCases = new List<(int, int, Action<INavigable>)>()
            {
                (m_oTopsIndex.First, m_oTopsIndex.Second, m_oMatrixNavigator.CreateModifyNeighborsAction(0, 1, m_oFakeAcceptButtonNavigable)),
                (m_oBottomsIndex.First, m_oBottomsIndex.Second, m_oMatrixNavigator.CreateModifyNeighborsAction(2, 1, m_oFakeAcceptButtonNavigable)),
            };

            m_oMatrixNavigator.SetUpBySplitedLists(west, east, isPlayOffs32 ? 4 : 2, isPlayOffs32 ? 8 : 4).WithFirstSelected(0);

            oMatrixNavigables[0, 1] = m_oMatrixNavigator.Navegables[iFirstHumanIndex];
            m_oFakeAcceptButtonNavigable.m_aoNeighbors = oMatrixNavigables;
            // Saved before any special case is applied, so these copies hold the plain grid links
            // that ChangeNavigation(true) restores.
            m_aoSavedDownNormalNavigations = m_oMatrixNavigator.SaveMatrixRangeNavigation(m_oTopsIndex.First, m_oTopsIndex.Second);
            m_aoSavedTopNormalNavigations = m_oMatrixNavigator.SaveMatrixRangeNavigation(m_oBottomsIndex.First, m_oBottomsIndex.Second);
        }

        void SetMatrixEvents()
        {
            // Tiles from an earlier setup are destroyed first so that re-enabling the screen does
            // not duplicate them.
            m_aoSelectTeamElements.ForEach(oTeam =>
            {
                Destroy(oTeam.gameObject);
            });
            m_aoSelectTeamElements.Clear();
            setUpNewMatrix();
            m_oMatrixNavigator.m_bCanNavigate = true;
            m_oMatrixNavigator.currentNavigable.Hovered(true, true);

            m_aoSelectTeamElements.ForEach(oTeamSelect =>
            {
                // Reset to null before subscribing so each tile has OnTeamPressed once.
                oTeamSelect.OnPressed = null;
                oTeamSelect.OnPressed += OnTeamPressed;
                oTeamSelect.setSelected(false, false);
                oTeamSelect.setHighlighted(false);
                // Puts the cursor back on entry 0 after the tiles are reset.
                m_oMatrixNavigator.resetNavigation().WithFirstSelected(0);
            });
        }

        void OnTeamPressed(INavigable oNavigable, bool bPressed)
        {
            // Presses from anything other than a team tile are ignored.
            var o_SelectTeamEleme = oNavigable as SelectTeamElement;
            if (o_SelectTeamEleme == null)
            {
                return;
            }

            if (bPressed)
            {
                o_SelectTeamEleme.setHumanControlled(true);
                m_oSelectedHumanTeams.Add(o_SelectTeamEleme);

                m_oContinueButton.animator.Play(m_oContinueButton.animationTriggers.normalTrigger);

                // Always true right after the Add, so every selection re-applies the accept-button
                // links.
                if (m_oSelectedHumanTeams.Count > 0)
                {
                    ChangeNavigation(false);
                }

                // With every tile human-controlled nothing is left to pick, so hover moves to the
                // accept button, whose Hovered return value becomes currentNavigable.
                if (m_oSelectedHumanTeams.Count == m_aoSelectTeamElements.Count)
                {
                    m_oMatrixNavigator.currentNavigable.Hovered(false,true);
                    m_oMatrixNavigator.currentNavigable = m_oFakeAcceptButtonNavigable.Hovered(true, true);
                }
            }
            else
            {
                o_SelectTeamEleme.setHumanControlled(false);
                o_SelectTeamEleme.Hovered(true, true);
                m_oSelectedHumanTeams.Remove(o_SelectTeamEleme);

                // Only removing the last selection greys out Continue and restores the saved grid
                // links.
                if(m_oSelectedHumanTeams.Count == 0)
                {
                    m_oContinueButton.animator.Play(m_oContinueButton.animationTriggers.disabledTrigger);
                    ChangeNavigation(true);
                }
            }
        }


        private void ChangeNavigation(bool bNormal)
        {
            // True restores the plain links saved in setUpNewMatrix; false links both ranges to
            // the accept button.
            if (bNormal)
            {
                m_oMatrixNavigator.SetSavedMatrixRange(m_aoSavedTopNormalNavigations, m_oBottomsIndex.First, m_oBottomsIndex.Second);
                m_oMatrixNavigator.SetSavedMatrixRange(m_aoSavedDownNormalNavigations, m_oTopsIndex.First, m_oTopsIndex.Second);
            }
            else
            {
                m_oMatrixNavigator.WithSpecialListCases(aoRangeCases);
            }

        }


        private void Update()
        {
            // Input is read for player 0, and at most one of submit, cancel and random is handled
            // per frame, in that order.
            m_oMatrixNavigator.UpdateMatrixNavigation();

            if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UISubmit"))
            {
                acceptAction();
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UICancel"))
            {
                backAction();
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UIRandom"))
            {
                RandomAction();
            }
        }

        void RandomAction()
        {
            // Random picks run only while the cursor is on a team tile and some tile is still
            // unselected.
            if (m_oSelectedHumanTeams.Count == m_aoSelectTeamElements.Count || m_oMatrixNavigator.currentNavigable == m_oFakeAcceptButtonNavigable || !(m_oMatrixNavigator.currentNavigable is SelectTeamElement))
            {
                return;
            }
            var aoNonSelected = m_aoSelectTeamElements.Where(team => !m_oSelectedHumanTeams.Contains(team)).ToList();
            // Range with int arguments excludes the upper bound, so the index runs from 0 to Count
            // - 1.
            int iRandomIndex = UnityEngine.Random.Range(0, aoNonSelected.Count);
            var o_RandomTeam = aoNonSelected[iRandomIndex];
            o_RandomTeam.SetPressed();
            o_RandomTeam.Hovered(false, true);

            // Checked again after the press; if every team is now selected, the cursor is left
            // where it is.
            if (m_oSelectedHumanTeams.Count != m_aoSelectTeamElements.Count)
            {
                m_oMatrixNavigator.currentNavigable.Hovered(false, true);
                m_oMatrixNavigator.currentNavigable = o_RandomTeam.Hovered(true, true);
            }
        }

        void backAction()
        {
            // Off the accept button, cancel leaves the screen; on it, cancel moves back into the
            // grid instead.
            if (!(m_oMatrixNavigator.currentNavigable == m_oFakeAcceptButtonNavigable))
            {
                m_bComingBack = false;
                AudioHelper.PlayUIBack();
                // PlayOffs32 returns to bracket selection, other types to team selection.
                string sEventToLaunch = SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.m_ePlayOffsType == ePlayOffsType.PlayOffs32 ? "SELECT_BRACKET" : "SELECT_TEAMS";
                SceneSingleton<EventManager>.Instance.TriggerEvent(sEventToLaunch);
            }
            else
            {
                m_oMatrixNavigator.Navigate(new Vector2(0,1), true);
                AudioHelper.PlayUIBack();
            }
        }

        public void AcceptButton(INavigable oNavigable, bool bPressed)
        {
            if (m_oSelectedHumanTeams.Count == 0)
            {
                return;
            }
            // Selections are split by conference into ID arrays, which are stored before
            // CreateNewPlayOffsSlot runs and START_PLAYOFFS is triggered.
            SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.EasternHumanTeams = m_oSelectedHumanTeams.Where(team => team.m_oTeam.m_eConference == BasketTeam.eConference.EASTERN).Select(team => team.m_oTeam.m_iTeamUniqueId).ToArray();
            SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.WesternHumanTeams = m_oSelectedHumanTeams.Where(team => team.m_oTeam.m_eConference == BasketTeam.eConference.WESTERN).Select(team => team.m_oTeam.m_iTeamUniqueId).ToArray();
            SceneSingleton<PlayOffsManager>.Instance.CreateNewPlayOffsSlot();
            SceneSingleton<EventManager>.Instance.TriggerEvent("START_PLAYOFFS");
        }

        void acceptAction()
        {
            // The pressed element's OnPressed handler, wired in setup, decides the effect:
            // OnTeamPressed for tiles, AcceptButton for the hidden button.
            m_oMatrixNavigator.currentNavigable.SetPressed();
        }
    }
}
