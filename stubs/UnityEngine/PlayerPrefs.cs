// Stand-in for Unity's PlayerPrefs (headless): kept in memory, loaded from <persistentDataPath>/playerprefs.json and written back to that file by Save (and on Player.Shutdown).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Holds prefs in a dictionary that is read lazily, on first use, from a JSON file under
	/// persistentDataPath rather than from Unity's platform store. Ints and floats are kept as long
	/// and double, which are the kinds Json.NET gives back when it parses that file.
	/// </summary>
	public static class PlayerPrefs
	{
		private const string FILE_NAME = "playerprefs.json";

		private static Dictionary<string, object> s_values;
		// the file the values were loaded from, and are saved to
		private static string s_file;

		private static Dictionary<string, object> Values
		{
			get
			{
				if(s_values == null)
				{
					Load();
				}
				return s_values;
			}
		}

		// values keep their kind: long for ints, double for floats, string
		private static void Load()
		{
			s_values = new Dictionary<string, object>();
			string file = s_file = Path.Combine(Application.persistentDataPath, FILE_NAME);
			if(!File.Exists(file))
			{
				return;
			}
			try
			{
				JObject json = JObject.Parse(File.ReadAllText(file));
				foreach(KeyValuePair<string, JToken> pair in json)
				{
					JValue value = pair.Value as JValue;
					if(value != null && value.Value != null)
					{
						s_values[pair.Key] = value.Value;
					}
				}
			}
			catch(Exception e)
			{
				Debug.LogError("PlayerPrefs: cannot read " + file + ": " + e.Message);
			}
		}

		internal static void Unload()
		{
			s_values = null;
		}

		public static void Save()
		{
			if(s_values == null)
			{
				return;
			}
			string file = s_file;
			string temp = file + ".tmp";
			File.WriteAllText(temp, JsonConvert.SerializeObject(s_values, Formatting.Indented));
			File.Move(temp, file, true);
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = (long)value;
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = (double)value;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is long ? (int)(long)value : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is double ? (float)(double)value : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
		}
	}
}
