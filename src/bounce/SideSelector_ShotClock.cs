/*
 * Side selector over BasketMatchSettings.m_aiPossessionTimeInSeconds. The game mode chooses
 * whether it edits the quick match shot clock or the playoffs one: setup finds the stored value's
 * position in the table, and changeValue writes the table value back.
 */
namespace bounce
{
	public class SideSelector_ShotClock : SideSelectorPlus
	{
		private int[] m_aiValues;

		public override void setup(BasketMatchSettings _oSettings, eGameMode _eGameMode)
		{
			base.setup(_oSettings, _eGameMode);
			
			// Range of possible shot clock values
			m_iMaxIndexValue = BasketMatchSettings.m_aiPossessionTimeInSeconds.Length - 1;

			switch (_eGameMode)
			{
				case eGameMode.QUICK_MATCH:
					m_iValueIndex = System.Array.IndexOf(BasketMatchSettings.m_aiPossessionTimeInSeconds, m_oSettings.m_iMaxPossessionInSeconds);
					break;
				case eGameMode.PLAYOFFS:
					m_iValueIndex = System.Array.IndexOf(BasketMatchSettings.m_aiPossessionTimeInSeconds, m_oSettings.m_iMaxPossessionInSecondsPlayoffs);
					break;
			}

			setFormattedText();
			ToggleSelectionArrows();
		}

		public override void changeValue(bool _bNextOrPrevious)
		{
			base.changeValue(_bNextOrPrevious);
			
			switch(m_eGameMode)
			{
				case eGameMode.QUICK_MATCH:
					m_oSettings.m_iMaxPossessionInSeconds = BasketMatchSettings.m_aiPossessionTimeInSeconds[m_iValueIndex];
					break;
				case eGameMode.PLAYOFFS:
					m_oSettings.m_iMaxPossessionInSecondsPlayoffs = BasketMatchSettings.m_aiPossessionTimeInSeconds[m_iValueIndex];
					break;
			};
		}

		protected override void setFormattedText()
		{
			// The label always begins with "00:", so only the part after the colon depends on the
			// chosen value.
			m_oValueText.text = "00:" + BasketMatchSettings.getPossessionTime(m_iValueIndex).toString2();
		}
	}
}
