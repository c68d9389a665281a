// Stand-in for Unity's Coroutine (headless): a running IEnumerator chain owned by a MonoBehaviour.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal enum Wait
		{
			None,
			NextFrame,
			Seconds,
			EndOfFrame,
			Coroutine
		}

		internal MonoBehaviour m_owner;
		internal string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		// a finished coroutine resumes the ones waiting on it; a stopped or failed one does not
		internal readonly List<Coroutine> m_waiters = new List<Coroutine>();
		internal Wait m_wait;
		internal float m_resumeTime;
		internal int m_lastStepFrame;

		internal Coroutine()
		{
		}
	}
}
