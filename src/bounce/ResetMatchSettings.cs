/*
 * Timed event that resets the party-mode and practice settings, places the ball hidden at (0, 0.2,
 * 0) with the saved ball appearance, and applies the saved favorite team to the court.
 */
using UnityEngine;

namespace bounce
{
	public class ResetMatchSettings : TimedEvent
	{
		public override void play()
		{
			base.play ();

			// Set match settings to defaults
			GameCommon.Instance.resetPartyMode();
			GameCommon.Instance.resetPractice();

			// Assign default ball and position
			GameUtils.ms_oBall.transform.position = new Vector3(0f, 0.2f, 0f);
			GameUtils.ms_oBall.setAppearance(SaveManager.saveData.m_sBallId);
			GameUtils.ms_oBall.gameObject.SetActive(false);

			CourtManager.Instance.setTeam(BasketTeamManager.Instance.getTeam(SaveManager.saveData.m_iFavoriteTeam), true);
		}
	}
}
