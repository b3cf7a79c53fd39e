/*
 * Shows the two teams of one pending play-off pairing in two selectors with a versus icon, lets
 * the player step through the pairings, and hands back the chosen one. SetNextMatchUps takes a new
 * list, clamps the selected index and draws that pairing. ManageNextMatchSelector moves the index
 * with wrap-around. TryToGetNextMatchUp returns the selected pairing. SaveLastIndex must come
 * before SetNextMatchUps for the next list to reopen on the saved index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//================================================================================
namespace bounce {
	public class NextMatchSelector : MonoBehaviour {
		[SerializeField]
		SelectTeamElement [] m_oNextMatchSelectors;

		[SerializeField] Image m_oVersusMatchIcon;

		/// <summary>
		/// Index stored by SaveLastIndex; it is read back only while m_bRecoverLastPosition is set.
		/// </summary>
		int m_iLastIndexSelected = -1;

		List<PlayOffsMatchUp> m_oNextMatchUps;

		/// <summary>
		/// Index into m_oNextMatchUps of the pairing on show.
		/// </summary>
		int m_iSelectedHumaMatchIndex = 0;

		bool m_bRecoverLastPosition = false;

		BasketTeamManager m_oBasketTeamManager { get { return SceneSingleton<BasketTeamManager>.Instance; } }
		PlayOffsManager m_oPlayOffsManager { get { return SceneSingleton<PlayOffsManager>.Instance; } }
		PlayOffsTournament m_oTournament { get { return m_oPlayOffsManager.PlayingPlayOffsTournament; } }

		public void SaveLastIndex () { m_iLastIndexSelected = m_iSelectedHumaMatchIndex; m_bRecoverLastPosition = true; }
		
		public void SetNextMatchUps(List<PlayOffsMatchUp> oNextMatchUps)
		{
			//set the last team selected on the initial null position
			if (m_bRecoverLastPosition)
			{
				m_bRecoverLastPosition = false;
				m_iSelectedHumaMatchIndex = m_iLastIndexSelected;
            }
			
			m_oNextMatchUps = oNextMatchUps;

			// An out-of-range or unset index falls back to the last pairing, also when the
			// selectors are hidden below. For example, with 4 pairings an index of 6 becomes 3.
			if (m_oNextMatchUps.Count > 0 && (m_iSelectedHumaMatchIndex >= m_oNextMatchUps.Count || m_iSelectedHumaMatchIndex == -1))
			{
				m_iSelectedHumaMatchIndex = m_oNextMatchUps.Count - 1;
			}

			// Hidden when there are no pairings or in manual finals; the index is still kept, so
			// TryToGetNextMatchUp can return that pairing.
			if (m_oNextMatchUps.Count == 0 || (m_oTournament.m_bFinals && m_oTournament.m_ePlayOffsType == ePlayOffsType.MANUAL))
			{
				ActivateDeactivateTeamElements (false);
				return;
			}

			ActivateDeactivateTeamElements(true);

			PlayOffsMatchUp oPlayOffsMatchUp = m_oNextMatchUps[m_iSelectedHumaMatchIndex];

			// Selector 0 shows team A and selector 1 shows team B, each looked up by the Second
			// value of its pair.
			m_oNextMatchSelectors[0].setupTeamSelector(m_oBasketTeamManager.getTeam(oPlayOffsMatchUp.m_oPlayerAdata.Second), default(Vector3), false);
			m_oNextMatchSelectors[1].setupTeamSelector(m_oBasketTeamManager.getTeam(oPlayOffsMatchUp.m_oPlayerBdata.Second), default(Vector3), false);
		}

		public void ManageNextMatchSelector(bool bForward)
		{
			// The index is clamped first, so a stale index lands on a valid pairing before
			// stepping.
			if (m_oNextMatchUps != null && m_iSelectedHumaMatchIndex >= m_oNextMatchUps.Count)
			{
				m_iSelectedHumaMatchIndex = m_oNextMatchUps.Count - 1;
			}

			if(m_oNextMatchUps == null || m_oNextMatchUps.Count == 0)
			{
				ActivateDeactivateTeamElements(false);
				return;
            }

			// In finals the index and the teams on show stay as they are.
			if (m_oTournament.m_bFinals)
				return;



			ActivateDeactivateTeamElements(true);

			if (bForward)
			{
				m_iSelectedHumaMatchIndex = (m_iSelectedHumaMatchIndex + 1) % m_oNextMatchUps.Count;
			}
			else
			{
				// Adding Count before the modulo keeps the result non-negative; with 3 pairings,
				// index 0 stepping back gives (0-1+3)%3 = 2.
				m_iSelectedHumaMatchIndex = (m_iSelectedHumaMatchIndex - 1 + m_oNextMatchUps.Count) % m_oNextMatchUps.Count;
			}

			PlayOffsMatchUp oPlayOffsMatchUp = m_oNextMatchUps[m_iSelectedHumaMatchIndex];

			m_oNextMatchSelectors[0].setupTeamSelector(m_oBasketTeamManager.getTeam(oPlayOffsMatchUp.m_oPlayerAdata.Second), default(Vector3), false);
			m_oNextMatchSelectors[1].setupTeamSelector(m_oBasketTeamManager.getTeam(oPlayOffsMatchUp.m_oPlayerBdata.Second), default(Vector3), false);
		}

		public bool TryToGetNextMatchUp(out PlayOffsMatchUp oNextMatchUp)
		{
			oNextMatchUp = null;

			// With no pairings, only finals give a result, taken from the tournament's next human
			// match-up; otherwise the method returns false with null.
			if (m_oNextMatchUps == null || m_oNextMatchUps.Count == 0)
			{
				if (!m_oTournament.m_bFinals)
					return false;

				oNextMatchUp = m_oTournament.GetNextHumanMatchUp();
				return true;
            }

			oNextMatchUp = m_oNextMatchUps[m_iSelectedHumaMatchIndex];
			return true;
		}

		/// <summary>
		/// Both selectors and the icon always switch together.
		/// </summary>
		void ActivateDeactivateTeamElements(bool bActive)
		{
			m_oNextMatchSelectors[0].gameObject.SetActive(bActive);
			m_oNextMatchSelectors[1].gameObject.SetActive(bActive);
			m_oVersusMatchIcon.gameObject.SetActive(bActive);
		}
	}
}
