// Stand-in for Unity's Instantiate (headless): copies a GameObject hierarchy, its components and their serialized fields, re-pointing references (and the buttons' persistent calls) inside the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class PrefabCloner
	{
		private const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Dictionary<Type, List<FieldInfo>> s_cache = new Dictionary<Type, List<FieldInfo>>();

		// The copy is built inactive-in-effect (no Awake yet); Activate runs Awake/OnEnable afterwards.
		internal static GameObject Clone(GameObject source)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> components = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneObject(source, map, components);
			foreach(KeyValuePair<Component, Component> pair in components)
			{
				CopyFields(pair.Key, pair.Value, map);
			}
			return clone;
		}

		internal static void Activate(GameObject clone)
		{
			if(clone.activeInHierarchy)
			{
				Lifecycle.OnHierarchyActiveChanged(clone, true);
			}
		}

		private static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> components)
		{
			GameObject clone = new GameObject(source.name, false);
			clone.m_activeSelf = source.m_activeSelf;
			map[source] = clone;
			if(source.transform is RectTransform)
			{
				Lifecycle.EnsureRectTransform(clone);
			}
			map[source.transform] = clone.transform;
			components.Add(new KeyValuePair<Component, Component>(source.transform, clone.transform));
			foreach(Component c in source.m_components)
			{
				if(c is Transform || c.m_destroyed)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_gameObject = clone;
				Behaviour behaviour = c as Behaviour;
				if(behaviour != null)
				{
					((Behaviour)copy).m_enabled = behaviour.m_enabled;
				}
				clone.m_components.Add(copy);
				map[c] = copy;
				components.Add(new KeyValuePair<Component, Component>(c, copy));
				MonoBehaviour mb = copy as MonoBehaviour;
				if(mb != null)
				{
					SceneRegistry.Register(mb);
				}
			}
			foreach(Transform child in source.transform.m_children)
			{
				GameObject childClone = CloneObject(child.gameObject, map, components);
				childClone.transform.m_parent = clone.transform;
				clone.transform.m_children.Add(childClone.transform);
			}
			return clone;
		}

		// the project's fields when Unity would serialize them; the engine classes' data fields all
		private static List<FieldInfo> CopiedFields(Type type)
		{
			List<FieldInfo> fields;
			if(!s_cache.TryGetValue(type, out fields))
			{
				fields = new List<FieldInfo>(SerializedFields.Of(type));
				for(Type t = type; t != typeof(Object); t = t.BaseType)
				{
					if(SerializedFields.IsEngineType(t))
					{
						fields.AddRange(Array.FindAll(t.GetFields(FLAGS), SerializedFields.IsData));
					}
				}
				s_cache[type] = fields;
			}
			return fields;
		}

		private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
		{
			foreach(FieldInfo field in CopiedFields(source.GetType()))
			{
				field.SetValue(target, CopyValue(field.GetValue(source), map));
			}
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if(value == null)
			{
				return null;
			}
			Object o = value as Object;
			if(o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			UnityEvent unityEvent = value as UnityEvent;
			if(unityEvent != null)
			{
				UnityEvent copy = new UnityEvent();
				foreach(UnityEvent.PersistentCall call in unityEvent.m_persistentCalls)
				{
					copy.m_persistentCalls.Add(new UnityEvent.PersistentCall { target = (Object)CopyValue(call.target, map), method = call.method, arguments = call.arguments });
				}
				return copy;
			}
			Type type = value.GetType();
			Array array = value as Array;
			if(array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for(int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				}
				return copy;
			}
			if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach(object item in (IList)value)
				{
					copy.Add(CopyValue(item, map));
				}
				return copy;
			}
			// Instances of other classes are returned as they are, so a clone shares the object in
			// a serializable class field with its original, whereas Unity's Instantiate gives the
			// clone its own copy.
			return value;
		}
	}
}
