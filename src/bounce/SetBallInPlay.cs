/*
 * Timed event that runs the base play step, then writes its serialized boolean into the gameplay
 * manager's BallInPlay property.
 */
using UnityEngine;

namespace bounce
{
	public class SetBallInPlay : TimedEvent
	{
		[SerializeField] private bool m_bValue;

		//--------------------------------------------------------------
		public override void play()
		{
			base.play();
			StateMachineSingleton<GameplayManager>.Instance.BallInPlay = m_bValue;
		}
		//--------------------------------------------------------------
	}
}
