/*
 * Lets the player fill a fixed number of competition team slots, held in m_aiTeamIds, where 0
 * marks an empty slot. setRequiredTeams sizes the slots and clears the item list, so the next
 * OnEnable rebuilds one template item per slot. OnEnable then recounts the filled slots and calls
 * updateScreen to lay out the items, the add button and the continue button. Update reads the
 * selected UI object and controller input to pick a random team, change a slot or remove one. The
 * random and remove paths write m_aiTeamIds and rerun OnEnable to redraw. The add and change paths
 * store the target slot, publish the taken ids as a filter and raise the AddTeam event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace bounce {
	//================================================================================
#region EditCompetitionTeamsUI
	public class EditCompetitionTeamsUI : MonoBehaviour {
		public GameObject m_oAddTeamButton;
		public GameObject m_oContinueButton;
		public Transform m_oItemsAnchor;
		public CompetitionTeamsUITemplateItem m_oTemplateItem;

		private int m_iRequiredTeamCount;
		/// <summary>
		/// Team id per slot, indexed like m_aoItems; every loop here treats 0 as an empty slot.
		/// </summary>
		[NonSerialized]
		public int[] m_aiTeamIds;
		private int m_iCurrentTeamCount;

		/// <summary>
		/// Slot the next team selection is for, or -1 for none; reset on every OnEnable and set by
		/// onAddTeam (first empty slot) or onChangeTeam (selected slot).
		/// </summary>
		private int iAddTeamAtIndex = -1;
		private List<CompetitionTeamsUITemplateItem> m_aoItems = new List<CompetitionTeamsUITemplateItem>();

		//================================================================================
		public void setRequiredTeams(int _iRequiredTeams) {
			m_iRequiredTeamCount = _iRequiredTeams;
			m_aiTeamIds = new int[m_iRequiredTeamCount];
			// Clearing the items makes the next OnEnable destroy and re-create them, so the item
			// count matches the new slot count.
			m_aoItems.Clear();
		}

		//================================================================================
		private void OnEnable() {
			// Items are built only once after each setRequiredTeams; later calls only recount and
			// redraw.
			if(m_aoItems.Count == 0) {
				//WARNING: Add team button is child of items anchor, this kill it too, so detach it before
				m_oAddTeamButton.transform.parent = null;
				UnityUtils.destroyAllChildrens(m_oItemsAnchor.gameObject);
				// The button is reattached before the items are created, so it sits ahead of them
				// until updateScreen moves it.
				m_oAddTeamButton.transform.parent = m_oItemsAnchor;
				for(int iTeam = 0; iTeam < m_iRequiredTeamCount; iTeam++) {
					m_aoItems.Add(Instantiate(m_oTemplateItem, m_oItemsAnchor));
				}
			}
			iAddTeamAtIndex = -1;

			// The count is rebuilt from non-zero ids, so it stays right after slots are cleared in
			// any order.
			m_iCurrentTeamCount = 0;
			for(int iTeam = 0; iTeam < m_iRequiredTeamCount; iTeam++) {
				if(m_aiTeamIds[iTeam] != 0) {
					m_iCurrentTeamCount++;
				}
			}

			updateScreen();
		}

		//================================================================================
		private void updateScreen() {
			bool bAddTeamPlaced = false;
			for(int iTeam = 0; iTeam < m_iRequiredTeamCount; iTeam++) {
				// Only the first empty slot is swapped for the add button; later empty slots still
				// get an item set up with id 0 and false as the last argument. Example: slots
				// {4,0,9} hide item 1 and move the add button to sibling index 1.
				if(m_aiTeamIds[iTeam] == 0 && !bAddTeamPlaced) {
					bAddTeamPlaced = true;
					m_aoItems[iTeam].gameObject.SetActive(false);
					m_oAddTeamButton.transform.SetSiblingIndex(iTeam);
				} else {
					BasketTeam oTeam = SceneSingleton<BasketTeamManager>.Instance.getTeam(m_aiTeamIds[iTeam]);
					m_aoItems[iTeam].m_iIndex = iTeam;
					m_aoItems[iTeam].setup(oTeam, false, m_aiTeamIds[iTeam] != 0);
					m_aoItems[iTeam].gameObject.SetActive(true);
				}
			}
			// Continue is shown only when every slot is filled, and the add button exactly when
			// one is not.
			m_oContinueButton.SetActive(m_iCurrentTeamCount >= m_iRequiredTeamCount);
			m_oAddTeamButton.SetActive(m_iCurrentTeamCount < m_iRequiredTeamCount);
		}

		//================================================================================
		private void setSelecTeamUITeamFilter() {
			List<int> aTeamFilter = new List<int>();
			// This collects every filled slot and passes the picked ids so the select screen can
			// filter them.
			for(int i = 0; i < m_iRequiredTeamCount; i++) {
				if(m_aiTeamIds[i] != 0) {
					aTeamFilter.Add(m_aiTeamIds[i]);
				}
			}
			SelectTeamUI.m_aoTeamFilter = aTeamFilter;
		}

		//================================================================================
		//Callbacks
		//================================================================================
		public void onAddTeam() {
			// IndexOf gives -1 when no slot is empty.
			iAddTeamAtIndex = Array.IndexOf(m_aiTeamIds, 0);
			setSelecTeamUITeamFilter();
			SceneSingleton<EventManager>.Instance.TriggerEvent("AddTeam");
		}

		//================================================================================
		private void onChangeTeam(CompetitionTeamsUITemplateItem oItem) {
			if(oItem == null) { return; }

			iAddTeamAtIndex = oItem.m_iIndex;
			setSelecTeamUITeamFilter();
			SceneSingleton<EventManager>.Instance.TriggerEvent("AddTeam");
		}

		//================================================================================
		private void onRemoveTeam(CompetitionTeamsUITemplateItem oItem) {
			if(oItem == null) { return; }

			// Only the id is cleared; OnEnable then recounts and redraws, and it keeps the
			// existing items because the list is not empty.
			m_aiTeamIds[oItem.m_iIndex] = 0;
			OnEnable();
		}

		//================================================================================
		private int getUnusedRandomTeamId() {
			// Every id already in a slot, including 0, is removed from the manager's id list;
			// Remove drops at most one match and ignores ids that are not present. Example: ids
			// {3,5,8} with slots {5,0} leave {3,8}, and Range(0,2) picks index 0 or 1.
			List<int> aUnusedTeamIDs = SceneSingleton<BasketTeamManager>.Instance.getTeamIds();
			foreach(int teamID in m_aiTeamIds) {
				aUnusedTeamIDs.Remove(teamID);
			}

			//Select random one
			if(aUnusedTeamIDs.Count == 0) {
				// 0 stands for "nothing left", the same value that marks an empty slot.
				return 0;
			}
			int iIndex = UnityEngine.Random.Range(0, aUnusedTeamIDs.Count);
			return aUnusedTeamIDs[iIndex];
		}

		//================================================================================
		private void onRandomTeam(CompetitionTeamsUITemplateItem oItem) {
			// With a team item selected, its slot is replaced; otherwise, for example on the add
			// button, the first empty slot is used. Example: with 4 required and slots {7,0,0,0},
			// slot 1 is filled.
			int iTargetIndex = (oItem != null) ? oItem.m_iIndex : Array.IndexOf(m_aiTeamIds, 0);
			int random = getUnusedRandomTeamId();
			//All used
			if(random == 0) {
				Debug.Log("WOT");
				return;
			}

			//Replace
			if(iTargetIndex >= 0 && iTargetIndex < m_iRequiredTeamCount) {
				m_aiTeamIds[iTargetIndex] = random;
			}
			//Add
			else if(m_iCurrentTeamCount < m_iRequiredTeamCount) {
				m_aiTeamIds[m_iCurrentTeamCount] = random;
				m_iCurrentTeamCount++;
			}

			OnEnable();
		}

		//================================================================================
		//Update
		//================================================================================
		private void Update() {
			// Back is always offered; the other hints depend on the selection, and any object
			// other than the two buttons gets the per-slot actions.
			MenuNavigation.Button oSettings = MenuNavigation.Button.Back;
			if(EventSystem.current.currentSelectedGameObject == m_oContinueButton) {
				oSettings |= MenuNavigation.Button.Continue;
			} else if(EventSystem.current.currentSelectedGameObject == m_oAddTeamButton) {
				oSettings |= MenuNavigation.Button.Continue;
				oSettings |= MenuNavigation.Button.Random;
			} else {
				oSettings |= MenuNavigation.Button.Change;
				oSettings |= MenuNavigation.Button.Random;
				oSettings |= MenuNavigation.Button.Delete;
			}
			SceneSingleton<MenuNavigation>.Instance.setButtons(oSettings);

			// The else-if chain runs at most one action per frame, each only while its hint is
			// visible, so the hints set above also gate the input; Random uses a repeating read,
			// so holding it keeps rerolling.
			if(SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionRepeating("UIRandom") && SceneSingleton<MenuNavigation>.Instance.getIsVisible(MenuNavigation.Button.Random)) {
				// A selection without a CompetitionTeamsUITemplateItem passes null, which
				// onRandomTeam turns into the first empty slot and the other two handlers ignore.
				onRandomTeam(EventSystem.current.currentSelectedGameObject.GetComponent<CompetitionTeamsUITemplateItem>());
			} else if(SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UISubmit") && SceneSingleton<MenuNavigation>.Instance.getIsVisible(MenuNavigation.Button.Change)) {
				onChangeTeam(EventSystem.current.currentSelectedGameObject.GetComponent<CompetitionTeamsUITemplateItem>());
			} else if(SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UIDelete") && SceneSingleton<MenuNavigation>.Instance.getIsVisible(MenuNavigation.Button.Delete)) {
				onRemoveTeam(EventSystem.current.currentSelectedGameObject.GetComponent<CompetitionTeamsUITemplateItem>());
			}
		}
	}
#endregion
}
