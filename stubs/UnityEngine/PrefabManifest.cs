// Stand-in for Unity's serialized prefab/asset references (headless): reads data/prefabs.json.
// Format: { "fields": { "<DeclaringType or a subclass (most derived wins)>.<field>": "<prefab name or Resources path>" | ["<name>", ...] },
//           "prefabs": { "<prefab name>": ["<ComponentType>", ...] } }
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
			return value.Type == JTokenType.Array ? value.ToObject<List<string>>() : new List<string> { (string)value };
		}

		// component type names of a prefab, or null when the prefab is not listed
		internal static List<string> PrefabComponents(string prefabName)
		{
			JObject prefabs = Json["prefabs"] as JObject;
			JArray components = prefabs != null ? prefabs[prefabName] as JArray : null;
			return components != null ? components.ToObject<List<string>>() : null;
		}
	}
}
