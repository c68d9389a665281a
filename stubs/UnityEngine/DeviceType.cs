// Stand-in for Unity's DeviceType (headless).
namespace UnityEngine
{
	public enum DeviceType
	{
		Handheld = 1,
		Desktop = 3
	}
}
