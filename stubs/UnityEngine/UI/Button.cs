// Stand-in for Unity's UI Button (headless): onClick; a caller presses it with onClick.Invoke().
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Button : Selectable
	{
		// a copy made by Instantiate gets its own, with the persistent calls but without the run-time listeners, as in Unity
		private UnityEvent m_onClick = new UnityEvent();

		public UnityEvent onClick
		{
			get { return m_onClick; }
		}
	}
}
