/*
 * Timed event that, when played, shows or hides the in-game scoreboard according to m_bActive.
 */
using UnityEngine;

namespace bounce
{
	public class SetVisibilityScoreBoard : TimedEvent
	{
		public bool m_bActive = true;

		public override void play()
		{
			base.play();

			SceneSingleton<InGameUI>.Instance?.setScoreBoardVisibility( m_bActive );
		}
	}
}
