// Stand-in for Unity's Object (headless): name, destroyed-equals-null, Instantiate (deep clone), Destroy, DontDestroyOnLoad, FindObjectOfType(s).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int s_nextInstanceId = 1;

		[NonSerialized]
		internal bool m_destroyed;
		[NonSerialized]
		internal bool m_destroyPending;
		[NonSerialized]
		internal int m_instanceId = s_nextInstanceId++;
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
			return m_instanceId;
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

		// Instantiate: a GameObject or Component is cloned with its whole hierarchy; other objects (assets) are shallow copies.
		public static Object Instantiate(Object original)
		{
			return Instantiate(original, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			if(IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject go = original as GameObject;
			Component component = original as Component;
			if(go == null && component != null)
			{
				go = component.gameObject;
			}
			if(go == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.m_instanceId = s_nextInstanceId++;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map;
			GameObject clone = PrefabCloner.Clone(go, parent, out map);
			clone.name = go.name + "(Clone)";
			PrefabCloner.Activate(clone);
			if(component != null)
			{
				return map[component];
			}
			return clone;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object result = Instantiate(original, null);
			Transform t = TransformOf(result);
			if(t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return result;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			Object result = Instantiate(original, parent);
			Transform t = TransformOf(result);
			if(t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return result;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		private static Transform TransformOf(Object o)
		{
			GameObject go = o as GameObject;
			if(go != null)
			{
				return go.transform;
			}
			Component c = o as Component;
			return c != null ? c.transform : null;
		}

		// Destroy: done at the end of the current frame (or after t simulated seconds).
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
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
			SceneRegistry.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if(IsNull(obj))
			{
				return;
			}
			SceneRegistry.DestroyNow(obj);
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
				go.transform.root.gameObject.m_dontDestroyOnLoad = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach(Object o in SceneRegistry.FindObjects(type, true))
			{
				return o;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> result = new List<T>();
			foreach(Object o in SceneRegistry.FindObjects(typeof(T), false))
			{
				result.Add((T)o);
			}
			return result.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(SceneRegistry.FindObjects(type, false)).ToArray();
		}
	}
}
