// Stand-in for Unity's Graphic (headless): colour and rectTransform; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}
	}
}
