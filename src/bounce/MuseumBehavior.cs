/*
 * Shows the unlockable collection as a paged grid. A fixed set of cols × rows MuseumButton clones
 * is created once and reused, and each page fills them from the current category's list. activate
 * loads the names still marked unseen from save data into an observable list and sets m_bReload,
 * so the next update runs Refresh, which opens the MASCOT category. update cycles categories with
 * the page actions and keeps the detail panel in step with the selection, while lateUpdate turns
 * directional moves off a grid edge into page changes. Unlocks are removed from the unseen list as
 * the cursor leaves or confirms them, and deactivate writes those removals back to the save.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;
using RTLTMPro;

namespace bounce
{
    public class MuseumBehavior : Behavior
    {
        /// <summary>
        /// Category tabs in the order that UIPageLeft/UIPageRight cycle through them; lookups use
        /// Find by category.
        /// </summary>
        [SerializeField] private List<MuseumCategoryButton> m_aoCategories;
        [SerializeField] private MenuCanvas m_menuCanvas;
		[SerializeField] private MuseumButton m_source;
        [SerializeField] private GridLayoutGroup m_oGrid;
        /// <summary>
        /// Pairs an item type with the string that MuseumButton.addPrefab receives for prefab-based
        /// unlockables of that type.
        /// </summary>
        [SerializeField] private List<Pair<eUnlockedItem, string>> m_oUnlockedItemsParent;
        [SerializeField] private int m_iRows;
        [SerializeField] private RTLTextMeshPro m_oDetailText;
        [SerializeField] private RTLTextMeshPro m_oHowToText;
        [SerializeField] private Transform m_oContent;
        [SerializeField] private SuperAvatar m_oAvatar;
        [SerializeField] private Transform m_oPrefabParent;
        [SerializeField] private GameObject m_oLocked;
        [SerializeField] private Image m_oUnlocked;
        [SerializeField] private Image m_oUnlockedExtras;
        /// <summary>
        /// Prefab instance in the detail panel for the current selection; it is destroyed before
        /// another is shown.
        /// </summary>
        private GameObject m_oPrefabDetails;

        [SerializeField] private RTLTextMeshPro m_oCurrentName;
        [SerializeField] private RTLTextMeshPro m_oCurrentValue;
        [SerializeField] private RTLTextMeshPro m_oTotalValue;

        [SerializeField] private RTLTextMeshPro m_oPageText;
        [SerializeField] private GameObject m_oPage;
        [SerializeField] private PageMarker m_oPageMarker;

        private int m_iCols = 5;
        private GameObject m_oLastSelected;
        /// <summary>
        /// Jersey and logo lists ordered by team id; rebuilt on each activate and set to null on
        /// deactivate.
        /// </summary>
        private List<Unlockable> m_aoSortedJerseys = new List<Unlockable>();
        private List<Unlockable> m_aoSortedIcons = new List<Unlockable>();

        private eUnlockedItem m_eCurrentCategory;
        private int m_iCurrentPage;
        private int m_iPageCount;
        /// <summary>
        /// Buttons per page (cols × rows), which is also the stride between pages in updateButtons.
        /// </summary>
        private int m_iButtonCount;
        /// <summary>
        /// List behind the current category, either from the manager or one of the sorted
        /// jersey/logo lists.
        /// </summary>
        private List<Unlockable> m_aoUnlockables;

		private List<MuseumButton> m_aoButtons = new List<MuseumButton>();
        /// <summary>
        /// Working set of unlock names not yet seen. Removing a name marks it seen, and the
        /// ItemRemoved handler refreshes the category badges.
        /// </summary>
        private ObservableList<string> m_aoUnlocksToBeSeen = new ObservableList<string>();

        /// <summary>
        /// Defers Refresh to the first update after activate.
        /// </summary>
        private bool m_bReload;
        /// <summary>
        /// While true, the next mascot or superfan selection skips the narration event and clears
        /// the flag.
        /// </summary>
        private bool m_bCanNarrate;
						
        protected override void initialize()
        {
            base.initialize();
            // Subscribed once, so removals from the unseen list re-evaluate which categories still
            // show a badge.
            m_aoUnlocksToBeSeen.ItemRemoved += onElementUnlockSeen;

            m_iCols = m_oGrid.constraintCount;
            // For example, 5 columns and 3 rows give 15 buttons, created here and reused for every
            // page and category.
            m_iButtonCount = m_iCols * m_iRows;

            for (int i = 0; i < m_iButtonCount; i++)
        	{
                m_aoButtons.Add(GameObject.Instantiate(m_source.gameObject, m_source.transform.parent).GetComponent<MuseumButton>());
			}

            m_source.gameObject.SetActive(false);
        }

        public override void activate()
        {
            base.activate();
            
            // Fills the working set from save data; the save list itself is only edited in
            // deactivate.
            foreach (string name in Utils.copy(SaveManager.saveData.m_aoUnlocksToBeSeen))
            {
                m_aoUnlocksToBeSeen.Add(name);
            }

            m_bReload = true;
            m_bCanNarrate = true;
            // Hides the previous visit's detail panel until a selection fills it.
            resetSelected();
            checkToBeSeenCategory();

            // Jerseys and logos are ordered by team, which getTeamID reads from the fourth
            // underscore-separated field of the id.
            m_aoSortedJerseys = StateMachineSingleton<UnlockablesManager>.Instance.getUnlockables(eUnlockedItem.JERSEY).OrderBy(oUnlock => getTeamID(oUnlock.m_sID)).ToList();
            m_aoSortedIcons = StateMachineSingleton<UnlockablesManager>.Instance.getUnlockables(eUnlockedItem.LOGO).OrderBy(oUnlock => getTeamID(oUnlock.m_sID)).ToList();
        }

        private void onElementUnlockSeen(ObservableList<string> _oSender, ListChangedEventArgs<string> _oChangedElement)
        {
            checkToBeSeenCategory();
        }

        private void checkToBeSeenCategory()
        {
            m_aoCategories.ForEach(oCategory => oCategory.checkToBeSeen(m_aoUnlocksToBeSeen));
        }

        /// <summary>
        /// Does nothing if the player has already moved off that button.
        /// </summary>
        public void seeUnlockOnStarFaded(MuseumButton _oButton)
        {
            if (m_oLastSelected != _oButton.gameObject) return;
            _oButton.seeUnlock(m_aoUnlocksToBeSeen);
        }

        private void Refresh()
        {
            // Passing true skips marking the current selection seen, because on entry it still
            // belongs to the last visit.
            setCategory(eUnlockedItem.MASCOT, true);
            // Clearing the cached selection makes setSelected fill the panel for whatever
            // MenuCanvas reports now.
            m_oLastSelected = null;
            setSelected();

            int iUnlockedCount = SaveManager.saveData.m_aoUnlockedUnlockables.Count;
            int iTotalCount = StateMachineSingleton<UnlockablesManager>.Instance.getUnlockableCount();

            // Overall count across all categories, e.g. "12 / 40".
            m_oTotalValue.text = string.Format("{0} / {1}", iUnlockedCount, iTotalCount);
            m_bReload = false;
        }

        private void setCategory(eUnlockedItem _eCategory, bool _bFromRefresg = false)
        {
            // Switching category counts as leaving the unlock under the cursor, so it is marked
            // seen.
            GameObject oLast = m_menuCanvas.GetLastSelected();
            if (oLast != null && !_bFromRefresg)
            {
                int iIndex = m_aoButtons.IndexOf(oLast.GetComponent<MuseumButton>());
                m_aoButtons[iIndex].seeUnlock(m_aoUnlocksToBeSeen);
            }

            // The old tab is deselected before m_eCurrentCategory changes, so the previous tab
            // loses its highlight.
            m_aoCategories.Find(oCat => oCat.m_oCategory == m_eCurrentCategory).setSelected(false);
            m_eCurrentCategory = _eCategory;

			MuseumCategoryButton oCategoryButton = m_aoCategories.Find(oCat => oCat.m_oCategory == m_eCurrentCategory);
			oCategoryButton.setSelected(true);
            m_aoUnlockables = StateMachineSingleton<UnlockablesManager>.Instance.getUnlockables(m_eCurrentCategory);

            if (_eCategory == eUnlockedItem.JERSEY || _eCategory == eUnlockedItem.LOGO)
            {
                m_aoUnlockables = _eCategory == eUnlockedItem.JERSEY ? m_aoSortedJerseys : m_aoSortedIcons;
            }

            m_iCurrentPage = 0;
            // Float division rounds partial pages up: 23 unlockables on 15 buttons give 2 pages,
            // and an empty category gives 0.
            m_iPageCount = Mathf.CeilToInt((float) m_aoUnlockables.Count / (float) m_aoButtons.Count);

            m_oPage.SetActive(m_iPageCount > 1);

            m_oCurrentName.text = oCategoryButton.m_oText.OriginalText;
            int iCurrCount = m_aoUnlockables.Where(o => o.m_bUnlocked).Count();
            m_oCurrentValue.text = string.Format("{0} / {1}", iCurrCount, m_aoUnlockables.Count);

            // Clearing first makes selecting button 0 register even when it is already selected,
            // since the EventSystem ignores reselecting the current object. Resetting
            // m_oLastSelected makes the next update call setSelected.
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(m_aoButtons[0].gameObject);
            m_oLastSelected = null;
            updateButtons();
            // Landing on the first slot of a category counts as seeing it.
            m_aoButtons[0].seeUnlock(m_aoUnlocksToBeSeen);
        }

        private int getTeamID(string _sId)
        {
            // Takes the fourth '_'-separated part as an integer, so "a_b_c_7" gives 7. An id with
            // fewer parts makes the index throw, and a non-numeric part makes int.Parse throw.
            return int.Parse(_sId.Split('_')[3]);
        }

        private void updateButtons()
        {
            m_oPageMarker.UpdateMarker(m_iCurrentPage, m_iPageCount);
            for (int iSlotIndex = 0; iSlotIndex < m_aoButtons.Count; iSlotIndex++)
            {
                // With 20 unlockables and 15 buttons, page 1 puts items 15–19 in slots 0–4 and
                // hides slots 5–14.
                int iUnlockableIndex = m_iCurrentPage * m_iButtonCount + iSlotIndex;
                bool bActiveButton = iUnlockableIndex < m_aoUnlockables.Count;
                m_aoButtons[iSlotIndex].gameObject.SetActive(bActiveButton);

                if (bActiveButton)
                {
                    Unlockable oUnlockable = m_aoUnlockables[iUnlockableIndex];
                    m_aoButtons[iSlotIndex].setUnlock(oUnlockable);
					m_aoButtons[iSlotIndex].checkToBeSeen(m_aoUnlocksToBeSeen, false);
					m_aoButtons[iSlotIndex].m_oText.text = oUnlockable.getName();
					m_aoButtons[iSlotIndex].m_oImageLock.gameObject.SetActive(!oUnlockable.m_bUnlocked);
					m_aoButtons[iSlotIndex].m_oImageCompleted.gameObject.SetActive( oUnlockable.m_bUnlocked && oUnlockable.m_eItem != eUnlockedItem.SLEEVE);
					m_aoButtons[iSlotIndex].m_oImageTrailsCompleted.gameObject.SetActive(oUnlockable.m_bUnlocked && oUnlockable.m_eItem == eUnlockedItem.SLEEVE);
					m_aoButtons[iSlotIndex].m_oBall.SetActive(oUnlockable.m_bUnlocked && oUnlockable.m_eItem == eUnlockedItem.BALL);
					// Any prefab from the previous fill is removed before this slot is reused.
					m_aoButtons[iSlotIndex].cleanPrefab();

					if (oUnlockable.m_bUnlocked)
                    {
						m_aoButtons[iSlotIndex].m_oImageCompleted.gameObject.SetActive(oUnlockable.m_eItem != eUnlockedItem.SLEEVE);
						// Icon-based unlocks show a sprite, with SLEEVE icons going to the trails
						// image instead of the main one. The others (m_bIcoOrObj false)
						// instantiate their prefab inside the button.
						m_aoButtons[iSlotIndex].m_oImageCompleted.enabled = oUnlockable.m_bIcoOrObj;
                        if (oUnlockable.m_bIcoOrObj)
                        {
                            Sprite oIco = oUnlockable.getIcon();
							if (oUnlockable.m_eItem == eUnlockedItem.SLEEVE) m_aoButtons[iSlotIndex].m_oImageTrailsCompleted.sprite = oIco;
							else m_aoButtons[iSlotIndex].m_oImageCompleted.sprite = oIco;
                        }
                        else
                        {
                            m_aoButtons[iSlotIndex].addPrefab(oUnlockable.m_oGameObject,
                                m_oUnlockedItemsParent.FirstOrDefault(x => (x.First == oUnlockable.m_eItem)).Second);
                        }

                        // Sorting orders lift sprite content above the button. The first
                        // SpriteRenderer found gets 1, and for LOGO, EYES and MOUTH every
                        // SpriteRenderer in the button gets 2.
                        SpriteRenderer oSpriteRendererChild = m_aoButtons[iSlotIndex].GetComponentInChildren<SpriteRenderer>();
                        if (oSpriteRendererChild != null) oSpriteRendererChild.sortingOrder = 1;
                        switch (oUnlockable.m_eItem)
                        {
                            case eUnlockedItem.LOGO:
                            case eUnlockedItem.EYES:
                            case eUnlockedItem.MOUTH:
                                SpriteRenderer[] aoSpiteRender = m_aoButtons[iSlotIndex].GetComponentsInChildren<SpriteRenderer>();
                                foreach (SpriteRenderer renderer in aoSpiteRender)
                                {
                                    renderer.sortingOrder = 2;
                                }
                                break;
                        }
                    }
                }
            }
        }

        public override void update()
        {
            // Refresh replaces input handling on the first update after activate.
            if (m_bReload)
            {
                Refresh();
                return;
            }

            // The page actions cycle categories, not pages. The modulo wraps both ways, so with 6
            // categories, page-left from index 0 gives (0 − 1 + 6) % 6 = 5.
            int iSign = 0;
            if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyController("UIPageLeft"))
            {
                iSign = -1;
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyController("UIPageRight"))
            {
                iSign = 1;
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UISubmit"))
            {
                // Confirming a button marks its unlock as seen.
                GameObject oLast = m_menuCanvas.GetLastSelected();
                if (oLast != null)
                {
                    int iIndex = m_aoButtons.IndexOf(oLast.GetComponent<MuseumButton>());
                    m_aoButtons[iIndex].seeUnlock(m_aoUnlocksToBeSeen);
                }
            }

            if (iSign != 0)
            {
                int iIndexCurrentCategory = m_aoCategories.FindIndex(oCat => oCat.m_oCategory == m_eCurrentCategory);
                iIndexCurrentCategory = (iIndexCurrentCategory + iSign + m_aoCategories.Count) % m_aoCategories.Count;
                setCategory(m_aoCategories[iIndexCurrentCategory].m_oCategory);
                AudioHelper.PlayUISelect();
            }
            else if (m_menuCanvas.GetLastSelected() != m_oLastSelected)
            {
                setSelected();
            }
        }

		/// <summary>
		/// Applies directional input to the paged grid, including moves that cross a page edge.
		/// Whenever the cursor changes slot, the unlock it leaves is marked seen.
		/// </summary>
		public override void lateUpdate()
		{
            base.lateUpdate();
            GameObject oLastSelected = m_menuCanvas.GetLastSelected();

			if (oLastSelected != null)
            {
                int iIndexLastButtonSelected = m_aoButtons.IndexOf(oLastSelected.GetComponent<MuseumButton>());
                int iIndexInPageLastButtonSelected = iIndexLastButtonSelected;
                int iPageChange = 0;

                if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyController("UILeft"))
                {
                    // Left from slot 0 goes to the last slot of the previous page; anywhere else
                    // it steps back one slot, and it stays on slot 0 of the first page.
                    if (iIndexLastButtonSelected == 0 && m_iCurrentPage > 0)
					{
						iPageChange = -1;
						iIndexInPageLastButtonSelected = m_iCols * m_iRows - 1;
					}
                    else if (iIndexLastButtonSelected % m_iCols == 0 && iIndexLastButtonSelected > 0)
                    {
                        iIndexInPageLastButtonSelected--;
                    }
                    else if (iIndexLastButtonSelected > 0)
                    {
                        iIndexInPageLastButtonSelected--;
                    }
                }
                else if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyController("UIRight"))
                {
					// Right from the last slot opens slot 0 of the next page when there is one;
					// otherwise it steps forward and stops at the last slot.
					if (iIndexLastButtonSelected == m_iButtonCount - 1 && m_iCurrentPage < m_iPageCount - 1)
					{
						iPageChange = 1;
                        iIndexInPageLastButtonSelected = 0;
					}
					else if (iIndexLastButtonSelected < m_iButtonCount - 1 && iIndexLastButtonSelected % m_iCols == m_iCols - 1)
					{
						iIndexInPageLastButtonSelected++;
					}
					else if (iIndexLastButtonSelected < m_iButtonCount - 1)
					{
						iIndexInPageLastButtonSelected++;
					}
                }
                else if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyController("UIDown"))
                {
					// Down on the bottom row moves to the same column of the next page's top row:
					// with 5 columns and 3 rows, slot 12 becomes 12 − 5 × 2 = 2.
					if (iIndexLastButtonSelected / m_iCols == m_iRows - 1)
					{
						iPageChange = 1;
						iIndexInPageLastButtonSelected += m_iCols * (m_iRows - 1) * -iPageChange;
					}
					else if (iIndexLastButtonSelected / m_iCols < m_iRows - 1)
					{
						// Clamped to the last slot, so a move down stays within the page's slot
						// range.
						iIndexInPageLastButtonSelected = Mathf.Min(iIndexInPageLastButtonSelected + m_iCols, m_iButtonCount - 1);
					}
                }
                else if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyController("UIUp"))
                {
					// Up on the top row moves to the same column of the previous page's bottom
					// row: slot 2 becomes 2 + 10 = 12.
					if (iIndexLastButtonSelected < m_iCols)
					{
						iPageChange = -1;
						iIndexInPageLastButtonSelected += m_iCols * (m_iRows - 1) * -iPageChange;
					}
					else if (iIndexLastButtonSelected >= m_iCols)
					{
						iIndexInPageLastButtonSelected -= m_iCols;
					}
                }

                if (iPageChange != 0)
                {
                    int iNewPage = m_iCurrentPage + iPageChange;
					// A page move outside the first or last page is dropped, and the selection
					// stays where it is.
					if (iNewPage >= 0 && iNewPage < m_iPageCount)
                    {
                        if (iIndexInPageLastButtonSelected != iIndexLastButtonSelected)
                        {
                            m_aoButtons[iIndexLastButtonSelected].seeUnlock(m_aoUnlocksToBeSeen);
                        }
                        
                        m_iCurrentPage = iNewPage;
                        updateButtons();

                        // A short last page may hide the target slot, in which case slot 0 is
                        // selected instead.
                        MuseumButton oButton = m_aoButtons[iIndexInPageLastButtonSelected].gameObject.activeSelf ? m_aoButtons[iIndexInPageLastButtonSelected] : m_aoButtons[0];
                        EventSystem.current.SetSelectedGameObject(oButton.gameObject);
                    }
                }
                else if (iIndexInPageLastButtonSelected != iIndexLastButtonSelected)
                {
                    // For a move within the page, the old slot's unlock is marked seen and the new
                    // slot is selected.
                    MuseumButton oButton = m_aoButtons[iIndexInPageLastButtonSelected];
                    m_aoButtons[iIndexLastButtonSelected].seeUnlock(m_aoUnlocksToBeSeen);
                    EventSystem.current.SetSelectedGameObject(oButton.gameObject);
                }
            }
		}

        private void resetSelected()
        {
            // Default detail state: the locked overlay is shown, and the icon and avatar are
            // hidden.
            m_oLocked.SetActive(true);
            m_oUnlocked.gameObject.SetActive(false);
            m_oAvatar.gameObject.SetActive(false);
        }

        public override void deactivate()
        {
            base.deactivate();
            m_aoSortedJerseys = null;
            m_aoSortedIcons = null;

            // Names the save still lists but the working set no longer holds were seen during this
            // visit. For example, a save list {a, b, c} with a working set {c} drops a and b.
            List<string> aoToBeRemoved = Utils.copy(SaveManager.saveData.m_aoUnlocksToBeSeen).Except(m_aoUnlocksToBeSeen).ToList();
            foreach (string sName in aoToBeRemoved)
            {
                SaveManager.saveData.m_aoUnlocksToBeSeen.Remove(sName);
            }
            m_aoUnlocksToBeSeen.Clear();

            SaveManager.save();
        }

        private void setSelected()
        {
            m_oLastSelected = m_menuCanvas.GetLastSelected();
            if (m_oLastSelected != null && m_aoUnlockables.Count > 0)
            {
                int iIndex = m_aoButtons.IndexOf(m_oLastSelected.GetComponent<MuseumButton>());
                // Maps the slot back to the list: page 1, slot 4 with 15 buttons gives element 19.
                int iRealIndex = m_iCurrentPage * m_iCols * m_iRows + iIndex;
                Unlockable oUnlockable = m_aoUnlockables[iRealIndex];
                m_oDetailText.text = oUnlockable.getName();
                m_oHowToText.text = oUnlockable.getHowTo();

                // Every display is reset and the old details prefab destroyed before the panel is
                // rebuilt for this unlockable.
                m_oLocked.SetActive(!oUnlockable.m_bUnlocked);
                m_oUnlocked.gameObject.SetActive(false);
                m_oUnlockedExtras.gameObject.SetActive(false);
                m_oAvatar.gameObject.SetActive(false);

                if (m_oPrefabDetails != null)
				{
					GameObject.Destroy(m_oPrefabDetails);
					m_oPrefabDetails = null;
				}

				if (oUnlockable.m_bUnlocked)
                {

					// Mascot and superfan unlocks are shown on the avatar, moved to the UI layer
					// and playing a randomly numbered menuIdle animation.
					m_oAvatar.gameObject.SetActive(oUnlockable.m_eItem == eUnlockedItem.MASCOT || oUnlockable.m_eItem == eUnlockedItem.SUPERFAN);
					AvatarData oData = SceneSingleton<AvatarManager>.Instance.getAvatar(oUnlockable.m_sID);

					if (oUnlockable.m_eItem == eUnlockedItem.MASCOT || oUnlockable.m_eItem == eUnlockedItem.SUPERFAN)
					{
						m_oContent.gameObject.SetActive(true);
						UnityUtils.setLayerAllHierarchy(m_oAvatar.gameObject, LayerManager.ms_iLayerUI);
						m_oAvatar.SetAvatarData(oData, true, false, true);
                        Utils.play(m_oAvatar.GetComponentInChildren<Animator>(false), "menuIdle_0" + RandomUtils.rangeInt(0, 9).ToString());
                        // The first mascot or superfan selection after activate stays silent,
                        // which covers the one Refresh makes on entry. Later ones fire a
                        // TeamNarrationEvent for that avatar.
                        if (m_bCanNarrate)
                        {
                            m_bCanNarrate = false;
                        }
                        else
                        {
                            SignalBus.AbstractFire(new TeamNarrationEvent(oData.m_iAvatarUniqueId, true));
                        }
					}
					else
                    {
                        // Other unlocks show either a sprite (SLEEVE in the extras image, the rest
                        // in the main image) or an instance of their prefab under m_oPrefabParent.
                        // m_oContent is visible only in the prefab case.
                        if (oUnlockable.m_eItem == eUnlockedItem.SLEEVE)
                        {
                            m_oUnlockedExtras.gameObject.SetActive(oUnlockable.m_bIcoOrObj);
                        }
                        else
                        {
                            m_oUnlocked.gameObject.SetActive(oUnlockable.m_bIcoOrObj);
                        }
                        m_oContent.gameObject.SetActive(!oUnlockable.m_bIcoOrObj);

                        if (oUnlockable.m_bIcoOrObj)
                        {
                            
                            if (oUnlockable.m_eItem == eUnlockedItem.SLEEVE)
                            {
                                m_oUnlockedExtras.sprite = oUnlockable.getIcon();
                            } else
                            {
								m_oUnlocked.sprite = oUnlockable.getIcon();
							}
                            
                        }
                        else
                        {
                            m_oPrefabDetails = GameObject.Instantiate(oUnlockable.m_oGameObject, m_oPrefabParent.transform);
                        }
					}
                }
            }
        }
    }
}
