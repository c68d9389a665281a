// Stand-in for Unity's UI ContentSizeFitter (headless): fit modes held as values (no layout pass).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode
		{
			Unconstrained = 0,
			PreferredSize = 2
		}

		public FitMode horizontalFit { get; set; }
		public FitMode verticalFit { get; set; }
	}
}
