/*
 * Lets a player browse avatar portraits page by page, filtered by category, and pick one. OnEnable
 * resets the state and hides every portrait. The first Update then calls activate, which fills the
 * page through updateAvatars. Each frame Update handles at most one input. Page left and right
 * cycle the filters. Delete, favorite and back work only in editor mode. Submit either selects in
 * the AvatarEditor or calls the callback from setPlayerIndex. Any other input goes to
 * updateScroll, which moves the highlight within and across pages. m_iCurrentIndex is a slot on
 * the current page, and the page number times the slots per page plus the slot gives the position
 * in the filtered list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace bounce
{
    public class SelectAvatarUI : MonoBehaviour
    {

        [SerializeField]
        private List<PortraitButton> m_aoPortraits = new List<PortraitButton>();
        [SerializeField]
        private List<eAvatarFilter> m_aeAllowedFilters = new List<eAvatarFilter>();
        [SerializeField]
        private List<Animator> m_aoCategoryButtons = new List<Animator>();
        /// <summary>
        /// The avatars for the current filter and team. updateAvatars refills this list on every
        /// redraw.
        /// </summary>
        private List<AvatarData> m_aoCurrentAvatars = new List<AvatarData>();
        /// <summary>
        /// The grid size. Page offsets are computed both from rows times columns and from
        /// m_aoPortraits.Count, so the portrait list is expected to hold exactly m_iColumns *
        /// m_iRows entries.
        /// </summary>
        [SerializeField]
        private int m_iColumns = 2;
        [SerializeField]
        private int m_iRows = 3;
        [SerializeField]
        public Transform m_oArrow;
        [SerializeField]
        public PageMarker m_oPageMarker;
        private int m_iCurrentPage = 0;
        private eAvatarFilter m_eCurrentFilter;
        private int m_iCurrentFilterIndex = 0;
        /// <summary>
        /// Set by OnEnable so that activate runs on the first Update after enabling instead of
        /// inside OnEnable.
        /// </summary>
        private bool m_bJustEnabled = false;
        private int m_iNumPages = 0;
        /// <summary>
        /// The number of visible portraits on the current page. The last page can have fewer than
        /// the grid holds.
        /// </summary>
        private int m_iButtonCount = 0;
        private int m_iCurrentIndex;
        /// <summary>
        /// Stays true until setPlayerIndex is called. It gates delete, favorite, back and the wait
        /// for the confirmation message.
        /// </summary>
        private bool m_bAvatarEditor = true;
        /// <summary>
        /// A value of -1 means input is accepted from any player. Otherwise only that player's
        /// input counts.
        /// </summary>
        private int m_iPlayerIndex = -1;
        private Action m_oOnSelect;
        [SerializeField]
        public BasicLocalize m_oDeleteMessage;
        public static string SELECTED_AVATAR_EVENT = "playerSelected";
        [NonSerialized]
        public int m_iAvatarId;
        [NonSerialized]
        public int m_iTeamId = 0;

        /// <summary>
        /// Holds the id of the most recently highlighted portrait, which is the avatar that
        /// onMessageClosed deletes.
        /// </summary>
        private int m_iCurrentAvatarId;

        /// <summary>
        /// Switches to player-pick mode. A hook below 3 reads team 0 and any other hook reads team
        /// 1. Player indices of 3 and above are shifted down by 3, so index 4 reads member 1.
        /// </summary>
        public void setPlayerIndex(int _iPlayerIndex, Action _oOnSelect, int _iHook)
        {
            m_iPlayerIndex = _iPlayerIndex;
            m_oOnSelect = _oOnSelect;
            m_bAvatarEditor = false;
            BasketMatchSettings oMatchSettings = SceneSingleton<GameCommon>.Instance.getMatchSettings();
            BasketTeam oBasketTeam = oMatchSettings.getTeam(_iHook < 3 ? 0 : 1);
            int i = _iPlayerIndex < 3 ? _iPlayerIndex : _iPlayerIndex - 3;
            int iAvatarID = oBasketTeam.m_oData.m_aoMembers[i].m_iAvatarUniqueId;
        }

        void OnEnable()
        {
            m_iCurrentPage = 0;
            m_iCurrentFilterIndex = 0;
            // Requires at least one allowed filter. The selection always restarts on the first
            // filter and page.
            m_eCurrentFilter = m_aeAllowedFilters[m_iCurrentFilterIndex];
            m_bJustEnabled = true;
            m_iTeamId = 0;
            m_aoPortraits[0].SetHovered(true);
            m_oPageMarker.SetVisible(false);
            //we need to not show the avatars
            for (int i = 0; i < m_aoPortraits.Count; i++)
            {
                // The portraits stay hidden until activate runs on the next Update and fills them.
                m_aoPortraits[i].gameObject.SetActive(false);
            }

        }

        private void activate()
        {
            m_bJustEnabled = false;
            // Only in any-player mode does the slot reset to 0. In player mode the slot kept from
            // earlier use is highlighted again.
            if (m_iPlayerIndex == -1)
            {
                m_iCurrentIndex = 0;
            }
            m_oPageMarker.SetVisible(false);
            updateAvatars(m_iCurrentIndex);
        }

        // Update is called once per frame
        void Update()
        {
            if (m_bJustEnabled)
            {
                activate();
            }
            // In editor mode all input is ignored while a confirmation message is still open.
            if (m_bAvatarEditor && !SceneSingleton<ConfirmationMessage>.Instance.IsFinished())
                return;

            if (getActionDown("UIPageLeft"))
            {
                // Adding Count before the modulo keeps the result non-negative. With 3 filters,
                // index 0 goes to (0 - 1 + 3) % 3 = 2.
                m_iCurrentFilterIndex = (m_iCurrentFilterIndex - 1 + m_aeAllowedFilters.Count) % m_aeAllowedFilters.Count;
                m_eCurrentFilter = m_aeAllowedFilters[m_iCurrentFilterIndex];
                m_iCurrentPage = 0;
                m_iCurrentIndex = 0;
                AudioHelper.PlayUISelect();
                updateAvatars(m_iCurrentIndex);
            }
            else if (getActionDown("UIPageRight"))
            {
                m_iCurrentFilterIndex = (m_iCurrentFilterIndex + 1) % m_aeAllowedFilters.Count;
                m_eCurrentFilter = m_aeAllowedFilters[m_iCurrentFilterIndex];
                m_iCurrentPage = 0;
                m_iCurrentIndex = 0;
                AudioHelper.PlayUISelect();
                updateAvatars(m_iCurrentIndex);
            }
            else if (m_bAvatarEditor && getActionDown("UIDelete"))
            {
                // The deletion itself happens in onMessageClosed, and only if the player confirms.
                SceneSingleton<ConfirmationMessage>.Instance.AddMessage(m_oDeleteMessage.getText(), onMessageClosed, ConfirmationMessage.ConfirmationButtons.YesNo);
            }
            else if (m_bAvatarEditor && m_aoCurrentAvatars.Count > 0 && getActionDown("UIRandom"))
            {
                // With a 2x3 grid, slot 4 on page 1 maps to 1 * 6 + 4 = 10 in the filtered list.
                int iSelectionIndex = m_iCurrentPage * m_iRows * m_iColumns + m_iCurrentIndex;
                int iAvatarId = m_aoCurrentAvatars[iSelectionIndex].m_iAvatarUniqueId;
                SceneSingleton<AvatarManager>.Instance.switchFavorite(iAvatarId);
                // The avatar is fetched again after switchFavorite so the cached entry and the
                // star icon show the updated favorite flag.
                m_aoCurrentAvatars[iSelectionIndex] = SceneSingleton<AvatarManager>.Instance.getAvatar(iAvatarId);
                m_aoPortraits[m_iCurrentIndex].m_oFavorite.SetActive(m_aoCurrentAvatars[iSelectionIndex].m_bFavorite);
                AudioHelper.PlayUISelect();
            }
            else if (m_aoCurrentAvatars.Count > 0 && getActionDown("UISubmit"))
            {
                int iSelectionIndex = m_iCurrentIndex;
                int iAvatarId = m_aoCurrentAvatars[m_iCurrentPage * m_aoPortraits.Count + iSelectionIndex].m_iAvatarUniqueId;
                // With no callback the avatar goes to the AvatarEditor and the event is raised.
                // Otherwise the id is stored for the callback to read.
                if (m_oOnSelect == null)
                {
                    AudioHelper.PlayUISelect();
                    SceneSingleton<AvatarEditor>.Instance.selectAvatar(iAvatarId);
                    SceneSingleton<EventManager>.Instance.TriggerEvent(SELECTED_AVATAR_EVENT);
                }
                else
                {
                    m_iAvatarId = iAvatarId;
                    m_oOnSelect();
                }
            }
            else if (m_bAvatarEditor && getActionDown("UICancel"))
            {
                if (SceneSingleton<ConfirmationMessage>.Instance.IsFinished())
                {
                    SceneSingleton<EventManager>.Instance.TriggerEvent("Back");
                }
            }
            else
            {
                // Scrolling runs only when none of the actions above fired this frame.
                updateScroll();
            }
        }

        public void onMessageClosed()
        {
            if (SceneSingleton<ConfirmationMessage>.Instance.GetResult())
            {
                // Deletes the avatar whose portrait was last highlighted, then saves and redraws
                // the first page with the first slot highlighted.
                SceneSingleton<AvatarManager>.Instance.deleteAvatar(m_iCurrentAvatarId);
                SceneSingleton<AvatarManager>.Instance.saveAvatars();
                // Passing -1 un-hovers the current slot without highlighting a new one, since slot
                // 0 is highlighted after the redraw.
                hightlightButton(-1);
                m_iCurrentPage = 0;
                m_iCurrentIndex = 0;
                updateAvatars(0);
                m_aoPortraits[0].SetHovered(true);
            }
        }

        /// <summary>
        /// Works out the next slot and whether to change page, then applies both. Moving left from
        /// slot 0 goes to the last slot of the previous page. Moving right from the last visible
        /// slot goes to slot 0 of the next page. Up and down wrap to the same column on the
        /// adjacent page.
        /// </summary>
        private void updateScroll()
        {
            int iPageDelta = 0;
            int iNextIndex = m_iCurrentIndex;
            if (getActionRepeating("UILeft"))
            {
                if (m_iCurrentIndex == 0 && m_iCurrentPage > 0)
                {
                    iPageDelta = -1;
                    iNextIndex = (m_iColumns * m_iRows) - 1;
                }
                else if (m_iCurrentIndex > 0)
                {
                    iNextIndex--;
                }
            }
            else if (getActionRepeating("UIRight"))
            {
                if (m_iCurrentIndex == m_iButtonCount - 1 && m_iCurrentPage < m_iNumPages - 1)
                {
                    iPageDelta = 1;
                    iNextIndex = 0;
                }
                else if (m_iCurrentIndex < m_iButtonCount - 1)
                {
                    iNextIndex++;
                }
            }
            else if (getActionRepeating("UIUp"))
            {
                if (m_iCurrentIndex < m_iColumns && m_iCurrentPage > 0)
                {
                    iPageDelta = -1;
                    // The page delta is -1 here, so the slot moves down to the bottom row. With 2
                    // columns and 3 rows, slot 1 becomes 1 + 2 * 2 = 5.
                    iNextIndex = iNextIndex + (m_iColumns * (m_iRows - 1) * -iPageDelta);
                }
                else if (m_iCurrentIndex >= m_iColumns)
                {
                    iNextIndex -= m_iColumns;
                }
            }
            else if (getActionRepeating("UIDown"))
            {
                if (m_iCurrentIndex / m_iColumns == m_iRows - 1 && m_iCurrentPage < m_iNumPages - 1)
                {
                    iPageDelta = 1;
                    // The page delta is 1 here, so the slot moves back to the top row, and slot 5
                    // becomes 5 - 4 = 1.
                    iNextIndex = iNextIndex + (m_iColumns * (m_iRows - 1) * -iPageDelta);
                }
                else if (m_iCurrentIndex / m_iColumns < m_iRows - 1)
                {
                    // This clamps to the last visible portrait when the next row is only partly
                    // filled.
                    iNextIndex = Mathf.Min(iNextIndex + m_iColumns, m_iButtonCount - 1);
                }
            }
            if (iPageDelta != 0)
            {
                int iNextPage = m_iCurrentPage + iPageDelta;
                if (iNextPage >= 0 && iNextPage < m_iNumPages)
                {
                    changePage(iNextPage);
                    // The clamp comes after changePage because changePage recounts m_iButtonCount,
                    // and the new page may have fewer portraits.
                    iNextIndex = Mathf.Min(iNextIndex, m_iButtonCount - 1);
                    hightlightButton(iNextIndex);
                }
            }
            else if (iNextIndex != m_iCurrentIndex)
            {
                hightlightButton(iNextIndex);
            }
            // The slot is stored only after highlighting, because hightlightButton uses
            // m_iCurrentIndex as the old slot to un-highlight.
            m_iCurrentIndex = iNextIndex;
        }

        private bool getActionDown(string _sAction)
        {
            if (m_iPlayerIndex == -1)
            {
                return SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer(_sAction);
            }
            else
            {
                return SceneSingleton<RewiredManager>.Instance.GetActionDown(m_iPlayerIndex, _sAction);
            }
        }

        private bool getActionRepeating(string _sAction)
        {
            if (m_iPlayerIndex == -1)
            {
                return SceneSingleton<RewiredManager>.Instance.GetActionRepeatingAnyPlayer(_sAction);
            }
            else
            {
                return SceneSingleton<RewiredManager>.Instance.GetActionRepeating(m_iPlayerIndex, _sAction);
            }
        }

        /// <summary>
        /// Resets the old slot to its Normal state and, unless the new index is -1, plays the move
        /// sound, highlights the new slot and records its avatar id for delete.
        /// </summary>
        private void hightlightButton(int _iNewIndex)
        {
            if (m_iCurrentIndex != -1)
            {
                m_aoPortraits[m_iCurrentIndex].SetHovered(false);
                m_aoPortraits[m_iCurrentIndex].m_oAnimator.StopPlayback();
                m_aoPortraits[m_iCurrentIndex].m_oAnimator.Play("Normal");
            }

            if (_iNewIndex != -1)
            {
                AudioHelper.PlayUIMove();
                m_aoPortraits[m_iCurrentIndex].m_oAnimator.StopPlayback();
                m_aoPortraits[_iNewIndex].m_oAnimator.Play("Highlighted");
                m_aoPortraits[_iNewIndex].SetHovered(true);
                m_iCurrentAvatarId = m_aoPortraits[_iNewIndex].m_iAvatarId;
            }
        }

        private void changePage(int _iWantedPage)
        {
            m_iCurrentPage = _iWantedPage;
            updateAvatars();
        }

        private void updateAvatars(int _iHighlightIndex = -1)
        {
            m_aoCurrentAvatars = SceneSingleton<AvatarManager>.Instance.getAvatars(m_eCurrentFilter, m_iTeamId, false);
            // Rounds up to whole pages, so 7 avatars on a 6-slot grid give 2 pages. An empty list
            // gives 0 pages and hides the marker.
            m_iNumPages = Mathf.CeilToInt(m_aoCurrentAvatars.Count / (float)(m_iRows * m_iColumns));
            m_oPageMarker.SetVisible(m_iNumPages > 0);
            m_oPageMarker.UpdateMarker(m_iCurrentPage, m_iNumPages);
            m_iButtonCount = 0;
            int iFirstIndex = m_iCurrentPage * m_aoPortraits.Count;
            for (int i = 0; i < m_aoPortraits.Count; i++)
            {
                int iIndex = iFirstIndex + i;
                // Slots past the end of the list are hidden and are not counted in m_iButtonCount.
                bool bHasAvatar = m_aoCurrentAvatars.Count > iIndex;
                m_aoPortraits[i].gameObject.SetActive(bHasAvatar);
                if (bHasAvatar)
                {
                    m_iButtonCount++;
                    m_aoPortraits[i].m_iAvatarId = m_aoCurrentAvatars[iIndex].m_iAvatarUniqueId;
                    m_aoPortraits[i].m_oAvatar.SetAvatarData(m_aoCurrentAvatars[iIndex], false, false, true);
                    m_aoPortraits[i].m_oAvatar.GetComponent<SuperAvatarHead>().hideStuff();
                    m_aoPortraits[i].m_oFavorite.SetActive(m_aoCurrentAvatars[iIndex].m_bFavorite);
                    m_aoPortraits[i].m_oName.text = "";
                    m_aoPortraits[i].m_oNickname.text = m_aoCurrentAvatars[iIndex].getNickname();
                    // _iHighlightIndex is a slot on the page. The default of -1 leaves every
                    // portrait in its Normal state, which is what changePage relies on.
                    if (i == _iHighlightIndex)
                    {
                        m_aoPortraits[i].m_oAnimator.Play("Highlighted");
                        m_iCurrentAvatarId = m_aoCurrentAvatars[iIndex].m_iAvatarUniqueId;
                    }
                    else
                        m_aoPortraits[i].m_oAnimator.Play("Normal");
                }
            }
            for (int i = 0; i < m_aoCategoryButtons.Count; i++)
            {
                // Category button i is lit when it sits at the same position as the current filter
                // in m_aeAllowedFilters.
                m_aoCategoryButtons[i].Play(m_aeAllowedFilters.IndexOf(m_eCurrentFilter) == i ? "Selected" : "Normal");
            }

            if (m_bAvatarEditor)
            {
                // The Delete hint appears only on the EDITOR filter and only when it has avatars.
                // The other button hints stay the same.
                if (m_eCurrentFilter == eAvatarFilter.EDITOR && m_aoCurrentAvatars.Count > 0)
                {
                    SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Back | MenuNavigation.Button.Favorite | MenuNavigation.Button.Delete | MenuNavigation.Button.SelectWithA);
                }
                else
                {
                    SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Back | MenuNavigation.Button.Favorite | MenuNavigation.Button.SelectWithA);
                }
            }
        }
    }
}
