// Stand-in for Unity's GUIStyleState (headless).
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}
}
