// Stand-in for Unity's UI HorizontalOrVerticalLayoutGroup (headless).
namespace UnityEngine.UI
{
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}
}
