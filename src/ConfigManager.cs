using UnityEngine;
using Newtonsoft.Json;
using System;

// Loads the game's JSON config files (TextAssets at "<folder>/<name>") into config classes.
public class ConfigManager : MonoBehaviourSingleton<ConfigManager>
{
	// Returns the config read from folder/name, or null (with an error in the log) when the file is
	// missing or cannot be read as a T.
	public T GetConfig<T>(string folder, string name)
	{
		string path = folder + "/" + name;
		TextAsset asset = AssetBundleManager.LoadConfig(path);
		if (asset == null)
		{
			Debug.LogError("config " + path + " not found.");
			return default(T);
		}

		try
		{
			return JsonConvert.DeserializeObject<T>(asset.text);
		}
		catch (Exception e)
		{
			Debug.LogError("config " + path + " could not be read: " + e.Message);
			return default(T);
		}
	}
}
