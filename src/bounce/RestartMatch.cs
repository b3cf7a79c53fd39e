/*
 * Timed event that runs the base play step, then calls the gameplay manager singleton's match
 * restart.
 */
using UnityEngine;

namespace bounce
{
	public class RestartMatch : TimedEvent
	{
		//--------------------------------------------------------------
		public override void play()
		{
			base.play();
			StateMachineSingleton<GameplayManager>.Instance.restartMatch();
		}
		//--------------------------------------------------------------
	}
}
