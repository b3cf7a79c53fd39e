/*
 * Fixed-period repeating timer. updateTimer adds the frame time and returns true once m_fTimer
 * exceeds m_fTime, keeping the excess. reset restarts from zero, and forceTime fills the timer so
 * the next update with nonzero frame time fires.
 */
using UnityEngine;

namespace bounce
{
	[System.Serializable]
	public class SimpleTimer
	{
		public float m_fTime = 1.0f;
		[HideInInspector]
		public float m_fTimer;

		//------------------------------------------------------------------
		public void reset()
		{
			m_fTimer = 0.0f;
		}
		//------------------------------------------------------------------
		public void forceTime()
		{
			m_fTimer = m_fTime;
		}
		//------------------------------------------------------------------
		public bool updateTimer()
		{
			m_fTimer += Time.deltaTime;

			if (m_fTimer > m_fTime)
			{
				// With m_fTime 1, a timer reaching 1.2 fires and carries 0.2 into the next period.
				m_fTimer -= m_fTime;
				return true;
			}

			return false;
		}
		//------------------------------------------------------------------	
	}
}
