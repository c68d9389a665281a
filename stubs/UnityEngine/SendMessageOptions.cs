// Stand-in for Unity's SendMessageOptions (headless).
namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}
}
