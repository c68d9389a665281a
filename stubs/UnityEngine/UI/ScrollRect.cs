// Stand-in for Unity's UI ScrollRect (headless): settings and normalized position held as values.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public float scrollSensitivity { get; set; } = 1f;
		public Scrollbar horizontalScrollbar { get; set; }
		public Scrollbar verticalScrollbar { get; set; }
		public Vector2 normalizedPosition { get; set; }

		public float horizontalNormalizedPosition
		{
			get { return normalizedPosition.x; }
			set { normalizedPosition = new Vector2(value, normalizedPosition.y); }
		}

		public float verticalNormalizedPosition
		{
			get { return normalizedPosition.y; }
			set { normalizedPosition = new Vector2(normalizedPosition.x, value); }
		}
	}
}
