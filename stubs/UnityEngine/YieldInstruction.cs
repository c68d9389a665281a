// Stand-in for Unity's YieldInstruction (headless): base of the values a coroutine may yield.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
