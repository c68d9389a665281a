// Stand-in for Unity's Selectable (headless): interactable and the Image it tints.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		private Image m_image;

		public bool interactable { get; set; } = true;

		// the target Image, by default the one on this object
		public Image image
		{
			get { return m_image != null ? m_image : GetComponent<Image>(); }
			set { m_image = value; }
		}
	}
}
