// Stand-in for Unity's Graphic (headless): colour and rectTransform; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private Color m_color = Color.white;

		public virtual Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}
	}
}
