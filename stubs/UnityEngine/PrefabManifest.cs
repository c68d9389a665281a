// Stand-in for Unity's serialized prefab/asset references (headless): reads data/prefabs.json.
// Format: { "fields": { "<DeclaringType or a subclass (most derived wins)>.<field>": "<prefab name or Resources path>" | ["<name>", ...] },
//           "parents": { "<Type>.<field>": "<path of the object its placeholder sits in>" },
//           "values": { "<Type>.<field>": <value> | { "<member of the field's object>": <value or Resources path> } },
//           "bindings": { "<ComponentType>": { "<path of a button>": ["<method>" | "<method>(<argument>)", ...] } },
//           "prefabs": { "<prefab name>": ["<ComponentType>", ...] } }
// A path is '/'-separated from the component's object: "." is that object, a first part that names a serialized field is the
// field's object, any other part a child of that name (made when missing).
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

		// the entry of a section for "<type>.<field>", or null
		internal static JToken FieldEntry(string section, string declaringType, string fieldName)
		{
			JObject entries = Json[section] as JObject;
			return entries != null ? entries[declaringType + "." + fieldName] : null;
		}

		// the buttons a component type binds to its methods, or null
		internal static JObject Bindings(string componentType)
		{
			JObject bindings = Json["bindings"] as JObject;
			return bindings != null ? bindings[componentType] as JObject : null;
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
