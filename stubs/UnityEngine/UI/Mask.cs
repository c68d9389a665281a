// Stand-in for Unity's UI Mask (headless).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Mask : UIBehaviour
	{
	}
}
