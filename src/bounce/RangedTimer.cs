/*
 * Repeating timer with a random period. initialize resets the timer and draws the first period
 * from m_vRange. update, called once per frame, returns true each time the period elapses. It
 * keeps the leftover time and draws a new period.
 */
using UnityEngine;

namespace bounce
{
	[System.Serializable]
	public class RangedTimer
	{
		public Vector2 m_vRange;
		private float m_fTime;
		[HideInInspector]
		public float m_fTimer;

		//------------------------------------------------------------------
		public void initialize()
		{
			m_fTimer = 0.0f;
			m_fTime = RandomUtils.range(m_vRange);
		}
		//------------------------------------------------------------------
		public bool update()
		{
			m_fTimer += Time.deltaTime;

			if (m_fTimer > m_fTime)
			{
				// Subtracting instead of zeroing keeps the overshoot. A period of 2 reached at 2.3
				// starts the next period at 0.3.
				m_fTimer -= m_fTime;
				m_fTime = RandomUtils.range(m_vRange);
				return true;
			}

			return false;
		}
		//------------------------------------------------------------------	
	}
}
