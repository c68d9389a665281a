// Stand-in for Unity's LogType (headless).
namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}
}
