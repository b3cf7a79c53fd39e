/*
 * Holds a random value from m_vRange. recalculate draws it, and the implicit float conversion
 * reads the stored value without drawing again.
 */
using UnityEngine;

namespace bounce
{
	[System.Serializable]
	public class RangedValue
	{
		public Vector2 m_vRange;
		private float m_fValue;

		//------------------------------------------------------------------
		public float recalculate()
		{
			m_fValue = RandomUtils.range(m_vRange);
			return m_fValue;
		}
		//------------------------------------------------------------------
		public static implicit operator float(RangedValue _oRV)
		{
			return _oRV.m_fValue;
		}
	}
}
