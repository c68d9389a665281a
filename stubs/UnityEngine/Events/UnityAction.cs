// Stand-in for Unity's UnityAction (headless).
namespace UnityEngine.Events
{
	public delegate void UnityAction();
}
