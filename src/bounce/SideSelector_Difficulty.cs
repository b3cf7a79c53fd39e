/*
 * Side selector over the AI difficulty tiers. The index is the tier itself, read from and written
 * to m_oSettings.m_iDifficulty, and the label shows the tier name from AIDifficultyManager.
 */
using UnityEngine;

namespace bounce
{
	public class SideSelector_Difficulty : SideSelectorPlus
	{
		public override void setup(BasketMatchSettings _oSettings, eGameMode _eGameMode)
		{
			base.setup(_oSettings, _eGameMode);

			m_iMaxIndexValue = AIDifficultyManager.Instance.DifficultyTiersCount - 1;
			m_iValueIndex = m_oSettings.m_iDifficulty;

			setFormattedText();
			ToggleSelectionArrows();
		}

		public override void changeValue(bool _bNextOrPrevious)
		{
			base.changeValue(_bNextOrPrevious);

			m_oSettings.m_iDifficulty = m_iValueIndex;
		}

		protected override void setFormattedText()
		{
			m_oValueText.text = AIDifficultyManager.Instance.getDifficultyTierName(m_iValueIndex);
		}
	}
}
