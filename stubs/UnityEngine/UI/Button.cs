// Stand-in for Unity's UI Button (headless): onClick; a caller presses it with onClick.Invoke().
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Button : Selectable
	{
		// a copy made by Instantiate gets its own, without the run-time listeners, as in Unity
		public UnityEvent onClick { get; } = new UnityEvent();
	}
}
