// Stand-in for Unity's GameObject (headless): components, active state, hierarchy searches, SendMessage, Find.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized]
		internal List<Component> m_components = new List<Component>();
		[NonSerialized]
		internal bool m_activeSelf = true;
		[NonSerialized]
		internal bool m_dontDestroyOnLoad;
		// a prefab template: not in the scene, never updated, only copied by Instantiate
		[NonSerialized]
		internal bool m_isTemplate;
		[NonSerialized]
		internal Transform m_transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach(Type type in components)
			{
				AddComponent(type);
			}
		}

		internal GameObject(string name, bool template)
		{
			this.name = name;
			m_isTemplate = template;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			SceneRegistry.Register(this);
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if(m_destroyed || !m_activeSelf || m_isTemplate)
				{
					return false;
				}
				Transform parent = m_transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public string tag { get; set; } = "Untagged";

		public void SetActive(bool value)
		{
			if(m_destroyed || m_activeSelf == value)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			m_activeSelf = value;
			bool isActive = activeInHierarchy;
			if(wasActive != isActive)
			{
				Lifecycle.OnHierarchyActiveChanged(this, isActive);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Lifecycle.AddComponent(this, componentType, true);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach(Component c in m_components)
			{
				if(!c.m_destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach(Component c in m_components)
			{
				if(!c.m_destroyed && c.GetType().Name == type)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			Collect(typeof(T), false, false, true, result);
			return result.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			Collect(type, false, false, true, result);
			return result.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			Collect(type, true, includeInactive, false, result);
			return result.Count > 0 ? result[0] : null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			Collect(typeof(T), true, includeInactive, true, result);
			return result.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> result = new List<Component>();
			Collect(type, true, includeInactive, true, result);
			return result.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			for(Transform t = m_transform; t != null; t = t.parent)
			{
				if(t.gameObject.activeInHierarchy || t.gameObject.m_isTemplate)
				{
					Component c = t.gameObject.GetComponent(type);
					if(c != null)
					{
						return c;
					}
				}
			}
			return null;
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> result = new List<T>();
			for(Transform t = m_transform; t != null; t = t.parent)
			{
				if(includeInactive || t.gameObject.activeInHierarchy || t.gameObject.m_isTemplate)
				{
					t.gameObject.Collect(typeof(T), false, true, true, result);
				}
			}
			return result.ToArray();
		}

		// Depth-first, this object first, like Unity; inactive children are skipped unless includeInactive
		// (the object itself is searched when inactive only by the includeInactive/plain GetComponents forms).
		private void Collect<T>(Type type, bool children, bool includeInactive, bool all, List<T> result)
		{
			if(m_destroyed)
			{
				return;
			}
			if(!children || includeInactive || activeInHierarchy || m_isTemplate || HasTemplateRoot())
			{
				foreach(Component c in m_components)
				{
					if(!c.m_destroyed && type.IsInstanceOfType(c))
					{
						result.Add((T)(object)c);
						if(!all)
						{
							return;
						}
					}
				}
			}
			if(!children)
			{
				return;
			}
			foreach(Transform child in m_transform.m_children.ToArray())
			{
				if(!includeInactive && !child.gameObject.m_activeSelf)
				{
					continue;
				}
				child.gameObject.Collect(type, true, includeInactive, all, result);
				if(!all && result.Count > 0)
				{
					return;
				}
			}
		}

		private bool HasTemplateRoot()
		{
			return m_transform.root.gameObject.m_isTemplate;
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			// inactive objects get no messages
			foreach(Component c in activeInHierarchy ? m_components.ToArray() : new Component[0])
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if(mb == null || mb.m_destroyed)
				{
					continue;
				}
				if(Messages.Send(mb, methodName, value))
				{
					received = true;
				}
			}
			if(!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public static GameObject Find(string name)
		{
			string path = name.TrimStart('/');
			string[] parts = path.Split('/');
			foreach(GameObject go in SceneRegistry.LiveObjects())
			{
				if(!go.activeInHierarchy || go.name != parts[parts.Length - 1])
				{
					continue;
				}
				if(parts.Length == 1)
				{
					return go;
				}
				Transform t = go.transform;
				bool match = true;
				for(int i = parts.Length - 2; i >= 0 && match; i--)
				{
					t = t.parent;
					match = t != null && t.name == parts[i];
				}
				if(match && (!name.StartsWith("/") || t.parent == null))
				{
					return go;
				}
			}
			return null;
		}
	}
}
