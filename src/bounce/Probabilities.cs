/*
 * Weighted random choice over lists of entries. Each entry has a weight, and
 * normalizeProbabilities turns the weights into probabilities that sum to one. getRandom then
 * walks the running sum of those probabilities to pick an entry. The subclasses only add the
 * payload being chosen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
	//------------------------------------------------------------------
	[System.Serializable]
	public class AIOptionProbability : ProbabilityThing
	{
		public AIOption m_oAIOption;
		public Vector2 m_vAddedRandomScore;
		[NonSerialized]
		public float m_fAddedRandomScore;
	}
	[System.Serializable]
	public class AudioProbability : ProbabilityThing
	{
		public AudioClip m_oThing;
	}
	[System.Serializable]
	public class GameObjectProbability : ProbabilityThing
	{
		public GameObject m_oThing;
	}
	[System.Serializable]
	public class IntProbability : ProbabilityThing
	{
		public int m_oThing;
	}
	[System.Serializable]
	public class FloatProbability : ProbabilityThing
	{
		public int m_oThing;
	}
	[System.Serializable]
	public class ProbabilityThing
	{
		public float m_fProbability;
		public float m_fWeight = 1.0f;
	}
	//------------------------------------------------------------------
	public static class ProbabilityThingHelper
	{	
		public static T getRandom<T>(this List<T> _ao, float _fValueOffset = 0.0f, string _sSeed = null) where T : ProbabilityThing
		{
			// A seeded draw comes from RandomUtils, otherwise from Unity's global random. The
			// offset shifts the draw, and the clamp keeps it within 0..1.
			float fValue = (Utils.isNullOrEmpty(_sSeed) ? UnityEngine.Random.value : RandomUtils.value(_sSeed)) + _fValueOffset;
			fValue = Mathf.Clamp01(fValue);

			float fProbability = 0.0f;

			// Example: probabilities 0.2, 0.5, 0.3 and a value of 0.6. The running sum reaches 0.7
			// at the second entry, so that entry is returned. Null results from an empty list or
			// from probabilities summing below the value.
			for (int i = 0; i < _ao.Count; ++i)
			{
				fProbability += _ao[i].m_fProbability;

				if (fValue <= fProbability)
				{
					return _ao[i];
				}
			}
			return null;
		}
		//------------------------------------------------------------------
		public static void normalizeProbabilities<T>(this List<T> _ao) where T : ProbabilityThing
		{
			float fWeight = 0.0f;
			// A single entry is forced to weight 1, so it always ends with probability 1.
			if (_ao.Count == 1)
			{
				_ao[0].m_fWeight = 1.0f;
			}

			for (int i = 0; i < _ao.Count; ++i)
			{
				fWeight += _ao[i].m_fWeight;
			}
			// All-zero weights leave the existing probabilities untouched rather than dividing by
			// zero.
			if (fWeight == 0.0f)
			{
				return;
			}

			for (int i = 0; i < _ao.Count; ++i)
			{
				_ao[i].m_fProbability = _ao[i].m_fWeight / fWeight;
			}
		}
	}
	//------------------------------------------------------------------
}
