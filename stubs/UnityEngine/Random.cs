// Stand-in for Unity's Random (headless): Unity's ranges (float max inclusive, int max exclusive).
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random s_random = new System.Random();

		public static float value
		{
			get { return (float)s_random.NextDouble(); }
		}

		public static float Range(float min, float max)
		{
			return min + (float)s_random.NextDouble() * (max - min);
		}

		public static int Range(int min, int max)
		{
			return max <= min ? min : s_random.Next(min, max);
		}
	}
}
