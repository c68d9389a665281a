// Stand-in for Unity's UI HorizontalLayoutGroup (headless).
namespace UnityEngine.UI
{
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}
}
