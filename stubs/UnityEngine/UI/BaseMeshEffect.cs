// Stand-in for Unity's UI BaseMeshEffect (headless): ModifyMesh is never called (no mesh is built).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}
}
