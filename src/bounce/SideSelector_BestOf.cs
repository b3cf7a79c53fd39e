/*
 * Side selector over GameCommon.BEST_OFS. setup always starts on the entry equal to 5, whatever
 * the settings held, and each change writes the chosen value to m_iBestOf and the label.
 */
using UnityEngine;

namespace bounce
{
	public class SideSelector_BestOf : SideSelectorPlus
	{
		public override void setup(BasketMatchSettings _oSettings, eGameMode _eGameMode)
		{
			base.setup(_oSettings, _eGameMode);

			// --- Quick Match
			m_iMaxIndexValue = GameCommon.BEST_OFS.Length - 1;
			m_iValueIndex = System.Array.IndexOf(GameCommon.BEST_OFS, 5);
			m_oSettings.m_iBestOf = GameCommon.BEST_OFS[m_iValueIndex];

			setFormattedText();
			ToggleSelectionArrows();
		}

		public override void changeValue(bool _bNextOrPrevious)
		{
			base.changeValue(_bNextOrPrevious);

			m_oSettings.m_iBestOf = GameCommon.BEST_OFS[m_iValueIndex];
		}

		protected override void setFormattedText()
		{
			m_oValueText.text = GameCommon.BEST_OFS[m_iValueIndex].ToString();
		}
	}
}
