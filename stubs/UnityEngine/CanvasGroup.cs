// Stand-in for Unity's CanvasGroup (headless): alpha and interaction flags held as values.
namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
	}
}
