// Stand-in for Unity's UI GridLayoutGroup (headless): cell size, spacing and alignment held as values (no layout pass).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class GridLayoutGroup : UIBehaviour
	{
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }
		public TextAnchor childAlignment { get; set; }
	}
}
