// Stand-in for Unity's Time (headless): simulated time that advances by Player.frameDelta per frame.
namespace UnityEngine
{
	public static class Time
	{
		private static float s_timeScale = 1f;

		// kept as double so long runs do not drift
		private static double s_time;
		private static double s_unscaledTime;

		public static float time { get { return (float)s_time; } }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return (float)s_unscaledTime; } }
		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float frameDelta)
		{
			frameCount++;
			unscaledDeltaTime = frameDelta;
			deltaTime = frameDelta * s_timeScale;
			s_time += deltaTime;
			s_unscaledTime += frameDelta;
		}

		internal static void Reset()
		{
			s_timeScale = 1f;
			s_time = 0.0;
			s_unscaledTime = 0.0;
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
			frameCount = 0;
		}
	}
}
