/*
 * Places the players of the team-edit menu on a row of hook transforms and coordinates them while
 * each one edits its own avatar. Hook indices below 3 belong to the left side, where team 0
 * starts; indices 3 and up belong to the right side, where team 1 starts. A player sits on a hook
 * as its child, and a free hook is one with no children. Each EditTeamsUI_Player handles its own
 * input in updateUI, which Update calls every frame, and calls back into moveToNextFreeHook,
 * setParentHook and setEditing. setEditing keeps the two side flags that decide which hooks may be
 * entered and which ready players are locked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace bounce
{
    public class EditTeamsUI : MonoBehaviour
    {

        [SerializeField]
        private Transform m_oPlayersRoot;

        /// <summary>
        /// Indexed by player id: OnEnable looks entries up with m_iPlayerId, so the list needs an
        /// entry for every id the match settings use.
        /// </summary>
        public List<EditTeamsUI_Player> m_aoPlayers = new List<EditTeamsUI_Player>();
        public List<Transform> m_aoHooks = new List<Transform>();

        /// <summary>
        /// True when both teams have at least one player. Each player then moves only among the
        /// three hooks of its own side.
        /// </summary>
        private bool m_bPlayersBothTeams;

        private bool m_bEditingLeft;
        private bool m_bEditingRight;

        /// <summary>
        /// Set once Back is triggered. Player input stops from then on while the screen stays
        /// enabled, and OnEnable clears the flag.
        /// </summary>
        private bool m_bBeingDisabled;


        private void OnEnable()
        {
            m_bBeingDisabled = false;

            var settings = SceneSingleton<GameCommon>.Instance.getMatchSettings();

            m_bPlayersBothTeams = (settings.m_aoPlayerInputsForTeam0.Length > 0 && settings.m_aoPlayerInputsForTeam1.Length > 0);

            // Every player is hidden and linked back to this object first. Only the players in the
            // match settings are shown again below.
            for (int i = 0; i < m_aoPlayers.Count; i++)
            {
                m_aoPlayers[i].setReference(this);
                m_aoPlayers[i].gameObject.SetActive(false);
            }


            // Team 0 players fill hooks 0, 1 and 2 in settings order.
            for (int i = 0; i < settings.m_aoPlayerInputsForTeam0.Length; i++)
            {
                int iPlayer = settings.m_aoPlayerInputsForTeam0[i].m_iPlayerId;
                m_aoPlayers[iPlayer].gameObject.SetActive(true);

                m_aoPlayers[iPlayer].activate(iPlayer, i);
                setParentHook(iPlayer, false, i);
            }
            for (int i = 0; i < settings.m_aoPlayerInputsForTeam1.Length; i++)
            {
                int iPlayer = settings.m_aoPlayerInputsForTeam1[i].m_iPlayerId;
                m_aoPlayers[iPlayer].gameObject.SetActive(true);

                // Team 1 players start at hook 3, so the second one lands on hook 4.
                int iHook = 3 + i;
                m_aoPlayers[iPlayer].activate(iPlayer, iHook);
                setParentHook(iPlayer, false, iHook);
            }

            SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Back | MenuNavigation.Button.SelectJersey);
        }

        private void OnDisable()
        {
            // Takes every player off its hook, so the hooks have no children when the screen is
            // next shown.
            for (int i = 0; i < m_aoPlayers.Count; i++)
            {
                UnityUtils.setParent(m_aoPlayers[i].transform, m_oPlayersRoot);
            }
        }

        private void Update()
        {
            bool bBack = false;
            if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UICancel"))
            {
                bBack = true;
                // Back needs every player in the list to be ready, hidden ones included. Otherwise
                // the same press still reaches the updateUI calls below, where the player who
                // pressed it leaves avatar or apparel editing.
                for (int i = 0; i < m_aoPlayers.Count && bBack; i++)
                {
                    if (!m_aoPlayers[i].isReady())
                    {
                        bBack = false;
                    }
                }

                if(bBack)
                {
                    m_bBeingDisabled = true;
                    SceneSingleton<EventManager>.Instance.TriggerEvent("Back");
                }
            }

            if (!bBack && !m_bBeingDisabled)
            {
                // Ready means every shown player is in normal mode, checked after its updateUI so
                // a mode change in this frame already counts. The button hints switch between
                // SelectJersey and SelectWithA accordingly.
                bool bReady = true;
                for (int i = 0; i < m_aoPlayers.Count; i++)
                {
                    if (m_aoPlayers[i].gameObject.activeSelf)
                    {
                        m_aoPlayers[i].updateUI();
                        bReady = bReady && m_aoPlayers[i].isReady();
                    }
                }
                if (bReady)
                {
                    SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Back | MenuNavigation.Button.SelectJersey);
                }
                else
                {
                    SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Back | MenuNavigation.Button.SelectWithA);
                }
            }

        }

        /// <summary>
        /// Searches from the current hook in the _iMovement direction (1 or -1) for the first hook
        /// that isHookAvailable accepts, reparents the player there and returns that hook. If no
        /// hook is free the player keeps its hook, though it is still reparented to it.
        /// </summary>
        public int moveToNextFreeHook(int _iPlayerIndex, int _iCurrentHook, int _iMovement)
        {
            int iHook = _iCurrentHook;
            if (m_bPlayersBothTeams)
            {
                // With players on both teams, only the two other hooks of the same side are tried.
                // Example: hook 2 moving +1 tries 0, then 1; hook 3 moving -1 tries 5, then 4. The
                // added 3 keeps the sum non-negative before the modulo.
                for (int i = 0; i < 2; i++)
                {
                    int iOption;
                    if (_iCurrentHook < 3)
                    {
                        iOption = (_iCurrentHook + (i + 1) * _iMovement + 3) % 3;
                    }
                    else
                    {
                        iOption = 3 + ((_iCurrentHook - 3) + (i + 1) * _iMovement + 3) % 3;
                    }

                    if (isHookAvailable(iOption))
                    {
                        iHook = iOption;
                        break;
                    }
                }
            }
            else
            {
                // Otherwise every other hook in the list is tried in turn, wrapping across both
                // sides. Adding Count keeps a -1 step from going negative, so with six hooks, hook
                // 0 moving -1 tries 5 first.
                for (int i = 0; i < m_aoHooks.Count - 1; i++)
                {
                    int iOption = (_iCurrentHook + (i + 1) * _iMovement + m_aoHooks.Count) % m_aoHooks.Count;
                    if (isHookAvailable(iOption))
                    {
                        iHook = iOption;
                        break;
                    }
                }
            }

            setParentHook(_iPlayerIndex, false, iHook);
            return iHook;
        }

        private bool isHookAvailable(int _iHook)
        {
            // A hook is free only if its side is not being edited and no player is already
            // parented to it.
            bool bLeftFree = (_iHook < 3 && !m_bEditingLeft);
            bool bRightFree = (_iHook > 2 && !m_bEditingRight);
            return (bLeftFree || bRightFree) && (m_aoHooks[_iHook].childCount == 0);
        }

        public void setParentHook(int _iPlayerIndex, bool _bEditing, int _iHook)
        {
            // An editing player goes to hook 1 or 4 on its own side, whatever hook it occupied.
            // The caller keeps its hook index and passes it again on return.
            if (_bEditing)
            {
                UnityUtils.setParent(m_aoPlayers[_iPlayerIndex].transform, m_aoHooks[(_iHook < 3) ? 1 : 4]);
            }
            else
            {
                UnityUtils.setParent(m_aoPlayers[_iPlayerIndex].transform, m_aoHooks[_iHook]);
            }

            // Resets the local rotation so the player takes the hook's orientation after every
            // reparent.
            m_aoPlayers[_iPlayerIndex].transform.localRotation = Quaternion.identity;
        }

        public void setEditing(bool _bValue, int _iPlayerIndex, int _iHookIndex)
        {
            // Only the flag for the player's side changes; the other side's editing state is kept.
            if (_iHookIndex < 3)
            {
                m_bEditingLeft = _bValue;
            }
            else m_bEditingRight = _bValue;

            // With both teams present, ready players on the edited side are locked while it edits
            // and unlocked when it finishes. Players on the other side are not touched.
            if (m_bPlayersBothTeams)
            {
                if (_iHookIndex < 3)
                {
                    for(int i = 0; i < m_aoPlayers.Count; i++)
                    {
                        if (m_aoPlayers[i].gameObject.activeSelf)
                        {
                            if (m_aoPlayers[i].getHookIndex() < 3)
                            {
                                if (m_aoPlayers[i].isReady())
                                {
                                    m_aoPlayers[i].setLocked(m_bEditingLeft);
                                }
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < m_aoPlayers.Count; i++)
                    {
                        if (m_aoPlayers[i].gameObject.activeSelf)
                        {
                            if (m_aoPlayers[i].getHookIndex() > 2)
                            {
                                if (m_aoPlayers[i].isReady())
                                {
                                    m_aoPlayers[i].setLocked(m_bEditingRight);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With a single team, players lock only when both sides are editing. Otherwise
                // ready players standing on a side that is being edited go through
                // moveToNextFreeHook, which skips that side's hooks. That carries them to a free
                // hook on the other side, or leaves them in place if none is free.
                bool bLocked = (m_bEditingLeft && m_bEditingRight);
                for (int i = 0; i < m_aoPlayers.Count; i++)
                {
                    if (m_aoPlayers[i].gameObject.activeSelf)
                    {
                        if (m_aoPlayers[i].isReady())
                        {
                            m_aoPlayers[i].setLocked(bLocked);

                            if (!bLocked)
                            {
                                if ((m_aoPlayers[i].getHookIndex() < 3 && m_bEditingLeft) || (m_aoPlayers[i].getHookIndex() > 2 && m_bEditingRight))
                                {
                                    m_aoPlayers[i].setHookIndex(moveToNextFreeHook(i, m_aoPlayers[i].getHookIndex(), 1));
                                }
                            }
                        }
                    }
                }
            }
        }



    }
}
