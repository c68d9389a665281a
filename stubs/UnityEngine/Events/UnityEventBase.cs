// Stand-in for Unity's UnityEventBase (headless): the listener list of a UnityEvent (run-time listeners only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> m_listeners = new List<Delegate>();

		internal void Add(Delegate listener)
		{
			m_listeners.Add(listener);
		}

		internal void Remove(Delegate listener)
		{
			m_listeners.Remove(listener);
		}

		public void RemoveAllListeners()
		{
			m_listeners.Clear();
		}

		// each listener in turn; an exception is logged and the rest still run, as in Unity
		internal void InvokeAll(params object[] args)
		{
			foreach(Delegate listener in m_listeners.ToArray())
			{
				try
				{
					listener.DynamicInvoke(args);
				}
				catch(System.Reflection.TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
		}
	}
}
