// Stand-in for Unity's serialized prefab/asset references (headless): reads data/prefabs.json.
// Format: { "fields": { "<DeclaringType or a subclass (most derived wins)>.<field>": "<prefab name or Resources path>" | ["<name>", ...] },
//           "prefabs": { "<prefab name>": ["<ComponentType>", ...] },
//           "art": { "<Resources folder>": "Sprite" | "AudioClip" } }
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	internal static class PrefabManifest
	{
		private static JObject s_json;

		private static JObject Json
		{
			get
			{
				if(s_json == null)
				{
					string file = Path.Combine(DataFolder.path, "prefabs.json");
					try
					{
						s_json = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
					}
					catch(Exception e)
					{
						Debug.LogError("Cannot read " + file + ": " + e.Message);
						s_json = new JObject();
					}
				}
				return s_json;
			}
		}

		// the names a serialized field is wired to, or null
		internal static List<string> FieldValues(string declaringType, string fieldName)
		{
			JObject fields = Json["fields"] as JObject;
			JToken value = fields != null ? fields[declaringType + "." + fieldName] : null;
			if(value == null)
			{
				return null;
			}
			List<string> result = new List<string>();
			if(value.Type == JTokenType.Array)
			{
				foreach(JToken item in value)
				{
					result.Add((string)item);
				}
			}
			else
			{
				result.Add((string)value);
			}
			return result;
		}

		// component type names of a prefab, or null when the prefab is not listed
		internal static List<string> PrefabComponents(string prefabName)
		{
			JObject prefabs = Json["prefabs"] as JObject;
			JArray components = prefabs != null ? prefabs[prefabName] as JArray : null;
			if(components == null)
			{
				return null;
			}
			List<string> result = new List<string>();
			foreach(JToken item in components)
			{
				result.Add((string)item);
			}
			return result;
		}

		// Resources.Load(path) without a type: Sprite/AudioClip for paths under a folder listed in "art"
		internal static Type ArtTypeFor(string path)
		{
			JObject art = Json["art"] as JObject;
			if(art == null)
			{
				return null;
			}
			foreach(KeyValuePair<string, JToken> pair in art)
			{
				string folder = pair.Key.TrimEnd('/') + "/";
				if(path.StartsWith(folder, StringComparison.Ordinal))
				{
					switch((string)pair.Value)
					{
						case "Sprite":
							return typeof(Sprite);
						case "AudioClip":
							return typeof(AudioClip);
					}
				}
			}
			return null;
		}

		internal static bool ListsComponent(string typeName)
		{
			JObject prefabs = Json["prefabs"] as JObject;
			if(prefabs != null)
			{
				foreach(KeyValuePair<string, JToken> pair in prefabs)
				{
					foreach(JToken item in pair.Value)
					{
						if((string)item == typeName)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		internal static void Reset()
		{
			s_json = null;
		}
	}
}
