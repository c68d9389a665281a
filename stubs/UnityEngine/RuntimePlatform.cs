// Stand-in for Unity's RuntimePlatform (headless): the players this game can run as.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		WebGLPlayer = 17
	}
}
