// Stand-in for Unity's immediate-mode GUI (headless): nothing is drawn (OnGUI is not called by the player loop).
namespace UnityEngine
{
	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style)
		{
		}
	}
}
