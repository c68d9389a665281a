// Stand-in for Unity's field serialization (headless): which fields Unity would serialize, and the placeholders/wiring a new component gets for them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class SerializedFields
	{
		private const int MAX_DEPTH = 6;
		private const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Dictionary<Type, List<FieldInfo>> s_cache = new Dictionary<Type, List<FieldInfo>>();
		private static int s_depth;

		internal static bool IsEngineType(Type type)
		{
			string ns = type.Namespace ?? "";
			return ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal);
		}

		// a field that holds an object's data: not static/readonly/const/[NonSerialized], not a delegate
		internal static bool IsData(FieldInfo field)
		{
			return !field.IsStatic && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false)
				&& !typeof(Delegate).IsAssignableFrom(field.FieldType);
		}

		// ... that Unity serializes: public or [SerializeField]
		private static bool IsSerialized(FieldInfo field)
		{
			return IsData(field) && (field.IsPublic || field.IsDefined(typeof(SerializeField), false));
		}

		// the project's serialized fields of a component type (engine base classes excluded)
		internal static List<FieldInfo> Of(Type type)
		{
			List<FieldInfo> fields;
			if(!s_cache.TryGetValue(type, out fields))
			{
				fields = new List<FieldInfo>();
				for(Type t = type; t != null && !IsEngineType(t); t = t.BaseType)
				{
					foreach(FieldInfo field in t.GetFields(FLAGS))
					{
						if(IsSerialized(field))
						{
							fields.Add(field);
						}
					}
				}
				s_cache[type] = fields;
			}
			return fields;
		}

		// Before Awake, as Unity deserializes a scene or prefab: fields named in data/prefabs.json get that wiring;
		// other null fields: object fields get a placeholder child; strings become "", lists/arrays empty, [Serializable] classes new.
		internal static void Fill(Component component)
		{
			if(s_depth >= MAX_DEPTH)
			{
				return;
			}
			s_depth++;
			try
			{
				foreach(FieldInfo field in Of(component.GetType()))
				{
					// wiring wins over a field initializer, as serialized data does in Unity
					List<string> wired = WiredValues(component.GetType(), field);
					if(wired == null && field.GetValue(component) != null)
					{
						continue;
					}
					object value = wired != null ? Wire(field, wired) : Placeholder(component, field);
					if(value != null)
					{
						field.SetValue(component, value);
					}
				}
			}
			finally
			{
				s_depth--;
			}
		}

		// the wiring named for the most derived type from the component's own up to the field's declaring type
		// (e.g. "FancyConfirmDialog.framePrefab": [] gives that dialog family no frame while other dialogs keep BaseDialog's)
		private static List<string> WiredValues(Type type, FieldInfo field)
		{
			for(Type t = type; t != null && t != field.DeclaringType; t = t.BaseType)
			{
				List<string> wired = PrefabManifest.FieldValues(t.Name, field.Name);
				if(wired != null)
				{
					return wired;
				}
			}
			return PrefabManifest.FieldValues(field.DeclaringType.Name, field.Name);
		}

		private static Type ElementType(Type type)
		{
			if(type.IsArray)
			{
				return type.GetElementType();
			}
			if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return type.GetGenericArguments()[0];
			}
			return null;
		}

		private static object Wire(FieldInfo field, List<string> names)
		{
			Type elementType = ElementType(field.FieldType);
			List<object> values = new List<object>();
			foreach(string name in names)
			{
				Object value = Resources.Load(name, elementType ?? field.FieldType);
				if(value == null)
				{
					Debug.LogError("data/prefabs.json: " + field.DeclaringType.Name + "." + field.Name + ": '" + name + "' is not a prefab or resource of type " + (elementType ?? field.FieldType).Name + ".");
				}
				values.Add(value);
			}
			if(elementType == null)
			{
				return values.Count > 0 ? values[0] : null;
			}
			return MakeCollection(field.FieldType, elementType, values);
		}

		private static object MakeCollection(Type collectionType, Type elementType, List<object> values)
		{
			if(collectionType.IsArray)
			{
				Array array = Array.CreateInstance(elementType, values.Count);
				for(int i = 0; i < values.Count; i++)
				{
					array.SetValue(values[i], i);
				}
				return array;
			}
			IList list = (IList)Activator.CreateInstance(collectionType);
			foreach(object value in values)
			{
				list.Add(value);
			}
			return list;
		}

		private static object Placeholder(Component owner, FieldInfo field)
		{
			Type type = field.FieldType;
			if(type == typeof(string))
			{
				return "";
			}
			if(ElementType(type) != null)
			{
				return MakeCollection(type, ElementType(type), new List<object>());
			}
			if(type == typeof(GameObject))
			{
				return CreateChild(owner, field.Name).gameObject;
			}
			if(typeof(Transform).IsAssignableFrom(type))
			{
				Transform child = CreateChild(owner, field.Name);
				if(type == typeof(RectTransform))
				{
					Lifecycle.EnsureRectTransform(child.gameObject);
				}
				return child.gameObject.transform;
			}
			if(typeof(Component).IsAssignableFrom(type))
			{
				if(type == owner.GetType())
				{
					return owner;
				}
				// a manager is the live singleton, not a copy under this object
				if(type.IsAbstract || MonoBehaviourSingletons.IsSingleton(type))
				{
					return null;
				}
				Transform child = CreateChild(owner, field.Name);
				return Lifecycle.AddComponent(child.gameObject, type);
			}
			// a [Serializable] class of the project or the engine (not a framework collection)
			if(type.IsClass && !type.IsAbstract && !type.IsGenericType && type.IsDefined(typeof(SerializableAttribute), false)
				&& !(type.Namespace ?? "").StartsWith("System", StringComparison.Ordinal) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				return Activator.CreateInstance(type);
			}
			return null;
		}

		private static Transform CreateChild(Component owner, string name)
		{
			GameObject parent = owner.gameObject;
			GameObject child = new GameObject(name, parent.m_isTemplate);
			if(parent.transform is RectTransform)
			{
				Lifecycle.EnsureRectTransform(child);
			}
			child.transform.m_parent = parent.transform;
			parent.transform.m_children.Add(child.transform);
			return child.transform;
		}
	}
}
