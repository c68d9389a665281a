// Stand-in for Unity's UnityAction<T0> (headless).
namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);
}
