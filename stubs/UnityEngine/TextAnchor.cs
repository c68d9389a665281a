// Stand-in for Unity's TextAnchor (headless).
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		MiddleCenter = 4
	}
}
