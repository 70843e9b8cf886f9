// Stand-in for the Unity engine's Random: pseudo-random numbers from System.Random, seedable with InitState.
using System;

namespace UnityEngine
{
	public static partial class Random
	{
		static System.Random s_Rng = new System.Random();

		public static void InitState(int seed)
		{
			s_Rng = new System.Random(seed);
		}

		// In [0, 1], both ends included.
		public static float value
		{
			get { return (float)(s_Rng.Next(0x1000001) / (double)0x1000000); }
		}

		// In [min, max], both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// In [min, max): max excluded; (max, min] when max is below min.
		public static int Range(int min, int max)
		{
			if (max > min) return (int)(min + s_Rng.NextInt64((long)max - min));
			if (max < min) return (int)(min - s_Rng.NextInt64((long)min - max));
			return min;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
	}
}
