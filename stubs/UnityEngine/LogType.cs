// Stand-in for Unity's LogType (headless).
namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Warning,
		Log,
		Exception
	}
}
