/*
 * Timed event that runs the base play step, then hands its configured crowd animation and delay
 * time to UVCrowds.
 */
using UnityEngine;

namespace bounce
{
	public class SetCrowdAnimation : TimedEvent
	{
		public UVCrowds.eAnimation m_iAnimation;
		public float m_fDelayTime;

		//--------------------------------------------------------------
		public override void play()
		{
			base.play();
			UVCrowds.SetAnimation(m_iAnimation, m_fDelayTime);
		}
		//--------------------------------------------------------------
	}
}
