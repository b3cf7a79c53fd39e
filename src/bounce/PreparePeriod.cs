/*
 * Timed event that runs the base play step, then calls the gameplay manager singleton's period
 * preparation.
 */
using UnityEngine;

namespace bounce
{
	public class PreparePeriod : TimedEvent
	{
		//--------------------------------------------------------------
		public override void play()
		{
			base.play();
			StateMachineSingleton<GameplayManager>.Instance.preparePeriod();
		}
		//--------------------------------------------------------------
	}
}
