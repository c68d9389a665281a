// Stand-in for Unity's UI VerticalLayoutGroup (headless).
namespace UnityEngine.UI
{
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}
}
