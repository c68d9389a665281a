using UnityEngine;
using SimpleJSON;
using System;

// Reads the build environment (service ids and switches) from the "environment" JSON text asset.
public class EnvironmentManager : MonoBehaviourSingleton<EnvironmentManager>
{
	public const string ENVIRONMENT_PATH = "environment";

	public bool initialized { get; private set; }

	public bool developmentMode { get; private set; }

	private JSONNode m_environment = null;

	public void Initialize()
	{
		if (initialized)
		{
			return;
		}

		TextAsset asset = Resources.Load(ENVIRONMENT_PATH) as TextAsset;
		if (asset == null)
		{
			Debug.LogError("environment " + ENVIRONMENT_PATH + " not found.");
			return;
		}

		try
		{
			m_environment = JSONNode.Parse(asset.text);
		}
		catch (Exception e)
		{
			Debug.LogError("environment " + ENVIRONMENT_PATH + " could not be read: " + e.Message);
			return;
		}

		developmentMode = m_environment["developmentMode"].AsBool;
		initialized = true;
	}

	// The section or value under key; compares equal to null when the key is absent.
	public JSONNode GetConfigValue(string key)
	{
		if (m_environment == null)
		{
			return null;
		}
		// the player's setting GAME_ASSET_BUNDLES (true or false) overrides the build's EnableAssetBundles
		string assetBundles = Environment.GetEnvironmentVariable("GAME_ASSET_BUNDLES");
		if (key == "EnableAssetBundles" && !string.IsNullOrEmpty(assetBundles))
		{
			return JSONNode.Parse(assetBundles.Trim().ToLowerInvariant());
		}
		return m_environment[key];
	}
}
