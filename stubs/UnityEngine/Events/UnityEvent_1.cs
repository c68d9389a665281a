// Stand-in for Unity's UnityEvent<T0> (headless).
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0) { InvokeAll(arg0); }
	}
}
