/*
 * Holds weighted game object options. In the editor, OnValidate recomputes their probabilities
 * from the weights. At Awake, a lone entry with zero weight gets weight 1, but its probability is
 * not recomputed there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
	[System.Serializable]
	public class GameObjectSelector : MonoBehaviour
	{
		public List<GameObjectProbability> m_aoGameObjectProbabilities = new List<GameObjectProbability>();

		//------------------------------------------------------------------
		private void Awake()
		{
			if (m_aoGameObjectProbabilities.Count == 1 && m_aoGameObjectProbabilities[0].m_fWeight == 0.0f)
			{
				m_aoGameObjectProbabilities[0].m_fWeight = 1.0f;
			}
		}
		//------------------------------------------------------------------
		private void OnValidate()
		{
			m_aoGameObjectProbabilities.normalizeProbabilities();
		}
	}
}
