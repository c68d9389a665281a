// Stand-in for Unity's GameObject (headless): components, active state, hierarchy searches, SendMessage, Find.
using System;
using System.Collections.Generic;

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
				// A destroyed object reads as inactive here, and SetActive below returns silently
				// for it, whereas Unity throws a MissingReferenceException when a destroyed
				// GameObject is used.
				if(m_destroyed || !m_activeSelf || m_isTemplate)
				{
					return false;
				}
				Transform parent = m_transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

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
			return Lifecycle.AddComponent(this, componentType);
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

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			Collect(false, false, true, result);
			return result.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			Collect(true, includeInactive, false, result);
			return result.Count > 0 ? result[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			Collect(true, includeInactive, true, result);
			return result.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for(Transform t = m_transform; t != null; t = t.parent)
			{
				if(t.gameObject.activeInHierarchy || t.gameObject.m_isTemplate)
				{
					Component c = t.gameObject.GetComponent(typeof(T));
					if(c != null)
					{
						return (T)(object)c;
					}
				}
			}
			return default(T);
		}

		// Depth-first, this object first, like Unity; inactive children are skipped unless includeInactive
		// (the object itself is searched when inactive only by the includeInactive/plain GetComponents forms).
		private void Collect<T>(bool children, bool includeInactive, bool all, List<T> result)
		{
			if(m_destroyed)
			{
				return;
			}
			if(!children || includeInactive || activeInHierarchy || m_isTemplate)
			{
				foreach(Component c in m_components)
				{
					if(!c.m_destroyed && c is T)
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
				child.gameObject.Collect(true, includeInactive, all, result);
				if(!all && result.Count > 0)
				{
					return;
				}
			}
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

		// the first active object of that name
		public static GameObject Find(string name)
		{
			foreach(GameObject go in SceneRegistry.LiveObjects())
			{
				// Only the name is compared, so a path such as "Parent/Child", which Unity's Find
				// resolves through the hierarchy, matches nothing unless an object has that
				// literal name.
				if(go.activeInHierarchy && go.name == name)
				{
					return go;
				}
			}
			return null;
		}
	}
}
