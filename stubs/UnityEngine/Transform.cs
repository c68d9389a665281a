// Stand-in for Unity's Transform (headless): parent/children, sibling order, Find, plain position/scale values and a local rotation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized]
		internal Transform m_parent;
		[NonSerialized]
		internal List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		// world values are plain sums along the parent chain (no scale or rotation applied)
		public Vector3 position
		{
			get { return m_parent != null ? m_parent.position + localPosition : localPosition; }
			set { localPosition = m_parent != null ? value - m_parent.position : value; }
		}

		public Transform parent
		{
			get { return m_parent; }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while(t.m_parent != null)
				{
					t = t.m_parent;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if(newParent == m_parent)
			{
				return;
			}
			for(Transform t = newParent; t != null; t = t.m_parent)
			{
				if(t == this)
				{
					Debug.LogError("Cannot make a transform its own parent or child.");
					return;
				}
			}
			Vector3 worldPosition = position;
			bool wasActive = gameObject.activeInHierarchy;
			if(m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = newParent;
			if(newParent != null)
			{
				newParent.m_children.Add(this);
			}
			// Only the world position is kept. Unity also keeps world rotation and scale here,
			// which this stub leaves as they were.
			if(worldPositionStays)
			{
				position = worldPosition;
			}
			bool isActive = gameObject.activeInHierarchy;
			if(wasActive != isActive)
			{
				Lifecycle.OnHierarchyActiveChanged(gameObject, isActive);
			}
		}

		public int GetSiblingIndex()
		{
			return m_parent != null ? m_parent.m_children.IndexOf(this) : SceneRegistry.RootIndex(this);
		}

		public void SetSiblingIndex(int index)
		{
			// A transform with no parent is not moved here. Unity would reorder it among the
			// scene's root objects.
			if(m_parent == null)
			{
				return;
			}
			List<Transform> siblings = m_parent.m_children;
			siblings.Remove(this);
			siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		// the first child of that name; a path of names separated by '/' goes down through the children, as in Unity
		public Transform Find(string name)
		{
			Transform found = this;
			foreach(string part in name.Split('/'))
			{
				found = found != null ? found.m_children.Find(child => child.name == part) : null;
			}
			return found;
		}

		public void Rotate(Vector3 axis, float angle)
		{
			localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
		}

		public IEnumerator GetEnumerator()
		{
			return m_children.ToArray().GetEnumerator();
		}
	}
}
