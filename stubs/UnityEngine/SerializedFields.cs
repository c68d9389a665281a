// Stand-in for Unity's field serialization (headless): which fields Unity would serialize, and the placeholders/wiring a new component gets for them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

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
		// Then the values the prefab holds, the placeholders it nests inside another object, and its button bindings.
		internal static void Fill(Component component)
		{
			if(s_depth >= MAX_DEPTH)
			{
				return;
			}
			s_depth++;
			try
			{
				Type type = component.GetType();
				foreach(FieldInfo field in Of(type))
				{
					// wiring wins over a field initializer, as serialized data does in Unity
					JToken wired = Entry("fields", type, field);
					if(wired != null || field.GetValue(component) == null)
					{
						object value = wired != null ? Wire(field, wired.Type == JTokenType.Array ? wired.ToObject<List<string>>() : new List<string> { (string)wired }) : Placeholder(component, field);
						if(value != null)
						{
							field.SetValue(component, value);
						}
					}
					JToken held = Entry("values", type, field);
					if(held != null)
					{
						Hold(component, field, held);
					}
				}
				foreach(FieldInfo field in Of(type))
				{
					JToken parent = Entry("parents", type, field);
					Component placeholder = field.GetValue(component) as Component;
					GameObject go = placeholder != null ? placeholder.gameObject : field.GetValue(component) as GameObject;
					if(parent != null && go != null && go.transform.m_parent == component.transform)
					{
						component.transform.m_children.Remove(go.transform);
						Adopt(Resolve(component, (string)parent), go);
					}
				}
				Bind(component);
			}
			finally
			{
				s_depth--;
			}
		}

		// the entry of a section for the most derived type from the component's own up to the field's declaring type
		// (e.g. "FancyConfirmDialog.framePrefab": [] gives that dialog family no frame while other dialogs keep BaseDialog's)
		private static JToken Entry(string section, Type type, FieldInfo field)
		{
			for(Type t = type; t != null; t = t.BaseType)
			{
				JToken entry = PrefabManifest.FieldEntry(section, t.Name, field.Name);
				if(entry != null || t == field.DeclaringType)
				{
					return entry;
				}
			}
			return null;
		}

		// a value the prefab holds: the field's own, or the members of the object the field holds
		private static void Hold(Component component, FieldInfo field, JToken held)
		{
			object target = field.GetValue(component);
			if(held.Type != JTokenType.Object || target == null || !(target is Object))
			{
				field.SetValue(component, held.ToObject(field.FieldType));
				return;
			}
			foreach(KeyValuePair<string, JToken> member in (JObject)held)
			{
				PropertyInfo property = target.GetType().GetProperty(member.Key);
				if(property == null)
				{
					Debug.LogError("data/prefabs.json: " + target.GetType().Name + " has no " + member.Key + ".");
					continue;
				}
				Type memberType = property.PropertyType;
				property.SetValue(target, typeof(Object).IsAssignableFrom(memberType) ? Resources.Load((string)member.Value, memberType) : member.Value.ToObject(memberType));
			}
			// an AudioSource that plays on awake starts as its object wakes
			AudioSource source = target as AudioSource;
			if(source != null && source.playOnAwake && source.isActiveAndEnabled)
			{
				source.Play();
			}
		}

		// the object at a path from the component's object (see PrefabManifest), made when missing
		private static GameObject Resolve(Component owner, string path)
		{
			GameObject go = owner.gameObject;
			foreach(string part in path.Split('/'))
			{
				FieldInfo field = go == owner.gameObject ? Of(owner.GetType()).Find(f => f.Name == part) : null;
				object value = field != null ? field.GetValue(owner) : null;
				if(value is Component)
				{
					go = ((Component)value).gameObject;
				}
				else if(value is GameObject)
				{
					go = (GameObject)value;
				}
				else if(part != ".")
				{
					Transform child = go.transform.Find(part);
					go = child != null ? child.gameObject : CreateChild(go, part).gameObject;
				}
			}
			return go;
		}

		// the prefab's buttons: each calls methods of the component, as persistent listeners of its onClick;
		// a field that the prefab leaves empty (wired to []) holds no button to bind
		private static void Bind(Component component)
		{
			for(Type type = component.GetType(); !IsEngineType(type); type = type.BaseType)
			{
				JObject bindings = PrefabManifest.Bindings(type.Name);
				if(bindings == null)
				{
					continue;
				}
				foreach(KeyValuePair<string, JToken> binding in bindings)
				{
					FieldInfo field = Of(component.GetType()).Find(f => f.Name == binding.Key.Split('/')[0]);
					if(field != null && field.GetValue(component) == null)
					{
						continue;
					}
					GameObject go = Resolve(component, binding.Key);
					Button button = go.GetComponent<Button>() ?? (Button)Lifecycle.AddComponent(go, typeof(Button));
					foreach(string call in binding.Value.ToObject<List<string>>())
					{
						string[] parts = call.TrimEnd(')').Split('(');
						MethodInfo method = Array.Find(component.GetType().GetMethods(), m => m.Name == parts[0] && m.GetParameters().Length == parts.Length - 1);
						if(method == null)
						{
							Debug.LogError("data/prefabs.json: " + type.Name + " has no method " + call + ".");
							continue;
						}
						object[] arguments = parts.Length > 1 ? new object[] { Convert.ChangeType(parts[1], method.GetParameters()[0].ParameterType) } : null;
						button.onClick.m_persistentCalls.Add(new UnityEvent.PersistentCall { target = component, method = method, arguments = arguments });
					}
				}
			}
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
				return CreateChild(owner.gameObject, field.Name).gameObject;
			}
			if(typeof(Transform).IsAssignableFrom(type))
			{
				Transform child = CreateChild(owner.gameObject, field.Name);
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
				Transform child = CreateChild(owner.gameObject, field.Name);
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

		private static Transform CreateChild(GameObject parent, string name)
		{
			GameObject child = new GameObject(name, parent.m_isTemplate);
			Adopt(parent, child);
			return child.transform;
		}

		private static void Adopt(GameObject parent, GameObject child)
		{
			if(parent.transform is RectTransform)
			{
				Lifecycle.EnsureRectTransform(child);
			}
			child.transform.m_parent = parent.transform;
			parent.transform.m_children.Add(child.transform);
		}
	}
}
