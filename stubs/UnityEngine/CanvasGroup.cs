// Stand-in for Unity's CanvasGroup (headless): alpha held as a value.
namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}
}
