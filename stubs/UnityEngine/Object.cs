// Stand-in for Unity's Object (headless): name, destroyed-equals-null, Instantiate (deep clone), Destroy, DontDestroyOnLoad, FindObjectOfType(s).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized]
		internal bool m_destroyed;
		[NonSerialized]
		internal bool m_destroyPending;
		[NonSerialized]
		private string m_name;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public override string ToString()
		{
			return (name ?? "") + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if(other != null && o == null)
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		private static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if(aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		// Instantiate: a GameObject is cloned with its whole hierarchy (the game instantiates only GameObjects).
		public static T Instantiate<T>(T original) where T : Object
		{
			if(IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			// An original that is not a GameObject throws InvalidCastException here, whereas Unity
			// also clones a component together with its GameObject and returns the copied
			// component.
			GameObject go = (GameObject)(Object)original;
			GameObject clone = PrefabCloner.Clone(go);
			clone.name = go.name + "(Clone)";
			PrefabCloner.Activate(clone);
			return (T)(Object)clone;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject clone = (GameObject)Instantiate(original);
			clone.transform.position = position;
			clone.transform.localRotation = rotation;
			return clone;
		}

		// Destroy: done at the end of the current frame.
		public static void Destroy(Object obj)
		{
			if(IsNull(obj))
			{
				return;
			}
			if(obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			SceneRegistry.ScheduleDestroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component component = target as Component;
			if(go == null && component != null)
			{
				go = component.gameObject;
			}
			if(go != null)
			{
				// A child target marks its root, so the whole tree survives scene loads, whereas
				// Unity applies DontDestroyOnLoad only to root objects and warns for others.
				go.transform.root.gameObject.m_dontDestroyOnLoad = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach(Object o in SceneRegistry.FindObjects(typeof(T)))
			{
				return (T)o;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> result = new List<T>();
			foreach(Object o in SceneRegistry.FindObjects(typeof(T)))
			{
				result.Add((T)o);
			}
			return result.ToArray();
		}
	}
}
