// Stand-in for Unity's UI GridLayoutGroup (headless): cell size and spacing held as values.
namespace UnityEngine.UI
{
	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }
	}
}
