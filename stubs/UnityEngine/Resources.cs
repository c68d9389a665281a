// Stand-in for Unity's Resources (headless): text assets from data/Resources, prefab templates (data/prefabs.json), blank art assets named after their path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly string[] TEXT_EXTENSIONS = { ".json", ".csv", ".txt" };

		private static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string name = Path.GetFileName(path);
			if(type.IsAssignableFrom(typeof(TextAsset)))
			{
				foreach(string extension in TEXT_EXTENSIONS)
				{
					string file = Path.Combine(DataFolder.path, "Resources", path + extension);
					if(File.Exists(file))
					{
						return new TextAsset(name, File.ReadAllBytes(file));
					}
				}
			}
			if(type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject template = Prefabs.Get(name);
				if(template != null)
				{
					if(type.IsAssignableFrom(typeof(GameObject)))
					{
						return template;
					}
					return template.GetComponent(type);
				}
			}
			// Any path gives a blank asset of such a type, made once per type and path and then
			// reused, whereas Unity returns null when nothing exists at the path.
			if(!type.IsAbstract && typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type)
				&& type != typeof(GameObject) && type != typeof(TextAsset) && type != typeof(Object) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				string key = type.FullName + ":" + path;
				Object asset;
				if(!s_assets.TryGetValue(key, out asset))
				{
					asset = (Object)Activator.CreateInstance(type);
					asset.name = name;
					s_assets[key] = asset;
				}
				return asset;
			}
			return null;
		}

		internal static void Clear()
		{
			s_assets.Clear();
		}
	}
}
