// Stand-in for Unity's message dispatch (headless): finds Awake/Start/Update/... and by-name methods by reflection, cached per type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		private const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		// methods of that name along the class chain, most derived first
		private static MethodInfo[] Find(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if(!s_cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				s_cache[type] = byName;
			}
			MethodInfo[] methods;
			if(!byName.TryGetValue(name, out methods))
			{
				List<MethodInfo> found = new List<MethodInfo>();
				for(Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach(MethodInfo m in t.GetMethods(FLAGS))
					{
						if(m.Name == name && !m.IsGenericMethodDefinition)
						{
							found.Add(m);
						}
					}
				}
				methods = found.ToArray();
				byName[name] = methods;
			}
			return methods;
		}

		private static MethodInfo FindParameterless(Type type, string name)
		{
			foreach(MethodInfo m in Find(type, name))
			{
				if(m.GetParameters().Length == 0)
				{
					return m;
				}
			}
			return null;
		}

		// A player-loop message (Awake, Start, Update, ...). An IEnumerator result runs as a coroutine, as Unity does for Start.
		internal static void Call(MonoBehaviour mb, string message)
		{
			MethodInfo method = FindParameterless(mb.GetType(), message);
			if(method != null)
			{
				Run(mb, method, null);
			}
		}

		// SendMessage: a one-argument method taking the value, else a parameterless one.
		internal static bool Send(MonoBehaviour mb, string methodName, object value)
		{
			MethodInfo parameterless = null;
			foreach(MethodInfo m in Find(mb.GetType(), methodName))
			{
				ParameterInfo[] parameters = m.GetParameters();
				if(parameters.Length == 1)
				{
					Type p = parameters[0].ParameterType;
					if(value == null ? !p.IsValueType : p.IsInstanceOfType(value))
					{
						Run(mb, m, new object[] { value });
						return true;
					}
				}
				else if(parameters.Length == 0 && parameterless == null)
				{
					parameterless = m;
				}
			}
			if(parameterless == null)
			{
				return false;
			}
			Run(mb, parameterless, null);
			return true;
		}

		// StartCoroutine(string): the parameterless method of that name returning IEnumerator
		internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string methodName)
		{
			foreach(MethodInfo m in Find(mb.GetType(), methodName))
			{
				if(m.GetParameters().Length == 0 && typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
				{
					return InvokeLogged(mb, m, null) as IEnumerator;
				}
			}
			return null;
		}

		// Invoke(name, delay): parameterless methods only
		internal static void CallByName(MonoBehaviour mb, string methodName)
		{
			MethodInfo method = FindParameterless(mb.GetType(), methodName);
			if(method == null)
			{
				Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			Run(mb, method, null);
		}

		// runs the method; an IEnumerator result runs as a coroutine
		private static void Run(MonoBehaviour mb, MethodInfo method, object[] args)
		{
			IEnumerator routine = InvokeLogged(mb, method, args) as IEnumerator;
			if(routine != null && mb)
			{
				mb.StartCoroutine(routine);
			}
		}

		// an exception is logged, as Unity does, and the caller goes on
		private static object InvokeLogged(MonoBehaviour mb, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(mb, args);
			}
			catch(TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, mb);
			}
			catch(Exception e)
			{
				Debug.LogException(e, mb);
			}
			return null;
		}
	}
}
