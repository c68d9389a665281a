// Stand-in for Unity's UIVertex (headless).
namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}
}
