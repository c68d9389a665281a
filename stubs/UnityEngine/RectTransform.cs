// Stand-in for Unity's RectTransform (headless): rect, anchors, anchoredPosition and sizeDelta as plain values (no layout pass).
using System;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set
			{
				Vector2 offsetMax = this.offsetMax;
				sizeDelta = offsetMax - value;
				anchoredPosition = value + Vector2.Scale(sizeDelta, pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set
			{
				Vector2 offsetMin = this.offsetMin;
				sizeDelta = value - offsetMin;
				anchoredPosition = offsetMin + Vector2.Scale(sizeDelta, pivot);
			}
		}

		// the rect in local space; its size is sizeDelta (anchors are not stretched against a parent)
		public Rect rect
		{
			get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Vector2 s = sizeDelta;
			if(axis == Axis.Horizontal)
			{
				s.x = size;
			}
			else
			{
				s.y = size;
			}
			sizeDelta = s;
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			Vector3 p = position;
			fourCornersArray[0] = p + new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = p + new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = p + new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = p + new Vector3(r.xMax, r.yMin, 0f);
		}

		public enum Axis
		{
			Horizontal,
			Vertical
		}
	}
}
