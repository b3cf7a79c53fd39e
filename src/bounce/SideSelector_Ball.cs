/*
 * Side selector that cycles through the ball models under m_oBallsParent. Only balls with no ID,
 * or with an ID in the saved unlock list, are offered. Only the selected ball's object is active.
 * A change stores the chosen ball's ID in the save, then either restyles the live game ball or
 * writes the index into the match settings, depending on m_bSetRealBallChanges. The save is
 * written when the component is disabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace bounce
{
	public class SideSelector_Ball : SideSelectorPlus
	{
		[SerializeField]
		private Transform m_oBallsParent;
		[SerializeField]
		private bool m_bSetRealBallChanges = true;

		private List<UnlockableAsset> m_aoBalls = null;
		private List<UnlockableAsset> m_aoBallsUnlocked = null;

		public override void setup(BasketMatchSettings _oSettings, bounce.eGameMode _eGameMode)
		{
			base.setup(_oSettings, _eGameMode);

			UnityUtils.setLayerAllHierarchy(m_oBallsParent.gameObject, LayerManager.ms_iLayerUI);

			// Passing true includes inactive children, which matters because all but one ball are
			// kept inactive.
			m_aoBalls = m_oBallsParent.GetComponentsInChildren<UnlockableAsset>(true).ToList<UnlockableAsset>();
			updateBalls();
		}

		public override void enable()
		{
			base.enable();

			// Filtering again on enable picks up balls unlocked since setup.
			updateBalls();
		}

		private void updateBalls()
		{
			m_aoBallsUnlocked = m_aoBalls.Where(oBall => (Utils.isNullOrEmpty(oBall.m_sID) || SaveManager.saveData.m_aoUnlockedUnlockables.Contains(oBall.m_sID))).ToList<UnlockableAsset>();

			m_iValueIndex = 0;
			// With no saved ball ID, the first unlocked ball is selected.
			if(!Utils.isNullOrEmpty(SaveManager.saveData.m_sBallId))
			{
				m_iValueIndex = m_aoBallsUnlocked.FindIndex((UnlockableAsset oBall) => { return oBall.m_sID.Equals(SaveManager.saveData.m_sBallId); });
			}

			m_iMaxIndexValue = m_aoBallsUnlocked.Count - 1;

			// Only activate the current 
			for(int i = 0; i < m_aoBallsUnlocked.Count; ++i)
			{
				m_aoBallsUnlocked[i].gameObject.SetActive(i == m_iValueIndex);
			}

			ToggleSelectionArrows();
		}

		public override void changeValue(bool _bNextOrPrevious)
		{
			base.changeValue(_bNextOrPrevious);

			for(int i = 0; i < m_aoBallsUnlocked.Count; ++i)
			{
				m_aoBallsUnlocked[i].gameObject.SetActive(i == m_iValueIndex);

				if (i == m_iValueIndex)
				{
					SaveManager.saveData.m_sBallId = m_aoBallsUnlocked[m_iValueIndex].m_sID;
				}
			}

			if(m_bSetRealBallChanges)
			{
				GameUtils.ms_oBall.setAppearance(SaveManager.saveData.m_sBallId);
 			}
			else
			{
				m_oSettings.m_iBallType = m_iValueIndex;
			}
		}

		protected override void setFormattedText()
		{
		}

		private void OnDisable()
		{
			SaveManager.save();
		}
	}
}
