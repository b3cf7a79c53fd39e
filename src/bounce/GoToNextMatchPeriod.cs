/*
 * Timed event that runs the base play step, then calls the gameplay manager singleton's
 * next-match-period step.
 */
using UnityEngine;

namespace bounce
{
	public class GoToNextMatchPeriod : TimedEvent
	{
		//--------------------------------------------------------------
		public override void play()
		{
			base.play();
			StateMachineSingleton<GameplayManager>.Instance.gotoNextMatchPeriod();
		}
		//--------------------------------------------------------------
	}
}
