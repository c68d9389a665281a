// Stand-in for Unity's DeviceType (headless).
namespace UnityEngine
{
	public enum DeviceType
	{
		Unknown,
		Handheld,
		Console,
		Desktop
	}
}
