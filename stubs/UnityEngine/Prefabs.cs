// Stand-in for Unity's prefab assets (headless): inert templates built from data/prefabs.json or the MonoBehaviour of the same name, cached by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Prefabs
	{
		private static readonly Dictionary<string, GameObject> s_templates = new Dictionary<string, GameObject>();

		internal static GameObject Get(string name)
		{
			GameObject template;
			if(s_templates.TryGetValue(name, out template))
			{
				return template;
			}
			List<Type> types = new List<Type>();
			List<string> componentNames = PrefabManifest.PrefabComponents(name);
			if(componentNames != null)
			{
				foreach(string componentName in componentNames)
				{
					Type type = TypeFinder.FindComponentType(componentName);
					if(type == null)
					{
						Debug.LogError("Prefab " + name + ": component type " + componentName + " not found.");
						continue;
					}
					types.Add(type);
				}
			}
			else
			{
				Type type = TypeFinder.FindComponentType(name);
				if(type == null || !typeof(MonoBehaviour).IsAssignableFrom(type) || type.IsAbstract || SerializedFields.IsEngineType(type))
				{
					return null;
				}
				types.Add(type);
			}
			template = new GameObject(name, true);
			Lifecycle.EnsureRectTransform(template);
			// cached before its components are built, so a field naming its own prefab gets this template
			s_templates[name] = template;
			foreach(Type type in types)
			{
				if(template.GetComponent(type) == null || typeof(Transform).IsAssignableFrom(type))
				{
					Lifecycle.AddComponent(template, type);
				}
			}
			return template;
		}

		internal static void Clear()
		{
			foreach(GameObject template in s_templates.Values)
			{
				template.m_destroyed = true;
			}
			s_templates.Clear();
		}
	}
}
