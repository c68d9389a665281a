// Stand-in for Unity's Selectable (headless): interactable and the Image it tints.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;

		// the target Image: the one on this object
		public Image image
		{
			get { return GetComponent<Image>(); }
		}
	}
}
