// Stand-in for Unity's Component (headless): gameObject, transform, name, GetComponent* forwarded to the GameObject.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized]
		internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject != null ? m_gameObject.transform : null; }
		}

		public override string name
		{
			get { return m_gameObject != null ? m_gameObject.name : base.name; }
			set
			{
				if(m_gameObject != null)
				{
					m_gameObject.name = value;
				}
				else
				{
					base.name = value;
				}
			}
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return m_gameObject.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return m_gameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return m_gameObject.GetComponents<T>();
		}

		public Component[] GetComponents(Type type)
		{
			return m_gameObject.GetComponents(type);
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return m_gameObject.GetComponentInChildren<T>(includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			return m_gameObject.GetComponentInChildren(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_gameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return m_gameObject.GetComponentsInChildren(type, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return m_gameObject.GetComponentInParent<T>();
		}

		public Component GetComponentInParent(Type type)
		{
			return m_gameObject.GetComponentInParent(type);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			return m_gameObject.GetComponentsInParent<T>(includeInactive);
		}

		public void SendMessage(string methodName)
		{
			m_gameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			m_gameObject.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			m_gameObject.SendMessage(methodName, value, options);
		}
	}
}
