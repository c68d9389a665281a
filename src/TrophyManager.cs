using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alvedex;

/// <summary>
/// Builds one TrophyEntry per trophy of config/trophies, advances them as the player's stats grow
/// and pays claimed tiers. Tier records (TrophyModel) live in the saved user.
/// </summary>
public class TrophyManager : MonoBehaviourSingleton<TrophyManager>
{
	private const float UPDATE_INTERVAL = 1f;

	public event Action trophiesUpdatedCallbacks;

	public bool initialized { get; private set; }

	private List<TrophyItemConfig> m_config;
	private Dictionary<string, TrophyEntry> m_entries = new Dictionary<string, TrophyEntry>();
	private float m_intervalTimer = 0f;

	/// <summary>
	/// Tiers reached over all trophies.
	/// </summary>
	public int currTrophies
	{
		get
		{
			int count = 0;
			foreach (TrophyEntry entry in m_entries.Values)
			{
				count += entry.GetCurrentTier();
			}
			return count;
		}
	}

	/// <summary>
	/// Tiers there are to reach over all trophies.
	/// </summary>
	public int maxTrophies
	{
		get
		{
			int count = 0;
			foreach (TrophyEntry entry in m_entries.Values)
			{
				count += entry.GetMaxTier();
			}
			return count;
		}
	}

	public IEnumerator PreInitialize()
	{
		m_config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<List<TrophyItemConfig>>("config", "trophies");
		if (m_config == null)
		{
			Debug.LogError("Trophies config not found.");
		}

		yield return null;
	}

	public IEnumerator Initialize()
	{
		if (!initialized)
		{
			m_entries.Clear();
			if (m_config != null)
			{
				foreach (TrophyItemConfig trophyConfig in m_config)
				{
					TrophyEntry entry = new TrophyEntry(trophyConfig);
					entry.Initialize();
					m_entries[entry.name] = entry;
				}
			}

			initialized = true;
		}
		else
		{
			Debug.LogWarning(GetType().Name + " is already initialized.");
		}

		yield return null;
	}

	private void Update()
	{
		if (initialized && GameManager.IsReady())
		{
			m_intervalTimer += Time.deltaTime;
			if (m_intervalTimer >= UPDATE_INTERVAL)
			{
				m_intervalTimer = 0f;
				UpdateProgress();
			}
		}
	}

	private void UpdateProgress()
	{
		bool changed = false;
		bool tierReached = false;

		foreach (TrophyEntry entry in m_entries.Values)
		{
			BigInteger progress = entry.progress;
			BigInteger required = entry.required;

			if (entry.UpdateProgress())
			{
				tierReached = true;
			}

			changed = changed || tierReached || entry.progress != progress || entry.required != required;
		}

		if (tierReached)
		{
			MonoBehaviourSingleton<SessionManager>.instance.SaveUser();
		}

		if (changed)
		{
			RaiseTrophiesUpdated();
		}
	}

	public Dictionary<string, TrophyEntry> GetAllTrophyEntries()
	{
		return m_entries;
	}

	/// <summary>
	/// The saved tier record of a trophy; with createIfMissing a missing record is added to the user.
	/// </summary>
	public TrophyModel GetTrophy(string name, bool createIfMissing)
	{
		TrophyModel trophy = null;

		UserModel user = MonoBehaviourSingleton<UserManager>.instance.GetUser();
		if (user != null && name != null)
		{
			if (!user.trophies.TryGetValue(name, out trophy) && createIfMissing)
			{
				trophy = new TrophyModel();
				user.trophies.Add(name, trophy);
			}
		}

		return trophy;
	}

	/// <summary>
	/// Pays every reached but unclaimed tier of the trophy once, then saves.
	/// </summary>
	public void ClaimTrophy(TrophyEntry entry)
	{
		if (entry != null && entry.ClaimRewards())
		{
			MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately();
			RaiseTrophiesUpdated();
		}
	}

	private void RaiseTrophiesUpdated()
	{
		if (trophiesUpdatedCallbacks != null)
		{
			trophiesUpdatedCallbacks();
		}
	}
}
