/*
 * Lets the player toggle which party modifiers are banned, using PartyManager's element grid and
 * the saved ban list. enable must run first: it stores the team-select UI, shows the party
 * elements, caches their count and marks each element that is already in the saved ban list.
 * update is then called each frame. Submit toggles the ban on the current element, cancel hides
 * its description and hands control back to the team-select UI through closePanel, and the
 * directional actions move the cursor with wrap-around.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
	public class PartySettingsPanel : MonoBehaviour
	{	
		private TeamSelectUI_QuickMatch m_oTeamSelectUI;

		private int m_iCurrent = 0;
		private int m_iCount = 0;

		public void enable(TeamSelectUI_QuickMatch _oTeamSelectUI)
		{
			m_oTeamSelectUI = _oTeamSelectUI;
			SceneSingleton<PartyManager>.Instance.setVisible(true);
			m_iCurrent = 0;
			m_iCount = SceneSingleton<PartyManager>.Instance.getCount();

			// UI
			SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Back | MenuNavigation.Button.SelectWithA);

			// Highlight banned elements
			for (int i = 0; i < m_iCount; i++)
			{
				SceneSingleton<PartyManager>.Instance.setPartyModeBanned(i, SaveManager.saveData.m_aePartyModifiersBanned.Contains(SceneSingleton<PartyManager>.Instance.getPartyElement(i)));
			}
		}

		public void update()
		{
			if(SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UISubmit"))
			{
				bool isBlank = false;
				if(SaveManager.saveData.m_aePartyModifiersBanned.Contains(SceneSingleton<PartyManager>.Instance.getPartyElement(m_iCurrent)))
				{
					SaveManager.saveData.m_aePartyModifiersBanned.Remove(SceneSingleton<PartyManager>.Instance.getPartyElement(m_iCurrent));
				}
				else
				{
					// A ban is added only while fewer than count − 1 entries are saved; with 9
					// elements the ninth ban is refused, so one element stays playable.
					if(SaveManager.saveData.m_aePartyModifiersBanned.Count < m_iCount - 1)
					{
						SaveManager.saveData.m_aePartyModifiersBanned.Add(SceneSingleton<PartyManager>.Instance.getPartyElement(m_iCurrent));
						isBlank = true;
					}
				}

				// isBlank is true only when a ban was just added, so a removal or a refused add
				// clears the highlight.
				SceneSingleton<PartyManager>.Instance.setPartyModeBanned(m_iCurrent, isBlank);
				return;
			}
			else if(SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UICancel"))
			{
				SceneSingleton<PartyManager>.Instance.GetPartyElementUI(m_iCurrent).m_oDescriptionPanel.SetActive(false);
				closePanel();
				return;
			}
			// Navigate UI
			else if(SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UILeft"))
			{
				// Adding m_iCount before the modulo keeps the index non-negative: from 0 with 9
				// elements, (0 − 1 + 9) % 9 = 8.
				m_iCurrent = (m_iCurrent - 1 + m_iCount) % m_iCount;
			}
			else if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UIRight"))
			{
				m_iCurrent = (m_iCurrent + 1) % m_iCount;
			}
			else if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UIUp"))
			{
				// Up steps back by 4 from indices 0–3 and by 5 otherwise. With 9 elements, up from
				// 2 gives (2 − 4 + 9) % 9 = 7, and down from 7 gives (7 + 4) % 9 = 2.
				int my = (m_iCurrent < 4) ? 4 : 5;
				m_iCurrent = (m_iCurrent - my + m_iCount) % m_iCount;
			}
			else if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UIDown"))
			{
				int my = (m_iCurrent < 4) ? 5 : 4;
				m_iCurrent = (m_iCurrent + my) % m_iCount;
			}

			// Reached only after navigation or no input, because submit and cancel return early.
			SceneSingleton<PartyManager>.Instance.show(m_iCurrent, true);
		}

		private void closePanel()
		{
			SceneSingleton<PartyManager>.Instance.setVisible(false);

			// Update State
			m_oTeamSelectUI.closePartySettingsPanel();
		}
	}
}
