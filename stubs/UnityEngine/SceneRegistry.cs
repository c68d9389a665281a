// Stand-in for Unity's scene bookkeeping (headless): the live objects and behaviours, deferred destruction.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class SceneRegistry
	{
		private static readonly List<GameObject> s_objects = new List<GameObject>();
		private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		private static readonly List<Object> s_pendingDestroys = new List<Object>();

		internal static void Register(GameObject go)
		{
			if(!go.m_isTemplate)
			{
				s_objects.Add(go);
			}
		}

		internal static void Register(MonoBehaviour mb)
		{
			if(!mb.gameObject.m_isTemplate)
			{
				s_behaviours.Add(mb);
			}
		}

		internal static List<GameObject> LiveObjects()
		{
			return new List<GameObject>(s_objects);
		}

		internal static List<MonoBehaviour> LiveBehaviours()
		{
			return new List<MonoBehaviour>(s_behaviours);
		}

		internal static int RootIndex(Transform t)
		{
			int index = 0;
			foreach(GameObject go in s_objects)
			{
				if(go.transform == t)
				{
					return index;
				}
				if(go.transform.parent == null)
				{
					index++;
				}
			}
			return -1;
		}

		// Active objects only, as Unity's FindObject(s)OfType.
		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach(GameObject go in s_objects.ToArray())
			{
				if(!go.activeInHierarchy)
				{
					continue;
				}
				if(type.IsInstanceOfType(go))
				{
					yield return go;
					// A matching GameObject skips its components, so asking for Object yields
					// GameObjects only, whereas Unity's FindObjectsOfType also returns components.
					continue;
				}
				foreach(Component c in go.m_components.ToArray())
				{
					if(!c.m_destroyed && type.IsInstanceOfType(c))
					{
						yield return c;
					}
				}
			}
		}

		internal static void ScheduleDestroy(Object target)
		{
			if(target.m_destroyPending)
			{
				return;
			}
			target.m_destroyPending = true;
			s_pendingDestroys.Add(target);
		}

		// run at the end of each frame
		internal static void ProcessDestroys()
		{
			foreach(Object target in s_pendingDestroys.ToArray())
			{
				s_pendingDestroys.Remove(target);
				if(target)
				{
					DestroyNow(target);
				}
			}
		}

		internal static void DestroyNow(Object target)
		{
			GameObject go = target as GameObject;
			if(go != null)
			{
				List<GameObject> hierarchy = new List<GameObject>();
				CollectHierarchy(go, hierarchy);
				if(go.transform.parent != null)
				{
					go.transform.parent.m_children.Remove(go.transform);
					go.transform.m_parent = null;
				}
				foreach(GameObject member in hierarchy)
				{
					foreach(Component c in member.m_components.ToArray())
					{
						Lifecycle.DisableForDestroy(c);
					}
				}
				foreach(GameObject member in hierarchy)
				{
					foreach(Component c in member.m_components.ToArray())
					{
						Lifecycle.DestroyComponent(c);
					}
					member.m_destroyed = true;
					s_objects.Remove(member);
				}
				return;
			}
			Component component = target as Component;
			if(component != null)
			{
				Lifecycle.DisableForDestroy(component);
				Lifecycle.DestroyComponent(component);
				component.gameObject.m_components.Remove(component);
				return;
			}
			target.m_destroyed = true;
		}

		internal static void Unregister(MonoBehaviour mb)
		{
			s_behaviours.Remove(mb);
		}

		private static void CollectHierarchy(GameObject go, List<GameObject> result)
		{
			result.Add(go);
			foreach(Transform child in go.transform.m_children.ToArray())
			{
				CollectHierarchy(child.gameObject, result);
			}
		}

		// SceneManager.LoadScene: everything not marked DontDestroyOnLoad goes
		internal static void DestroySceneObjects()
		{
			foreach(GameObject go in s_objects.ToArray())
			{
				if(!go.m_destroyed && go.transform.parent == null && !go.m_dontDestroyOnLoad)
				{
					DestroyNow(go);
				}
			}
		}

		internal static void Clear()
		{
			// objects created while others are torn down (a manager used in OnDestroy) go in a later pass
			for(int pass = 0; pass < 10 && s_objects.Count > 0; pass++)
			{
				// newest first, so what was built on top of a manager goes before it
				GameObject[] all = s_objects.ToArray();
				for(int i = all.Length - 1; i >= 0; i--)
				{
					GameObject go = all[i];
					if(!go.m_destroyed && go.transform.parent == null)
					{
						DestroyNow(go);
					}
				}
			}
			foreach(GameObject go in s_objects)
			{
				go.m_destroyed = true;
				foreach(Component c in go.m_components)
				{
					c.m_destroyed = true;
				}
			}
			s_objects.Clear();
			s_behaviours.Clear();
			s_pendingDestroys.Clear();
		}
	}
}
