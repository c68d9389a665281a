// Stand-in for Unity's WaitForEndOfFrame (headless): resumes at the end of the current frame.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame
	{
	}
}
