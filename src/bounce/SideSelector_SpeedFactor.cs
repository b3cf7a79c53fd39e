/*
 * Side selector over GameCommon.SPEED_FACTORS. Its index is read from GameCommon's speed index and
 * written straight back there on every change, not into the match settings passed to setup. The
 * label prints the factor with print(2).
 */
using UnityUtils = bounce.UnityUtils;
using GameUtils = bounce.GameUtils;

namespace bounce
{
	public class SideSelector_SpeedFactor : SideSelectorPlus
	{
		public override void setup(BasketMatchSettings _oSettings, eGameMode _eGameMode)
		{
			base.setup(_oSettings, _eGameMode);

			// --- Any Mode
			m_iMaxIndexValue = GameCommon.SPEED_FACTORS.Length - 1;
			m_iValueIndex = SceneSingleton<GameCommon>.Instance.getSpeedIndex();

			setFormattedText();
			ToggleSelectionArrows();
		}

		public override void changeValue(bool _bNextOrPrevious)
		{
			base.changeValue (_bNextOrPrevious);

			SceneSingleton<GameCommon>.Instance.setSpeedIndex(m_iValueIndex);
		}

		protected override void setFormattedText()
		{
			m_oValueText.text = GameCommon.SPEED_FACTORS[m_iValueIndex].print(2);
		}
	}
}
