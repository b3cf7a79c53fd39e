/*
 * Timed event that runs the base play step, then calls the gameplay manager singleton's mode
 * initialization.
 */
using UnityEngine;

namespace bounce
{
	public class InitializeMode : TimedEvent
	{
		//--------------------------------------------------------------
		public override void play()
		{
			base.play();
			StateMachineSingleton<GameplayManager>.Instance.initializeMode();
		}
		//--------------------------------------------------------------
	}
}
