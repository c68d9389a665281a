using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds sprites by name under "sprites/" in Resources or the downloaded bundles. Optional sprites
/// (per-investment backgrounds, upgrade sub icons) exist only where content provides them.
/// </summary>
public class SpriteManager : MonoBehaviourSingleton<SpriteManager>
{
	private const string SPRITE_PATH = "sprites/";

	private Dictionary<string, Sprite> m_sprites = new Dictionary<string, Sprite>();

	public IEnumerator Initialize()
	{
		m_sprites.Clear();
		yield return null;
	}

	public Sprite GetSprite(string spriteName)
	{
		return LoadSprite(spriteName, false);
	}

	/// <summary>
	/// The named sprite when content provides it, else the fallback.
	/// </summary>
	public Sprite GetSprite(string spriteName, string fallbackName)
	{
		Sprite sprite = LoadSprite(spriteName, true);
		return (sprite != null) ? sprite : LoadSprite(fallbackName, false);
	}

	public Sprite GetUpgradeIcon(string upgradeName)
	{
		return GetSprite("upgrade_" + upgradeName);
	}

	/// <summary>
	/// Null when the upgrade has no sub icon.
	/// </summary>
	public Sprite GetUpgradeSubIcon(string upgradeName)
	{
		return LoadSprite("upgrade_sub_" + upgradeName, true);
	}

	public Sprite GetTraitIcon(string traitName)
	{
		return GetSprite("trait_" + traitName);
	}

	public Sprite GetTrophyIcon(string trophyName)
	{
		return GetSprite("trophy_" + trophyName);
	}

	public Sprite GetItemIcon(string itemName)
	{
		return GetSprite("item_" + itemName);
	}

	public Sprite GetEndorsementIcon(string endorsementName)
	{
		return GetSprite("endorsement_" + endorsementName);
	}

	public Sprite GetGameHelpSprite(string page)
	{
		return GetSprite("game_help_" + page);
	}

	/// <summary>
	/// The party icon of the current candidate's alignment.
	/// </summary>
	public Sprite GetAlignmentIcon()
	{
		return GetSprite("alignment_" + MonoBehaviourSingleton<CandidateManager>.instance.GetAlignment());
	}

	private Sprite LoadSprite(string spriteName, bool optional)
	{
		Sprite sprite;
		if (!m_sprites.TryGetValue(spriteName, out sprite) || sprite == null)
		{
			// An untyped load finds only sprites the content actually lists; a typed one always
			// gives the named art.
			string path = SPRITE_PATH + spriteName;
			sprite = (optional ? AssetBundleManager.Load(path) : AssetBundleManager.Load(path, typeof(Sprite))) as Sprite;
			if (sprite != null)
			{
				m_sprites[spriteName] = sprite;
			}
			else if (!optional)
			{
				Debug.LogError("sprite " + spriteName + " not found.");
			}
		}
		return sprite;
	}
}
