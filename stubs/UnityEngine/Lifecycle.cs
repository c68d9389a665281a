// Stand-in for Unity's component lifecycle (headless): AddComponent, Awake/OnEnable/OnDisable/OnDestroy, active-state changes, Start before the first Update.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		internal static Component AddComponent(GameObject go, Type type)
		{
			if(type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: " + (type == null ? "null" : type.Name) + " is not a concrete Component type.");
				return null;
			}
			if(typeof(Transform).IsAssignableFrom(type))
			{
				if(type == typeof(RectTransform))
				{
					EnsureRectTransform(go);
				}
				return go.transform;
			}
			foreach(RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				// Only m_Type0 and m_Type1 are read, so a third type named in RequireComponent is
				// not added, though Unity's attribute can name three.
				foreach(Type required in new Type[] { require.m_Type0, require.m_Type1 })
				{
					if(required != null && go.GetComponent(required) == null)
					{
						AddComponent(go, required);
					}
				}
			}
			if(IsUIType(type))
			{
				EnsureRectTransform(go);
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			component.m_gameObject = go;
			go.m_components.Add(component);
			MonoBehaviour mb = component as MonoBehaviour;
			if(mb != null)
			{
				SceneRegistry.Register(mb);
			}
			SerializedFields.Fill(component);
			if(mb != null && go.activeInHierarchy && !mb.m_destroyed)
			{
				Wake(mb);
			}
			return component;
		}

		// UI components live on a RectTransform
		private static bool IsUIType(Type type)
		{
			string ns = type.Namespace ?? "";
			return ns == "UnityEngine.UI" || type == typeof(Canvas) || type == typeof(CanvasGroup);
		}

		internal static void EnsureRectTransform(GameObject go)
		{
			Transform old = go.transform;
			if(old is RectTransform)
			{
				return;
			}
			RectTransform rt = new RectTransform();
			rt.m_gameObject = go;
			rt.m_parent = old.m_parent;
			rt.localPosition = old.localPosition;
			rt.localRotation = old.localRotation;
			rt.localScale = old.localScale;
			if(old.m_parent != null)
			{
				int index = old.m_parent.m_children.IndexOf(old);
				old.m_parent.m_children[index] = rt;
			}
			foreach(Transform child in old.m_children)
			{
				child.m_parent = rt;
				rt.m_children.Add(child);
			}
			go.m_components[go.m_components.IndexOf(old)] = rt;
			go.m_transform = rt;
		}

		// Awake once, then OnEnable when enabled
		private static void Wake(MonoBehaviour mb)
		{
			if(!mb.m_awoken)
			{
				mb.m_awoken = true;
				Messages.Call(mb, "Awake");
			}
			if(mb && mb.m_enabled && !mb.m_onEnableCalled && mb.gameObject.activeInHierarchy)
			{
				mb.m_onEnableCalled = true;
				Messages.Call(mb, "OnEnable");
			}
		}

		private static void Sleep(MonoBehaviour mb)
		{
			if(mb.m_onEnableCalled)
			{
				mb.m_onEnableCalled = false;
				Messages.Call(mb, "OnDisable");
			}
		}

		internal static void OnHierarchyActiveChanged(GameObject go, bool active)
		{
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			CollectAffected(go, behaviours);
			foreach(MonoBehaviour mb in behaviours)
			{
				if(mb.m_destroyed)
				{
					continue;
				}
				if(active)
				{
					if(mb.gameObject.activeInHierarchy)
					{
						Wake(mb);
					}
				}
				else
				{
					Sleep(mb);
					Coroutines.StopAll(mb);
				}
			}
		}

		// the object and the children that follow its active state (children with activeSelf false keep theirs)
		private static void CollectAffected(GameObject go, List<MonoBehaviour> result)
		{
			foreach(Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if(mb != null)
				{
					result.Add(mb);
				}
			}
			foreach(Transform child in go.transform.m_children.ToArray())
			{
				if(child.gameObject.m_activeSelf)
				{
					CollectAffected(child.gameObject, result);
				}
			}
		}

		internal static void OnEnabledChanged(Behaviour behaviour)
		{
			MonoBehaviour mb = behaviour as MonoBehaviour;
			if(mb == null || mb.m_destroyed || !mb.gameObject.activeInHierarchy)
			{
				return;
			}
			if(mb.m_enabled)
			{
				Wake(mb);
			}
			else
			{
				Sleep(mb);
			}
		}

		internal static void DisableForDestroy(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if(mb != null && !mb.m_destroyed)
			{
				Sleep(mb);
			}
		}

		internal static void DestroyComponent(Component c)
		{
			if(c.m_destroyed)
			{
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if(mb != null)
			{
				Coroutines.StopAll(mb);
				Coroutines.CancelInvokes(mb);
				if(mb.m_awoken)
				{
					Messages.Call(mb, "OnDestroy");
				}
				SceneRegistry.Unregister(mb);
			}
			c.m_destroyed = true;
		}

		// Start for every live behaviour that has not had it, before its first Update
		internal static void RunStarts()
		{
			foreach(MonoBehaviour mb in SceneRegistry.LiveBehaviours())
			{
				if(!mb.m_started && mb.m_awoken && !mb.m_destroyed && mb.isActiveAndEnabled)
				{
					mb.m_started = true;
					Messages.Call(mb, "Start");
				}
			}
		}

		internal static void RunMessage(string message)
		{
			foreach(MonoBehaviour mb in SceneRegistry.LiveBehaviours())
			{
				if(mb.m_started && !mb.m_destroyed && mb.isActiveAndEnabled)
				{
					Messages.Call(mb, message);
				}
			}
		}
	}
}
