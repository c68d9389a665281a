// Stand-in for Unity's KeyCode (headless): the keys the game uses.
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		Menu = 319
	}
}
