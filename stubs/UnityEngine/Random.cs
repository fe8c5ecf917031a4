// Stand-in for UnityEngine.Random (the engine is not here): written from the game's callers.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random s_Random = new System.Random();

		// min inclusive, max exclusive; when max < min the result is in (max, min], and min when they are equal.
		public static int Range(int min, int max)
		{
			lock (s_Random)
			{
				if (min < max)
					return min + (int)(s_Random.NextDouble() * ((long)max - min));
				if (min > max)
					return min - (int)(s_Random.NextDouble() * ((long)min - max));
				return min;
			}
		}

		// A float between min and max.
		public static float Range(float min, float max)
		{
			float t;
			lock (s_Random)
				t = (float)s_Random.NextDouble();
			return min + (max - min) * t;
		}
	}
}
