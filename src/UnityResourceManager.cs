using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds prefabs by name under Resources "prefabs/" (or in the downloaded bundles) and caches them.
/// </summary>
public class UnityResourceManager : MonoBehaviourSingleton<UnityResourceManager>
{
	private const string PREFAB_PATH = "prefabs/";

	private Dictionary<string, GameObject> m_prefabs = new Dictionary<string, GameObject>();

	public IEnumerator Initialize()
	{
		m_prefabs.Clear();
		yield return null;
	}

	/// <summary>
	/// Null when there is no such prefab; optional lookups miss without an error.
	/// </summary>
	public GameObject GetPrefabResource(string name, bool optional = false)
	{
		GameObject prefab;
		if (!m_prefabs.TryGetValue(name, out prefab) || prefab == null)
		{
			prefab = AssetBundleManager.Load(PREFAB_PATH + name, typeof(GameObject)) as GameObject;
			if (prefab != null)
			{
				m_prefabs[name] = prefab;
			}
			else if (!optional)
			{
				Debug.LogError("prefab " + name + " not found.");
			}
		}
		return prefab;
	}
}
