// Stand-in for Unity's Random: a generator with a fixed seed, so runs repeat.
namespace UnityEngine
{
	public sealed class Random
	{
		static System.Random rng = new System.Random(12345);

		// In [0, 1], both ends included.
		public static float value { get { return rng.Next(0x1000001) / (float)0x1000000; } }

		public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }

		// max is excluded; if max <= min, min is returned.
		public static int Range(int minInclusive, int maxExclusive)
		{
			return maxExclusive > minInclusive ? rng.Next(minInclusive, maxExclusive) : minInclusive;
		}
	}
}
