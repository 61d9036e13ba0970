// Stand-in for Unity's Random: one seeded generator; Range(int) excludes max, Range(float) and value include both ends.
namespace UnityEngine
{
	public static partial class Random
	{
		static System.Random rng = new System.Random();
		static int lastSeed;
		public static int seed { get { return lastSeed; } set { lastSeed = value; rng = new System.Random(value); } }
		/// <summary>A float in [0, 1], both ends included.</summary>
		public static float value => (float)(rng.Next(0x1000001) / (double)0x1000000);
		public static float Range(float min, float max) => min + (max - min) * value;
		/// <summary>An int in [min, max); min when they are equal; in (max, min] when max is smaller.</summary>
		public static int Range(int min, int max) => min == max ? min : min < max ? rng.Next(min, max) : rng.Next(max, min) + 1;
	}
}
