// Stand-in for Unity's Canvas (headless): the root of a UI.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
	}
}
