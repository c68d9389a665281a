// Stand-in for Unity's Selectable (headless): interactable and the target graphic.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;

		public Graphic targetGraphic { get; set; }

		// the Image on this object, like Unity's Button.image
		public Image image
		{
			get { return targetGraphic as Image ?? GetComponent<Image>(); }
			set { targetGraphic = value; }
		}

		public virtual bool IsInteractable()
		{
			return interactable && isActiveAndEnabled;
		}
	}
}
