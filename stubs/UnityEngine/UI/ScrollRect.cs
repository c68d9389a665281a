// Stand-in for Unity's UI ScrollRect (headless): settings held as values.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public bool vertical { get; set; } = true;
		public float scrollSensitivity { get; set; } = 1f;
	}
}
