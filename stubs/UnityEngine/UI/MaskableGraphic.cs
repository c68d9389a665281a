// Stand-in for Unity's MaskableGraphic (headless).
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
	}
}
