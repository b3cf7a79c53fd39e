/*
 * Side selector over BasketMatchSettings.m_aiPeriodLengthInSeconds. Depending on the game mode
 * given to setup, it edits either the quick match period length or the playoffs one. Modes other
 * than these two get no case in either switch, so setup and changeValue neither read nor write a
 * setting for them.
 */
using UnityEngine;

namespace bounce
{
	public class SideSelector_QuarterDuration : SideSelectorPlus
	{
		public override void setup(BasketMatchSettings _oSettings, eGameMode _eGameMode)
		{	
			base.setup(_oSettings, _eGameMode);
			
			m_iMaxIndexValue = BasketMatchSettings.m_aiPeriodLengthInSeconds.Length - 1;

			switch (_eGameMode)
			{
				case eGameMode.QUICK_MATCH:
					// The index is the current length's position in the table; if 180 sits at
					// position 1, the selector starts on index 1.
					m_iValueIndex = System.Array.IndexOf(BasketMatchSettings.m_aiPeriodLengthInSeconds, _oSettings.m_iPeriodLengthInSeconds);
					break;
				case eGameMode.PLAYOFFS:
					m_iValueIndex = System.Array.IndexOf(BasketMatchSettings.m_aiPeriodLengthInSeconds, _oSettings.m_iPeriodLengthInSecondsPlayoffs);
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
					m_oSettings.m_iPeriodLengthInSeconds = BasketMatchSettings.m_aiPeriodLengthInSeconds[m_iValueIndex];
					break;
				case eGameMode.PLAYOFFS:
					m_oSettings.m_iPeriodLengthInSecondsPlayoffs = BasketMatchSettings.m_aiPeriodLengthInSeconds[m_iValueIndex];
					break;
			};
		}

		protected override void setFormattedText()
		{
			// Example: 150 seconds gives 150 / 60 = 2 minutes and 150 − 120 = 30 seconds, shown as
			// "2:30"; 65 seconds shows as "1:05".
			int timeInSeconds = BasketMatchSettings.getTimeInSeconds(m_iValueIndex);

			// Convert time to minutes
			int time = timeInSeconds / 60;
			int seconds = timeInSeconds - time * 60;

			// Add a leading "0" to seconds in less than 10 seconds
			string secondsString = seconds.ToString("D2");

			// Write string
			m_oValueText.text = string.Format("{0}:{1}", time, secondsString);
		}
	}
}
