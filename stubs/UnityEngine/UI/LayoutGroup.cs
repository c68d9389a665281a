// Stand-in for Unity's UI LayoutGroup (headless): settings held as values (no layout pass).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
		public TextAnchor childAlignment { get; set; }
	}
}
