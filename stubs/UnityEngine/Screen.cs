// Stand-in for Unity's Screen (headless): a fixed-size virtual screen.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; } = 1280;
		public static int height { get; } = 720;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}
}
