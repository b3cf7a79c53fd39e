/*
 * Handles one player's card in the team-edit menu: moving between hooks, opening the avatar or
 * apparel editor, and cycling the team's jersey, all from that player's own input in updateUI. The
 * hook index decides the team (team 0 below 3, team 1 from 3 up), the member slot in that team and
 * the menu avatar being edited. Every mode change goes through setMode, which tells EditTeamsUI
 * whether the player is editing and moves the player between its own hook and hook 1 or 4.
 * setReference must run before activate, because activate reaches setMode, which calls into
 * EditTeamsUI.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace bounce
{
    public class EditTeamsUI_Player : MonoBehaviour
    {

        [SerializeField]
        private GameObject m_oLowerBanner;

        [SerializeField]
        private TMP_Text m_oPlayerIndexText;

        [SerializeField]
        private SelectAvatarUI m_oSelectAvatarUI;

        [SerializeField]
        private EditExtrasUI m_oEditExtrasUI;

        /// <summary>
        /// NORMAL is the ready state; AVATAR and APPAREL mean one of the editor panels is open.
        /// </summary>
        private enum eMode
        {
            NORMAL,
            AVATAR,
            APPAREL
        }

        private int m_iPlayerIndex;
        private int m_iHook;
        private EditTeamsUI m_oEditTeamsUI;
        private eMode m_eMode;

        /// <summary>
        /// Set by EditTeamsUI while a teammate edits. It blocks all normal-mode input and hides the
        /// lower banner.
        /// </summary>
        private bool m_bLocked;

        public void activate(int _iPlayerIndex, int _iHook)
        {
            m_iPlayerIndex = _iPlayerIndex;
            // onSelect is handed to the avatar selector as its callback, so a choice made there is
            // written back through this player.
            m_oSelectAvatarUI.setPlayerIndex(_iPlayerIndex, onSelect, _iHook);
            setHookIndex(_iHook);
            setMode(eMode.NORMAL);
        }

        public void setHookIndex(int _iHook)
        {
            m_iHook = _iHook;

            // Hands the extras editor the menu avatar this hook maps to, so this has to follow the
            // assignment of m_iHook.
            m_oEditExtrasUI.setAvatar(m_iPlayerIndex, StateMachineSingleton<MenuManager>.Instance.m_aoPlayers[getAvatarMenuIndex()].m_oAvatar);

            // Places both arrows by the hook's column along local x: hooks 0 and 3 at -280, hooks
            // 1 and 4 at 0, hooks 2 and 5 at 280.
            float fX = 280 * ((m_iHook % 3) - 1);
            m_oSelectAvatarUI.m_oArrow.localPosition = Vector3.right * fX;
            m_oEditExtrasUI.m_oArrow.localPosition = Vector3.right * fX;
        }

        /// <summary>
        /// The left side is mirrored: hook 0 maps to menu avatar 2, hook 1 to 1 and hook 2 to 0.
        /// Right-side hooks map to the same number.
        /// </summary>
        int getAvatarMenuIndex()
        {
            return (m_iHook >= 3) ? m_iHook : (2 - m_iHook);
        }    
        
        /// <summary>
        /// Member slot within the team. Left hooks mirror as above (hook 0 is member 2), and right
        /// hooks subtract 3 (hook 4 is member 1). On the left the slot equals the menu index, which
        /// matches selectJersey pairing member i with menu avatar i.
        /// </summary>
        int getAvatarTeamIndex()
        {
            return (m_iHook >= 3) ? (m_iHook - 3) : (2 - m_iHook);
        }

        public int getHookIndex()
        {
            return m_iHook;
        }

        public void setReference(EditTeamsUI _oRef)
        {
            m_oEditTeamsUI = _oRef;
        }

        /// <summary>
        /// Called by the avatar selector. It applies the chosen avatar id to the menu avatar,
        /// records it on the team member and saves the teams at once.
        /// </summary>
        private void onSelect()
        {
            int iMenuplayer = getAvatarMenuIndex();
            StateMachineSingleton<MenuManager>.Instance.setAvatar(iMenuplayer, m_oSelectAvatarUI.m_iAvatarId);
            getTeam().m_oData.m_aoMembers[getAvatarTeamIndex()].m_iAvatarUniqueId = m_oSelectAvatarUI.m_iAvatarId;
            SceneSingleton<BasketTeamManager>.Instance.saveTeams();
        }

        public void updateUI()
        {
            if (m_eMode == eMode.NORMAL)
            {
                // The else-if chain handles at most one action per frame, in this order: move
                // right, move left, avatar, apparel, jersey.
                if(!m_bLocked)
                {
                    if (SceneSingleton<RewiredManager>.Instance.GetActionDown(m_iPlayerIndex, "UIRight"))
                    {
                        // EditTeamsUI reparents the player and returns the new hook. setHookIndex
                        // then repositions the arrows and picks the matching menu avatar.
                        setHookIndex(m_oEditTeamsUI.moveToNextFreeHook(m_iPlayerIndex, m_iHook, 1));
                    }
                    else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(m_iPlayerIndex, "UILeft"))
                    {
                        setHookIndex(m_oEditTeamsUI.moveToNextFreeHook(m_iPlayerIndex, m_iHook, -1));
                    }
                    else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(m_iPlayerIndex, "action3"))
                    {
                        m_oSelectAvatarUI.gameObject.SetActive(true);
                        // The team id is set each time the selector opens, because the player may
                        // have changed sides since.
                        m_oSelectAvatarUI.m_iTeamId = getTeamId();
                        setMode(eMode.AVATAR);
                    }
                    else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(m_iPlayerIndex, "action4"))
                    {
                        m_oEditExtrasUI.gameObject.SetActive(true);
                        setMode(eMode.APPAREL);
                    }
                    else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(m_iPlayerIndex, "UIPageLeft"))
                    {
                        selectJersey(-1);
                    }
                    else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(m_iPlayerIndex, "UIPageRight"))
                    {
                        selectJersey(+1);
                    }
                }
            }
            else
            {
                // In an editor only UICancel is handled. The avatar panel just closes, since
                // onSelect already saved the choice, while the apparel panel first copies the menu
                // avatar's extras into the team member and saves.
                if (SceneSingleton<RewiredManager>.Instance.GetActionDown(m_iPlayerIndex, "UICancel"))
                {
                    if(m_eMode == eMode.AVATAR)
                    {
                        m_oSelectAvatarUI.gameObject.SetActive(false);
                    }
                    else
                    {
                        int iAvatarIndex = getAvatarTeamIndex();
                        int iMenuplayer = getAvatarMenuIndex();

                        int iTeamId = getTeamId();

                        SceneSingleton<BasketTeamManager>.Instance.getTeam(iTeamId).m_oData.m_aoMembers[iAvatarIndex].m_aoExtraData = StateMachineSingleton<MenuManager>.Instance.m_aoPlayers[iMenuplayer].m_oAvatar.GetAllAvatarData(SuperAvatar.DataType.Extras).values;
                        SceneSingleton<BasketTeamManager>.Instance.saveTeams();

                        m_oEditExtrasUI.gameObject.SetActive(false);
                    }
                    m_oLowerBanner.SetActive(true);
                    // Returning to NORMAL through setMode clears this side's editing flag and puts
                    // the player back on its own hook.
                    setMode(eMode.NORMAL);
                }
            }
        }

        private void selectJersey(int _iDelta)
        {
            int iTeamId = getTeamId();

            var team = getTeam();

            // Special teams keep their jersey, and nothing changes for them.
            if(team.isSpecial()) return;

            team.setJersey(_iDelta);

            // Each member's menu avatar on this player's side (0 to 2 on the left, 3 and up on the
            // right) gets the team's data and the new jersey.
            for (int i = 0; i < team.m_oData.m_aoMembers.Length; i++)
            {
                int iMenuPlayer = (m_iHook < 3) ? i : (3 + i);
                var avatar = StateMachineSingleton<MenuManager>.Instance.m_aoPlayers[iMenuPlayer].m_oAvatar;
                var extras = avatar.GetAllAvatarData(SuperAvatar.DataType.Extras);

                team.setAvatar(i, avatar);
                avatar.SetTeamData(team.getJersey());
            }

            // The crowd is refreshed from the match settings after the jersey change.
            var settings = SceneSingleton<GameCommon>.Instance.getMatchSettings();
            SceneSingleton<CrowdManager>.Instance.setTeams(settings.m_oTeam1, settings.m_oTeam0);
        }

        private BasketTeam getTeam()
        {
            return SceneSingleton<BasketTeamManager>.Instance.getTeam(getTeamId());
        }

        private int getTeamId()
        {
            // Hooks 3 and up belong to team 1 of the match settings, and lower hooks belong to
            // team 0.
            return (m_iHook >= 3)? SceneSingleton<GameCommon>.Instance.getMatchSettings().m_oTeam1.m_iTeamUniqueId : SceneSingleton<GameCommon>.Instance.getMatchSettings().m_oTeam0.m_iTeamUniqueId;
        }

        private void setMode(eMode _eMode)
        {
            m_eMode = _eMode;

            // Ready means NORMAL, and both the banner and the editing flag follow it. The flag is
            // set before reparenting, so teammates are locked or moved before this player takes
            // hook 1 or 4.
            bool bReady = isReady();
            m_oLowerBanner.SetActive(bReady);

            m_oEditTeamsUI.setEditing(!bReady, m_iPlayerIndex, m_iHook);

            if (_eMode == eMode.NORMAL)
            {
                m_oEditTeamsUI.setParentHook(m_iPlayerIndex, false, m_iHook);
            }
            else
            {
                m_oEditTeamsUI.setParentHook(m_iPlayerIndex, true, m_iHook);
            }
        }


        public void setLocked(bool _bValue)
        {
            m_bLocked = _bValue;
            m_oLowerBanner.SetActive(!_bValue);
        }

        public bool isReady()
        {
            return m_eMode == eMode.NORMAL;
        }
    }
}
