// Stand-in for UnityEngine.AnimationCurve and UnityEngine.Keyframe: a curve through keys with Hermite tangents, evaluated for real.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		private float m_time;
		private float m_value;
		private float m_inTangent;
		private float m_outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_time = time; m_value = value; m_inTangent = inTangent; m_outTangent = outTangent;
		}

		public float time { get { return m_time; } set { m_time = value; } }
		public float value { get { return m_value; } set { m_value = value; } }
		// Slopes (value per unit of time) arriving at and leaving the key.
		public float inTangent { get { return m_inTangent; } set { m_inTangent = value; } }
		public float outTangent { get { return m_outTangent; } set { m_outTangent = value; } }
	}

	[Serializable]
	public class AnimationCurve
	{
		private Keyframe[] m_keys;

		public AnimationCurve() : this(new Keyframe[0]) { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		// A copy of the keys, sorted by time.
		public Keyframe[] keys
		{
			get { return (Keyframe[])m_keys.Clone(); }
			set
			{
				m_keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length { get { return m_keys.Length; } }

		// Value at "time": Hermite interpolation between the surrounding keys, held at the first/last
		// key's value outside the keys' range; 0 with no keys. An infinite tangent makes a step.
		public float Evaluate(float time)
		{
			int n = m_keys.Length;
			if (n == 0) return 0f;
			if (time <= m_keys[0].time) return m_keys[0].value;
			if (time >= m_keys[n - 1].time) return m_keys[n - 1].value;
			int i = 0;
			while (i < n - 2 && time >= m_keys[i + 1].time) i++;
			Keyframe k0 = m_keys[i], k1 = m_keys[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float t = (time - k0.time) / dt;
			float t2 = t * t, t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}
	}
}
