using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Alvedex;

/// <summary>
/// Owns the user the session loaded: flags, counters, timers (server Unix seconds) and saved
/// stats. Changes stay in memory until the session saves the user.
/// </summary>
public class UserManager : MonoBehaviourSingleton<UserManager>
{
	private UserModel m_user;

	public bool initialized { get; private set; }

	public IEnumerator PreInitialize()
	{
		m_user = SessionManager.instance.user;
		if (m_user == null)
		{
			Debug.LogError("User is not loaded.");
		}
		yield return null;
	}

	public IEnumerator Initialize()
	{
		if (!initialized)
		{
			// Set once, on the first start of this user, and saved so the next start keeps them.
			foreach (string timerName in new string[] { "ApplicationInstall", "createdAt" })
			{
				if (GetTimer(timerName) == 0)
				{
					SetTimer(timerName, TimeManager.instance.serverTime);
					SessionManager.instance.SaveUser();
				}
			}

			initialized = true;
			yield return null;
		}
		else
		{
			Debug.LogWarning(GetType().Name + " is already initialized.");
		}
	}

	/// <summary>
	/// Takes the session's user again, which is a new one after a session reset or ResetUser.
	/// </summary>
	public IEnumerator Reset()
	{
		initialized = false;
		yield return StartCoroutine(PreInitialize());
		yield return StartCoroutine(Initialize());
	}

	public UserModel GetUser()
	{
		return m_user;
	}

	public bool GetFlag(string name)
	{
		bool value = false;
		if (m_user != null)
		{
			m_user.flags.TryGetValue(name, out value);
		}
		return value;
	}

	public void SetFlag(string name, bool value)
	{
		if (m_user != null)
		{
			m_user.flags[name] = value;
		}
	}

	public int GetCounter(string name)
	{
		int value = 0;
		if (m_user != null)
		{
			m_user.counters.TryGetValue(name, out value);
		}
		return value;
	}

	public void SetCounter(string name, int value)
	{
		if (m_user != null)
		{
			m_user.counters[name] = value;
		}
	}

	public int GetTimer(string name, int defaultValue = 0)
	{
		int value;
		if (m_user == null || !m_user.timers.TryGetValue(name, out value))
		{
			value = defaultValue;
		}
		return value;
	}

	public void SetTimer(string name, int value)
	{
		if (m_user != null)
		{
			m_user.timers[name] = value;
		}
	}

	public void ModifySavedStat(string name, BigInteger delta)
	{
		if (m_user != null)
		{
			SavedStatModel stat;
			if (!m_user.savedStats.TryGetValue(name, out stat))
			{
				stat = new SavedStatModel();
				m_user.savedStats[name] = stat;
			}
			stat.Modify(delta);
		}
	}

	/// <summary>
	/// Scope is "all", "game", "life" or "allMax" (any case). Null when the stat or scope is unknown.
	/// </summary>
	public BigInteger GetSavedStatValue(string scope, string name)
	{
		BigInteger value = null;
		SavedStatModel stat;
		if (m_user != null && m_user.savedStats.TryGetValue(name, out stat))
		{
			switch ((scope ?? string.Empty).ToLowerInvariant())
			{
				case "all":		value = stat.all;		break;
				case "game":	value = stat.game;		break;
				case "life":	value = stat.life;		break;
				case "allmax":	value = stat.allMax;	break;
				default:		Debug.LogError("Unknown saved stat scope " + scope);	break;
			}
		}
		return value;
	}

	public BigInteger GetSavedStatAllValue(string name)
	{
		return GetSavedStatValue("all", name) ?? new BigInteger(0);
	}

	public BigInteger GetSavedStatGameValue(string name)
	{
		return GetSavedStatValue("game", name) ?? new BigInteger(0);
	}

	public BigInteger GetSavedStatLifeValue(string name)
	{
		return GetSavedStatValue("life", name) ?? new BigInteger(0);
	}

	public BigInteger GetSavedStatAllMaxValue(string name)
	{
		return GetSavedStatValue("allMax", name) ?? new BigInteger(0);
	}
}
