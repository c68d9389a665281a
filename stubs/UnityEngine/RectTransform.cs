// Stand-in for Unity's RectTransform (headless): anchoredPosition and a fixed-size rect as plain values (no layout pass).
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		// the rect in local space: 100 x 100 around the centre, as nothing lays it out
		public Rect rect
		{
			get { return new Rect(-50f, -50f, 100f, 100f); }
		}
	}
}
