// Stand-in for Unity's UnityEvent (headless): the persistent calls a prefab binds (data/prefabs.json), then the listeners added at run time.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		// a persistent call: a method of an object of the prefab, with its argument when it takes one
		internal class PersistentCall
		{
			internal Object target;
			internal MethodInfo method;
			internal object[] arguments;
		}

		// kept by Instantiate, which points each target at the copy's object
		internal readonly List<PersistentCall> m_persistentCalls = new List<PersistentCall>();
		private readonly List<UnityAction> m_listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_listeners.Add(call);
		}

		// the persistent calls, then each listener in turn; an exception is logged and the rest still run, as in Unity
		public void Invoke()
		{
			List<Action> calls = new List<Action>();
			foreach(PersistentCall persistent in m_persistentCalls)
			{
				if(persistent.target)
				{
					calls.Add(() => persistent.method.Invoke(persistent.target, persistent.arguments));
				}
			}
			foreach(UnityAction listener in m_listeners)
			{
				calls.Add(new Action(listener));
			}
			foreach(Action call in calls)
			{
				try
				{
					call();
				}
				catch(TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
				}
				catch(Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
