// Stand-in for the engine's Random: static random numbers backed by a single System.Random.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random s_Rng = new System.Random();

		// Integer range: min inclusive, max exclusive; returns min when max <= min.
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return s_Rng.Next(min, max);
		}

		// Float range: both ends inclusive.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// A float in [0, 1], both ends inclusive.
		public static float value
		{
			get
			{
				// Scale over 2^24 + 1 evenly spaced steps so that 1.0 is reachable.
				int n = s_Rng.Next(0, (1 << 24) + 1);
				return n / (float)(1 << 24);
			}
		}
	}
}
