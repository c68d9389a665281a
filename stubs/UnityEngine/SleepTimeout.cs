// Stand-in for Unity's SleepTimeout (headless).
namespace UnityEngine
{
	public sealed class SleepTimeout
	{
		public const int SystemSetting = -2;
	}
}
