// Stand-in for Unity's MonoBehaviour (headless): coroutines, Invoke, by-name calls; messages are run by Player.
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Hands every coroutine and Invoke request to Coroutines; StartCoroutine by name finds its
	/// method through Messages first.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized]
		internal bool m_awoken;
		[NonSerialized]
		internal bool m_started;
		// OnEnable ran and OnDisable has not yet
		[NonSerialized]
		internal bool m_onEnableCalled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if(routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			return Coroutines.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			IEnumerator routine = Messages.CallForEnumerator(this, methodName);
			if(routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Coroutines.Start(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Coroutines.Stop(this, methodName);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Coroutines.Stop(routine);
		}

		public void StopAllCoroutines()
		{
			Coroutines.StopAll(this);
		}

		public void Invoke(string methodName, float time)
		{
			Coroutines.Invoke(this, methodName, time);
		}
	}
}
