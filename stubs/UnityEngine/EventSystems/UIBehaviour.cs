// Stand-in for Unity's UIBehaviour (headless): base of the UI components.
namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}
}
