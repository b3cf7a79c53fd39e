/*
 * Maps a float to an item: getItem scans thresholds in order and returns the item paired with the
 * first threshold not below the value, or null if none qualifies.
 */
using UnityEngine;

namespace bounce
{
	[System.Serializable]
	public class ArrayWithThresholds<T> where T : class
	{
		public T[] m_aoItems;
		public float[] m_afThresholds;

		//------------------------------------------------------------------
		public T getItem(float _fValue)
		{
			for (int i = 0; i < m_afThresholds.Length; ++i)
			{
				if (_fValue <= m_afThresholds[i] && m_aoItems.hasIndex(i))
				{
					return m_aoItems[i];
				}
			}

			return null;
		}
	}

	[System.Serializable]
	public class ParticlesWithThresholds : ArrayWithThresholds<ParticleSystem> {}
}
