using System.Collections;
using UnityEngine;
using Alvedex;

/// <summary>
/// Spawns particle effect prefabs under a parent and removes them when they have played.
/// </summary>
public class PFXManager : MonoBehaviourSingleton<PFXManager>
{
	private const float PFX_LIFETIME = 2f;
	private const string SELECT_CANDIDATE_PFX_PREFIX = "select_";

	public IEnumerator Initialize()
	{
		yield return null;
	}

	/// <summary>
	/// The spawned effect, or null when the parent or the prefab is missing.
	/// </summary>
	public GameObject Play(string pfxName, GameObject parent)
	{
		GameObject pfx = null;
		GameObject prefab = MonoBehaviourSingleton<UnityResourceManager>.instance.GetPrefabResource(pfxName);
		if (prefab != null && parent != null)
		{
			pfx = UIUtil.AddChild(parent, prefab);
			StartCoroutine(DestroyAfterLifetime(pfx));
		}
		return pfx;
	}

	/// <summary>
	/// The effect played when this candidate is selected, or empty when it has none.
	/// </summary>
	public string GetSelectCandidatePfx(string candidateName)
	{
		string pfxName = SELECT_CANDIDATE_PFX_PREFIX + candidateName;
		return (MonoBehaviourSingleton<UnityResourceManager>.instance.GetPrefabResource(pfxName, true) != null) ? pfxName : string.Empty;
	}

	private IEnumerator DestroyAfterLifetime(GameObject pfx)
	{
		yield return new WaitForSeconds(PFX_LIFETIME);
		if (pfx != null)
		{
			Destroy(pfx);
		}
	}
}
