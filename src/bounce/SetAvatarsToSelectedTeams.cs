/*
 * Timed event that, when played, calls MenuManager.setAvatarsToSelectedTeams after the base play
 * step.
 */
using UnityEngine;

namespace bounce
{
	public class SetAvatarsToSelectedTeams : TimedEvent
	{
		public override void play()
		{
			base.play();

			StateMachineSingleton<MenuManager>.Instance.setAvatarsToSelectedTeams();
		}
	}
}
