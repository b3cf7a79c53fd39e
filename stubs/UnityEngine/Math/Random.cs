// Stand-in for UnityEngine.Random: the engine's global random numbers, backed by System.Random with a seed set through InitState.
using System;

namespace UnityEngine
{
	public static class Random
	{
		// A saved position in the sequence: the seed and how many numbers were drawn since.
		[Serializable]
		public struct State
		{
			internal int m_seed;
			internal long m_draws;
		}

		private static int s_seed = Environment.TickCount;
		private static long s_draws;
		private static System.Random s_random = new System.Random(s_seed);

		public static void InitState(int seed)
		{
			s_seed = seed;
			s_draws = 0;
			s_random = new System.Random(seed);
		}

		// Getting it does not disturb the sequence; setting it replays the sequence up to the saved position.
		public static State state
		{
			get { State s; s.m_seed = s_seed; s.m_draws = s_draws; return s; }
			set
			{
				InitState(value.m_seed);
				for (long i = 0; i < value.m_draws; i++) s_random.NextDouble();
				s_draws = value.m_draws;
			}
		}

		// Every number comes from one draw of this, so that a state can be replayed.
		private static double Next01()
		{
			s_draws++;
			return s_random.NextDouble();
		}

		// In [0, 1], both ends included (a double just under 1 rounds to 1f).
		public static float value { get { return (float)Next01(); } }

		// In [minInclusive, maxInclusive].
		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + (maxInclusive - minInclusive) * value;
		}

		// In [minInclusive, maxExclusive); min when they are equal; (max, min] when max is below min.
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive == maxExclusive) { Next01(); return minInclusive; }
			long span = (long)maxExclusive - minInclusive;
			long offset = (long)Math.Floor(Next01() * span);
			if (span > 0 && offset >= span) offset = span - 1;
			if (span < 0 && offset <= span) offset = span + 1;
			return (int)(minInclusive + offset);
		}

		// A point inside (or on) the sphere of radius 1, uniformly.
		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 dir = onUnitSphereD();
				float r = (float)Math.Cbrt(Next01());
				return dir * r;
			}
		}

		private static Vector3 onUnitSphereD()
		{
			double z = 2.0 * Next01() - 1.0;
			double phi = 2.0 * Math.PI * Next01();
			double rxy = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
			return new Vector3((float)(rxy * Math.Cos(phi)), (float)(rxy * Math.Sin(phi)), (float)z);
		}
	}
}
