// Stand-in for Unity's UnityEvent (headless): the listeners added at run time.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		private readonly List<UnityAction> m_listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_listeners.Add(call);
		}

		// each listener in turn; an exception is logged and the rest still run, as in Unity
		public void Invoke()
		{
			foreach(UnityAction listener in m_listeners.ToArray())
			{
				try
				{
					listener();
				}
				catch(Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
