// Stand-in for Unity's script lookup by name (headless): finds a Component type by its name in the loaded assemblies.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class TypeFinder
	{
		private static readonly Dictionary<string, Type> s_cache = new Dictionary<string, Type>();

		// full name first, then the plain class name; null when none
		internal static Type FindComponentType(string name)
		{
			Type found;
			if(s_cache.TryGetValue(name, out found))
			{
				return found;
			}
			Type byName = null;
			foreach(Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch(ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach(Type t in types)
				{
					if(t == null || !typeof(Component).IsAssignableFrom(t) || t.IsGenericTypeDefinition)
					{
						continue;
					}
					if(t.FullName == name)
					{
						found = t;
						break;
					}
					if(byName == null && t.Name == name)
					{
						byName = t;
					}
				}
				if(found != null)
				{
					break;
				}
			}
			found = found ?? byName;
			s_cache[name] = found;
			return found;
		}
	}
}
