/*
 * Timed event that runs the base play step, then calls the gameplay manager singleton's period
 * start.
 */
using UnityEngine;

namespace bounce
{
	public class StartPeriod : TimedEvent
	{
		//--------------------------------------------------------------
		public override void play()
		{
			base.play();
			StateMachineSingleton<GameplayManager>.Instance.startPeriod();
		}
		//--------------------------------------------------------------
	}
}
