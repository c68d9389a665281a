// Stand-in for Unity's coroutine and Invoke scheduler (headless): steps coroutines in the player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Coroutines
	{
		private class PendingInvoke
		{
			public MonoBehaviour owner;
			public string methodName;
			public float time;
		}

		private static readonly List<Coroutine> s_running = new List<Coroutine>();
		private static readonly List<PendingInvoke> s_invokes = new List<PendingInvoke>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if(!owner || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner ? owner.name : "null") + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_owner = owner;
			co.m_methodName = methodName;
			co.m_stack.Push(routine);
			s_running.Add(co);
			// Unity runs the first step inside StartCoroutine
			Step(co);
			return co;
		}

		private static void Step(Coroutine co)
		{
			co.m_wait = Coroutine.Wait.None;
			while(!co.m_done)
			{
				IEnumerator top = co.m_stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch(Exception e)
				{
					Debug.LogException(e, co.m_owner);
					End(co, false);
					return;
				}
				if(co.m_done)
				{
					return;
				}
				if(!moved)
				{
					co.m_stack.Pop();
					if(co.m_stack.Count == 0)
					{
						End(co, true);
						return;
					}
					continue;
				}
				object current = top.Current;
				co.m_lastStepFrame = Time.frameCount;
				if(current == null)
				{
					co.m_wait = Coroutine.Wait.NextFrame;
					return;
				}
				WaitForSeconds seconds = current as WaitForSeconds;
				if(seconds != null)
				{
					co.m_wait = Coroutine.Wait.Seconds;
					co.m_resumeTime = Time.time + seconds.m_Seconds;
					return;
				}
				if(current is WaitForEndOfFrame)
				{
					co.m_wait = Coroutine.Wait.EndOfFrame;
					return;
				}
				Coroutine other = current as Coroutine;
				if(other != null)
				{
					if(other.m_done)
					{
						continue;
					}
					co.m_wait = Coroutine.Wait.Coroutine;
					other.m_waiters.Add(co);
					return;
				}
				IEnumerator nested = current as IEnumerator;
				if(nested != null)
				{
					co.m_stack.Push(nested);
					continue;
				}
				// Any other yielded value resumes on the next frame here, whereas Unity makes
				// WaitForFixedUpdate wait for the physics step and makes an AsyncOperation wait
				// until it is done.
				co.m_wait = Coroutine.Wait.NextFrame;
				return;
			}
		}

		private static void End(Coroutine co, bool finished)
		{
			co.m_done = true;
			s_running.Remove(co);
			if(finished)
			{
				foreach(Coroutine waiter in co.m_waiters.ToArray())
				{
					if(!waiter.m_done && waiter.m_wait == Coroutine.Wait.Coroutine)
					{
						Step(waiter);
					}
				}
			}
			co.m_waiters.Clear();
		}

		private static bool OwnerAlive(Coroutine co)
		{
			if(!co.m_owner || !co.m_owner.gameObject.activeInHierarchy)
			{
				End(co, false);
				return false;
			}
			return true;
		}

		// after Update: coroutines waiting on null or time
		internal static void RunFrame()
		{
			foreach(Coroutine co in s_running.ToArray())
			{
				if(co.m_done || !OwnerAlive(co))
				{
					continue;
				}
				switch(co.m_wait)
				{
					case Coroutine.Wait.NextFrame:
						if(co.m_lastStepFrame < Time.frameCount)
						{
							Step(co);
						}
						break;
					case Coroutine.Wait.Seconds:
						if(co.m_lastStepFrame < Time.frameCount && Time.time >= co.m_resumeTime)
						{
							Step(co);
						}
						break;
				}
			}
		}

		internal static void RunEndOfFrame()
		{
			foreach(Coroutine co in s_running.ToArray())
			{
				if(!co.m_done && co.m_wait == Coroutine.Wait.EndOfFrame && OwnerAlive(co))
				{
					Step(co);
				}
			}
		}

		// by name: only coroutines started by that name, as in Unity
		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach(Coroutine co in s_running.ToArray())
			{
				if(co.m_owner == owner && co.m_methodName == methodName)
				{
					End(co, false);
				}
			}
		}

		internal static void Stop(Coroutine co)
		{
			if(co != null && !co.m_done)
			{
				End(co, false);
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach(Coroutine co in s_running.ToArray())
			{
				if(ReferenceEquals(co.m_owner, owner))
				{
					End(co, false);
				}
			}
		}

		internal static void Invoke(MonoBehaviour owner, string methodName, float delay)
		{
			s_invokes.Add(new PendingInvoke { owner = owner, methodName = methodName, time = Time.time + delay });
		}

		internal static void CancelInvokes(MonoBehaviour owner)
		{
			s_invokes.RemoveAll(i => ReferenceEquals(i.owner, owner));
		}

		internal static void RunInvokes()
		{
			foreach(PendingInvoke pending in s_invokes.ToArray())
			{
				if(pending.time > Time.time || !s_invokes.Remove(pending))
				{
					continue;
				}
				if(pending.owner)
				{
					Messages.CallByName(pending.owner, pending.methodName);
				}
			}
		}

		internal static void Clear()
		{
			s_running.Clear();
			s_invokes.Clear();
		}
	}
}
