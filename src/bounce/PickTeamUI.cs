/*
 * Runs the team-picking screen, where each joined controller moves its avatar between a left team,
 * an unassigned middle and a right team. OnEnable resets every PlayerData entry, copies the static
 * m_oConfig into per-group selectability, pre-places players already listed in the match settings,
 * and opens player joining. Update polls joins, leaves and left/right presses each frame, keeps
 * running team counts, repositions avatars and decides whether the teams may be accepted.
 * AcceptAction writes the chosen players into the match settings, fires the accept event and saves
 * changed control modes.
 */
using System;
using System.Linq;

using RTLTMPro;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Rewired;

namespace bounce
{
    public class PickTeamUI : MonoBehaviour
    {
        /// <summary>
        /// The numeric values matter: Left 0, None 1 and Right 2 index both m_aoGroups and
        /// m_abGroupIsSelectable, and Update finds a group's neighbours by adding or subtracting 1.
        /// </summary>
        public enum Group
        {
            Left = 0,
            None,
            Right
        };

        /// <summary>
        /// Per-controller screen state, indexed by Rewired player id. The scene objects are
        /// serialized, while the group and control mode exist only at runtime.
        /// </summary>
        [Serializable]
        public class PlayerData
        {
            public Transform m_oPlayer;
            public Transform m_oCanGoLeft;
            public Transform m_oCanGoRight;

            public GameObject m_oPlayer_join;
            public GameObject m_oPlayer_lock;

            [NonSerialized]
            public Group m_iGroup;

            [NonSerialized]
            public BasketMatchSettings.eControlMode m_iControlMode;
        }

        [SerializeField]
        private bool m_bIngame;

        [SerializeField]
        private GameObject m_oLeftMissingPlayers;

        [SerializeField]
        private GameObject m_oRightMissingPlayers;

        [SerializeField]
        private Image m_oLeftLogo;
        [SerializeField]
        private Image m_oRightLogo;

        [SerializeField]
        private Transform[] m_aoGroups;
        [SerializeField]
        private PlayerData[] m_aoPlayerData;

        [SerializeField]
        private GameObject m_oAccept;

        /// <summary>
        /// Team rules shared through the static m_oConfig. OnEnable zeroes the required pad count
        /// of any team that cannot be selected, which changes the shared value.
        /// </summary>
        public struct Config
        {
            public bool m_bCanSelectTeamLeft;
            public bool m_bCanSelectTeamRight;
            public int m_iRequiredPadsTeamLeft;
            public int m_iRequiredPadsTeamRight;
        }
        public static Config m_oConfig;

        /// <summary>
        /// Whether a player may enter each group, indexed by Group. None is always allowed, so a
        /// player can always step back to the middle.
        /// </summary>
        private bool[] m_abGroupIsSelectable = new bool[3];

        /// <summary>
        /// Running per-team counts, changed step by step on joins, moves and leaves. They cap
        /// moves, while Update recounts assigned players separately for the accept check.
        /// </summary>
        private int m_fCurrentLeftPlayers = 0;
        private int m_fCurrentRightPlayers = 0;

        public bool m_bPause = false;

        /// <summary>
        /// Player 0's side after the OnEnable pre-placement in season or play-off games; it is
        /// restored when player 0 joins later.
        /// </summary>
        private Group m_ePlayerOneInitGroup = Group.None;
        private bool m_bSeasonGame = false;
        private bool m_bPlayOffsOneHumanGame = false;

        /// <summary>
        /// True until player 0 is first seen, joined or not, after enabling, so player 0's season or
        /// play-offs side is not counted twice, since OnEnable already counted it.
        /// </summary>
        private bool m_bJustEnabled;

        public void OnEnable()
        {
            m_bJustEnabled = true;

            CheckDisconnectedPlayers();

            // These flags must be read before AllowMovementButton is called below, because that
            // method depends on them.
            m_bPlayOffsOneHumanGame = SceneSingleton<PlayOffsManager>.Instance.IsNextGameSingleHuman();
            m_bSeasonGame = SceneSingleton<SeasonManager>.Instance.IsPlayingSeasonMatch;

            if (m_aoPlayerData[0] != null && m_aoPlayerData[0].m_oPlayer_lock != null)
            {
                // The lock marker shows that player 0 cannot change sides in these modes.
                m_aoPlayerData[0].m_oPlayer_lock.gameObject.SetActive(m_bPlayOffsOneHumanGame || m_bSeasonGame);
            }

            if (m_bPause)
            {
                // In pause mode there is no Back button: Move is offered only when
                // AllowMovementButton allows it, otherwise only Continue.
                SceneSingleton<MenuNavigation>.Instance.setButtons((AllowMovementButton() ? MenuNavigation.Button.Move : MenuNavigation.Button.Continue));
            }
            else
            {
                if (AllowMovementButton())
                {
                    SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Continue | MenuNavigation.Button.Back | MenuNavigation.Button.Move);
                }
                else
                {
                    SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Continue | MenuNavigation.Button.Back);
                }
            }

            // Every player starts unassigned and hidden; Update shows the avatar again once the
            // player is seen as joined.
            for (int i = 0; i < m_aoPlayerData.Length; i++)
            {
                m_aoPlayerData[i].m_iGroup = Group.None;
                m_aoPlayerData[i].m_oPlayer.gameObject.SetActive(false);

                if (m_aoPlayerData[i].m_oPlayer_join != null)
                {
                    m_aoPlayerData[i].m_oPlayer_join.SetActive(false);
                }

                if (m_bPlayOffsOneHumanGame || m_bSeasonGame)
                {
                    m_aoPlayerData[0].m_oCanGoLeft.gameObject.SetActive(false);
                    m_aoPlayerData[0].m_oCanGoRight.gameObject.SetActive(false);
                }
            }

            BasketMatchSettings oMatchSettings = SceneSingleton<GameCommon>.Instance.getMatchSettings();
            // Logos are set only when team 0 exists; team 1 is then read without a check of its
            // own.
            if (oMatchSettings != null && oMatchSettings.m_oTeam0 != null)
            {
                m_oLeftLogo.sprite = oMatchSettings.m_oTeam0.getIcon();
                m_oRightLogo.sprite = oMatchSettings.m_oTeam1.getIcon();
            }

            m_abGroupIsSelectable[(int)Group.Left] = m_oConfig.m_bCanSelectTeamLeft;
            m_abGroupIsSelectable[(int)Group.None] = true;
            m_abGroupIsSelectable[(int)Group.Right] = m_oConfig.m_bCanSelectTeamRight;


            m_fCurrentLeftPlayers = 0;
            m_fCurrentRightPlayers = 0;
            // Players already listed for team 0 start on the left. Each m_iPlayerId indexes
            // m_aoPlayerData directly, and the left arrow is hidden because they are already
            // there. The team 1 loop below mirrors this on the right.
            if (oMatchSettings != null && oMatchSettings.m_aoPlayerInputsForTeam0 != null)
            {
                for (int i = 0; i < oMatchSettings.m_aoPlayerInputsForTeam0.Length; ++i)
                {
                    BasketMatchSettings.PlayerInput oInput = oMatchSettings.m_aoPlayerInputsForTeam0[i];
                    m_aoPlayerData[oInput.m_iPlayerId].m_iGroup = Group.Left;
                    MoveToGroup(oInput.m_iPlayerId);
                    m_aoPlayerData[oInput.m_iPlayerId].m_oCanGoLeft.gameObject.SetActive(false);
                    m_fCurrentLeftPlayers++;
                }
            }
            if (oMatchSettings != null && oMatchSettings.m_aoPlayerInputsForTeam1 != null)
            {
                for (int i = 0; i < oMatchSettings.m_aoPlayerInputsForTeam1.Length; ++i)
                {
                    BasketMatchSettings.PlayerInput oInput = oMatchSettings.m_aoPlayerInputsForTeam1[i];
                    m_aoPlayerData[oInput.m_iPlayerId].m_iGroup = Group.Right;
                    MoveToGroup(oInput.m_iPlayerId);
                    m_aoPlayerData[oInput.m_iPlayerId].m_oCanGoRight.gameObject.SetActive(false);
                    m_fCurrentRightPlayers++;
                }
            }

            // When a team cannot be selected, its required count is forced to 0, so neither the
            // accept check nor the missing-players marker waits on it.
            if (!m_oConfig.m_bCanSelectTeamLeft)
                m_oConfig.m_iRequiredPadsTeamLeft = 0;
            if (!m_oConfig.m_bCanSelectTeamRight)
                m_oConfig.m_iRequiredPadsTeamRight = 0;

            // Saved after pre-placement, so the side given by the match settings can be restored
            // for player 0.
            if (m_bSeasonGame || m_bPlayOffsOneHumanGame)
            {
                m_ePlayerOneInitGroup = m_aoPlayerData[0].m_iGroup;
            }

            // While picking, playing players are not required and new players may join.
            // AcceptAction turns the requirement back on, and OnDisable stops joining.
            SceneSingleton<RewiredManager>.Instance.RequirePlayingPlayers(false);
            SceneSingleton<RewiredManager>.Instance.AllowPlayerJoining(true);
        }

        private void CheckDisconnectedPlayers()
        {
        }

        /// <summary>
        /// Move is offered in season and play-off games; otherwise only when some player other than
        /// player 0 has joined. With player 0 alone, this returns false.
        /// </summary>
        bool AllowMovementButton()
        {
            if (m_bSeasonGame || m_bPlayOffsOneHumanGame)
            {
                return true;
            }
            else
            {
                for (int i = 0; i < m_aoPlayerData.Length; i++)
                {
                    if (SceneSingleton<RewiredManager>.Instance.IsPlayerJoined(i))
                    {
                        if (i != 0) return true;
                    }
                }
                return false;
            }
        }

        public void OnDisable()
        {
            // The check skips the call when the manager instance is missing or already destroyed.
            if (SceneSingleton<RewiredManager>.Instance)
            {
                SceneSingleton<RewiredManager>.Instance.AllowPlayerJoining(false);
            }
        }

        public void Update()
        {
            if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UICancel"))
            {
                SceneSingleton<EventManager>.Instance.TriggerEvent("Back");
            }

            int fCurrentAssignedLeft = 0;
            int fCurrentAssignedRight = 0;

            // The number of players to place. It is reduced below for each player who leaves this
            // frame, so the accept check counts only those still present.
            int fTotalNumPlayers = SceneSingleton<RewiredManager>.Instance.GetPlayerCount();
            bool bChanged = false;

            for (int i = 0; i < m_aoPlayerData.Length; i++)
            {
                // The avatar's active state holds last frame's joined state, because it is set
                // from IsPlayerJoined each frame below; comparing the two detects a fresh join.
                bool bWasActive = m_aoPlayerData[i].m_oPlayer.gameObject.activeSelf;
                bool bIsActive = SceneSingleton<RewiredManager>.Instance.IsPlayerJoined(i);

                if (!bWasActive && bIsActive)
                {
                    // player is now Active:

                    if (i == 0)
                    {
                        // player 1 needs to spawn into the team from Ingame Menu (e.g. in Season Mode)
                        if (m_bSeasonGame || m_bPlayOffsOneHumanGame)
                        {
                            // m_bJustEnabled skips this on the first join after enable, since
                            // OnEnable already placed and counted player 0. A later rejoin
                            // restores the initial side and counts it again.
                            if (!m_bJustEnabled)
                            {
                                m_aoPlayerData[0].m_iGroup = m_ePlayerOneInitGroup;

                                if (m_ePlayerOneInitGroup == Group.Left)
                                {
                                    m_fCurrentLeftPlayers++;
                                }
                                else
                                {
                                    m_fCurrentRightPlayers++;
                                }
                            }
                        }

                        if (m_bJustEnabled)
                        {
                            m_bJustEnabled = false;
                        }
                    }

                    bChanged = true;
                }

                Group ePrevState = m_aoPlayerData[i].m_iGroup;
                Group eNextState = ePrevState;

                m_aoPlayerData[i].m_oPlayer.gameObject.SetActive(bIsActive);

                if (m_aoPlayerData[i].m_oPlayer_join != null)
                {
                    m_aoPlayerData[i].m_oPlayer_join.SetActive(!bIsActive);
                }

                // Any player except player 0 can leave with cancel. They drop out of their team
                // count, become unassigned, reduce the total and are released from RewiredManager.
                if (i > 0 && SceneSingleton<RewiredManager>.Instance.GetActionDown(i, "UICancel"))
                {
                    // leave the PickTeam-Screen
                    bChanged = true;

                    if (eNextState == Group.Left)
                    {
                        m_fCurrentLeftPlayers--;
                    }
                    else if (eNextState == Group.Right)
                    {
                        m_fCurrentRightPlayers--;
                    }

                    eNextState = Group.None;

                    fTotalNumPlayers--;

                    SceneSingleton<RewiredManager>.Instance.PlayerLeaves(i);
                }

                // Player 0 is locked in a season match, and in play-offs unless both match-up
                // entries have First set. A locked player's left and right presses only play a
                // weak move sound.
                bool bPlayOffsHumanA = i == 0 && SceneSingleton<PlayOffsManager>.Instance.IsPlayingPlayOffs && !(SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.PlayingMatchUp.m_oPlayerAdata.First && SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.PlayingMatchUp.m_oPlayerBdata.First);
                bool bSeasonHuman = i == 0 && SceneSingleton<SeasonManager>.Instance.IsPlayingSeasonMatch;

                if (!bSeasonHuman && !bPlayOffsHumanA)
                {
                    // do normal dance with pad:

                    if (SceneSingleton<RewiredManager>.Instance.GetActionDown(i, "UILeft"))
                    {
                        // move left
                        bChanged = true;

                        // Moving left takes Right to None, or None to Left, so crossing sides
                        // takes two presses; Left is entered only while the running left count is
                        // under 3. Example: from Right with 2 players on the left, two UILeft
                        // presses end on Left with 3 there.
                        if (eNextState == Group.None && m_fCurrentLeftPlayers < 3)
                        {
                            eNextState = Group.Left;
                            m_fCurrentLeftPlayers++;
                        }
                        else if (eNextState == Group.Right)
                        {
                            eNextState = Group.None;
                            m_fCurrentRightPlayers--;
                        }
                    }
                    else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(i, "UIRight"))
                    {
                        // move right
                        bChanged = true;

                        // Mirror of the left move: from Left a press goes to None, and from None
                        // to Right while the right count is under 3.
                        if (eNextState == Group.None && m_fCurrentRightPlayers < 3)
                        {
                            eNextState = Group.Right;
                            m_fCurrentRightPlayers++;
                        }
                        else if (eNextState == Group.Left)
                        {
                            eNextState = Group.None;
                            m_fCurrentLeftPlayers--;
                        }
                    }
                }
                else if (bSeasonHuman || bPlayOffsHumanA)
                {
                    if (SceneSingleton<RewiredManager>.Instance.GetActionDown(i, "UILeft"))
                    {
                        AudioHelper.PlayUIMoveWeak();
                    }
                    else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(i, "UIRight"))
                    {
                        AudioHelper.PlayUIMoveWeak();
                    }
                }

                // The new group is kept only if it is selectable; otherwise the player stays in
                // the previous group. The move sound plays in either case.
                if (ePrevState != eNextState)
                {
                    AudioHelper.PlayUIMove();
                    if (m_abGroupIsSelectable[(int)eNextState])
                    {
                        m_aoPlayerData[i].m_iGroup = eNextState;
                    }
                    else
                    {
                        eNextState = ePrevState;
                    }
                }

                // Recounted each frame from the final state, unlike the running counts.
                fCurrentAssignedLeft += eNextState == Group.Left ? 1 : 0;
                fCurrentAssignedRight += eNextState == Group.Right ? 1 : 0;

                if (bIsActive)
                {
                    // An arrow shows when the neighbouring team has room below MaxPlayers minus 1
                    // and that group is selectable. The && skips the index read when the player
                    // already sits on that side, so (int)eNextState - 1 and + 1 stay within 0 to
                    // 2. For None they read Left (0) and Right (2).
                    bool bHasOpenTeamL = eNextState != Group.Left && m_fCurrentLeftPlayers < (PlatformManager.Current.MaxPlayers-1);
                    m_aoPlayerData[i].m_oCanGoLeft.gameObject.SetActive(bHasOpenTeamL && m_abGroupIsSelectable[(int)eNextState - 1]);
                    bool bHasOpenTeamR = eNextState != Group.Right && m_fCurrentRightPlayers < (PlatformManager.Current.MaxPlayers - 1);
                    m_aoPlayerData[i].m_oCanGoRight.gameObject.SetActive(bHasOpenTeamR && m_abGroupIsSelectable[(int)eNextState + 1]);

                    if ((m_bSeasonGame || m_bPlayOffsOneHumanGame) && i == 0)
                    {
                        m_aoPlayerData[i].m_oCanGoLeft.gameObject.SetActive(false);
                        m_aoPlayerData[i].m_oCanGoRight.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // A player who is not joined is removed from their team's running count and
                    // unassigned; for player 0 this also ends the just-enabled phase.
                    if (m_aoPlayerData[i].m_iGroup == Group.Left)
                    {
                        m_fCurrentLeftPlayers--;
                    }
                    if (m_aoPlayerData[i].m_iGroup == Group.Right)
                    {
                        m_fCurrentRightPlayers--;
                    }

                    m_aoPlayerData[i].m_iGroup = Group.None;

                    if (i == 0)
                    {
                        m_bJustEnabled = false;
                    }
                }

                // Every player is repositioned each frame, so avatar positions always follow
                // m_iGroup.
                MoveToGroup(i);
            }

            // Accept needs every remaining player on a team and each side at its required count.
            // Example: with 3 players and 1 required per side, 2 left and 1 right gives 3 >= 3, 2
            // >= 1 and 1 >= 1, so accept is allowed; 3 left and 0 right fails on the right side.
            bool bCanAccept = (fCurrentAssignedLeft + fCurrentAssignedRight >= fTotalNumPlayers) && (fCurrentAssignedLeft >= m_oConfig.m_iRequiredPadsTeamLeft) && !(fCurrentAssignedRight < m_oConfig.m_iRequiredPadsTeamRight);
            // Buttons are refreshed only on frames where something changed. Without a
            // MenuNavigation instance, the m_oAccept object shows whether accepting is possible.
            if (bChanged)
            {
                if (SceneSingleton<MenuNavigation>.Instance)
                {
                    if (m_bPause)
                    {
                        if (AllowMovementButton())
                        {
                            SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Move | (bCanAccept ? MenuNavigation.Button.Continue : MenuNavigation.Button.None));
                        }
                        else
                        {
                            SceneSingleton<MenuNavigation>.Instance.setButtons((bCanAccept ? MenuNavigation.Button.Continue : MenuNavigation.Button.None));
                        }
                    }
                    else
                    {
                        SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Move | MenuNavigation.Button.Back | (bCanAccept ? MenuNavigation.Button.Continue : MenuNavigation.Button.None));
                        if (AllowMovementButton())
                        {
                            SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Move | MenuNavigation.Button.Back | (bCanAccept ? MenuNavigation.Button.Continue : MenuNavigation.Button.None));
                        }
                        else
                        {
                            SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Continue | MenuNavigation.Button.Back | (bCanAccept ? MenuNavigation.Button.Continue : MenuNavigation.Button.None));
                        }
                    }
                }
                else
                {
                    m_oAccept?.SetActive(bCanAccept);
                }
            }

            // Missing-player markers show only for selectable teams that are still under their
            // required count.
            m_oLeftMissingPlayers.SetActive(fCurrentAssignedLeft < m_oConfig.m_iRequiredPadsTeamLeft && m_oConfig.m_bCanSelectTeamLeft);
            m_oRightMissingPlayers.SetActive(fCurrentAssignedRight < m_oConfig.m_iRequiredPadsTeamRight && m_oConfig.m_bCanSelectTeamRight);

            // Only the menu player's submit press accepts, and only while bCanAccept holds.
            if (bCanAccept && SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UISubmit"))
            {
                AcceptAction(fCurrentAssignedLeft, fCurrentAssignedRight);
            }
        }

        /// <summary>
        /// Writes the final teams into the match settings. Each input array is sized to the
        /// assigned count from Update, so fillArrayWithPlayerInputsFor fills it exactly.
        /// </summary>
        private void AcceptAction(int _iAssignedInputCountForTeam0, int _iAssignedInputCountForTeam1)
        {
            BasketMatchSettings oMatchSettings = SceneSingleton<GameCommon>.Instance.getMatchSettings();
            if (oMatchSettings == null)
            {
                oMatchSettings = new BasketMatchSettings();
            }

            oMatchSettings.m_aoPlayerInputsForTeam0 = new BasketMatchSettings.PlayerInput[_iAssignedInputCountForTeam0];
            oMatchSettings.m_aoPlayerInputsForTeam1 = new BasketMatchSettings.PlayerInput[_iAssignedInputCountForTeam1];

            fillArrayWithPlayerInputsFor(Group.Left, oMatchSettings.m_aoPlayerInputsForTeam0);
            fillArrayWithPlayerInputsFor(Group.Right, oMatchSettings.m_aoPlayerInputsForTeam1);

            // In game, the new inputs are also handed straight to GameplayManager.
            if (m_bIngame)
            {
                StateMachineSingleton<GameplayManager>.Instance.assignInputs(oMatchSettings.m_aoPlayerInputsForTeam0,oMatchSettings.m_aoPlayerInputsForTeam1);
            }

            SceneSingleton<RewiredManager>.Instance.RequirePlayingPlayers(true);

            // Season and play-off picks outside a game fire acceptSeason; every other case fires
            // accept.
            if (SceneSingleton<SeasonManager>.Instance.IsPlayingSeasonMatch || SceneSingleton<PlayOffsManager>.Instance.IsPlayingPlayOffs)
            {
                SceneSingleton<EventManager>.Instance.TriggerEvent(m_bIngame ? "accept" : "acceptSeason");
            }
            else
            {
                SceneSingleton<EventManager>.Instance.TriggerEvent("accept");
            }

            AudioHelper.PlayUISelect();

            // Control modes are stored per player id in an array MaxPlayers long: unassigned ids
            // keep 0, and id -1 is skipped. The save happens only when this array differs from the
            // stored one.
            int[] aiControlMode = new int[PlatformManager.Current.MaxPlayers];
            for (int i = 0; i < oMatchSettings.m_aoPlayerInputsForTeam0.Length; i++)
            {
                int iPlayerId = oMatchSettings.m_aoPlayerInputsForTeam0[i].m_iPlayerId;
                if (iPlayerId != -1)
                {
                    aiControlMode[iPlayerId] = (int)oMatchSettings.m_aoPlayerInputsForTeam0[i].m_iControlMode;
                }
            }
            for (int i = 0; i < oMatchSettings.m_aoPlayerInputsForTeam1.Length; i++)
            {
                int iPlayerId = oMatchSettings.m_aoPlayerInputsForTeam1[i].m_iPlayerId;
                if (iPlayerId != -1)
                {
                    aiControlMode[iPlayerId] = (int)oMatchSettings.m_aoPlayerInputsForTeam1[i].m_iControlMode;
                }
            }
            if (!aiControlMode.SequenceEqual<int>(SceneSingleton<SaveManager>.Instance.m_oSaveData.m_oMatchSettings.m_aiControlMode))
            {
                SceneSingleton<SaveManager>.Instance.m_oSaveData.m_oMatchSettings.m_aiControlMode = aiControlMode;
                SaveManager.save();
            }
        }

        /// <summary>
        /// Moves the avatar to its group's x and z position but keeps the avatar's own height.
        /// </summary>
        private void MoveToGroup(int _iIndex)
        {
            Vector3 p = m_aoGroups[(int)m_aoPlayerData[_iIndex].m_iGroup].transform.position;
            p.y = m_aoPlayerData[_iIndex].m_oPlayer.transform.position.y;
            m_aoPlayerData[_iIndex].m_oPlayer.transform.position = p;
        }

        /// <summary>
        /// Scans players in index order and stops when the array is full, so lower ids come first.
        /// With players 0 and 2 on the left, the array gets ids 0 then 2.
        /// </summary>
        private void fillArrayWithPlayerInputsFor(Group iGroup, BasketMatchSettings.PlayerInput[] aiPlayerInputInputs)
        {
            for (int i = 0, j = 0; i < m_aoPlayerData.Length && j < aiPlayerInputInputs.Length; i++)
            {
                if (m_aoPlayerData[i].m_iGroup == iGroup)
                {
                    aiPlayerInputInputs[j].m_iPlayerId = i;
                    aiPlayerInputInputs[j].m_iControlMode = m_aoPlayerData[i].m_iControlMode;
                    j++;
                }
            }
        }
    }
}
