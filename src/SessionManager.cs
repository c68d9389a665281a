using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Signs the player in to the server through PlayFabManager (with the signed-in Kongregate
/// account, else with the device id), sets the server clock, loads the user from the server's
/// user data (a new player gets the default user) and saves it back.
/// </summary>
public class SessionManager : MonoBehaviourSingleton<SessionManager>
{
	private const string USER_DATA_KEY = "user";
	// A deferred save waits at least this long after the previous save attempt.
	private const float SAVE_INTERVAL = 5.0f;

	private bool m_canSave;
	private bool m_saving;
	private bool m_saveRequested;
	private bool m_saveImmediately;
	private bool m_forceSave;
	private List<UnityAction> m_saveCallbacks = new List<UnityAction>();
	private float m_lastSaveTime;
	private float m_lastSaveAttemptTime;
	// Changed by Reset, so a save still running for the previous session ends quietly.
	private int m_sessionVersion;

	public bool initialized { get; private set; }

	public UserModel user { get; private set; }

	public IEnumerator PreInitialize()
	{
		PlayFabManager playFab = PlayFabManager.instance;
		yield return playFab.StartCoroutine(playFab.PreInitialize());
		yield return playFab.StartCoroutine(playFab.Initialize());

		KongregateManager kongregate = KongregateManager.instance;
		kongregate.GameAuthChangedListeners += OnKongregateGameAuthChanged;
		yield return kongregate.StartCoroutine(kongregate.PreInitialize());
		yield return kongregate.StartCoroutine(kongregate.Initialize());
	}

	public IEnumerator Initialize()
	{
		if (!initialized)
		{
			PlayFabManager playFab = PlayFabManager.instance;
			KongregateManager kongregate = KongregateManager.instance;
			// After a timeout the Kongregate user fields were never read.
			if (kongregate.initialized && !kongregate.timedOut && !kongregate.isGuest)
			{
				yield return playFab.StartCoroutine(playFab.LoginWithKongregate(kongregate.userId.ToString(), kongregate.authToken));
			}
			else
			{
				yield return playFab.StartCoroutine(playFab.LoginWithCustomId(SystemInfo.deviceUniqueIdentifier));
			}

			if (playFab.IsClientLoggedIn())
			{
				yield return playFab.StartCoroutine(playFab.GetServerTime());
				yield return playFab.StartCoroutine(playFab.GetUserData());
			}
			else
			{
				Debug.LogError("Sign-in failed; playing with the default user, unsaved.");
			}

			// TimeManager advances the server time by the device clock from here on.
			TimeManager.instance.serverTime = playFab.serverTime > 0 ? playFab.serverTime : TimeUtil.GetDeviceTime();

			UserDataRecord record = null;
			if (playFab.userData != null)
			{
				playFab.userData.TryGetValue(USER_DATA_KEY, out record);
			}
			user = record != null ? JsonConvert.DeserializeObject<UserModel>(record.Value) : GetDefaultUser();
			// Without the server's data a save could overwrite the player's progress.
			m_canSave = playFab.userData != null;
			m_lastSaveTime = Time.realtimeSinceStartup;

			initialized = true;
		}
		else
		{
			Debug.LogWarning(GetType().Name + " is already initialized.");
		}
	}

	/// <summary>
	/// Drops pending saves, signs in again and reloads the user from the server.
	/// </summary>
	public IEnumerator Reset()
	{
		initialized = false;
		m_sessionVersion++;
		m_canSave = m_saving = m_saveRequested = m_saveImmediately = m_forceSave = false;
		m_saveCallbacks.Clear();

		PlayFabManager playFab = PlayFabManager.instance;
		playFab.Reset();
		yield return playFab.StartCoroutine(playFab.Initialize());
		yield return StartCoroutine(Initialize());
	}

	void Update()
	{
		// Saves wait while the game restarts, unless forced, and run one at a time.
		if (m_saveRequested && m_canSave && !m_saving && PlayFabManager.instance.IsClientLoggedIn() && (m_forceSave || GameManager.IsReady()) &&
			(m_saveImmediately || Time.realtimeSinceStartup >= m_lastSaveAttemptTime + SAVE_INTERVAL))
		{
			StartCoroutine(SaveUserInternal());
		}
	}

	/// <summary>
	/// Saves the user within SAVE_INTERVAL seconds.
	/// </summary>
	public void SaveUser()
	{
		m_saveRequested = true;
	}

	/// <summary>
	/// Saves the user on the next frame (after a save already running) and calls onSuccess once
	/// the server has it. forceSave saves even while the game is restarting.
	/// </summary>
	public void SaveUserImmediately(UnityAction onSuccess = null, bool forceSave = false)
	{
		if (onSuccess != null)
		{
			m_saveCallbacks.Add(onSuccess);
		}
		m_forceSave |= forceSave;
		m_saveImmediately = true;
		m_saveRequested = true;
	}

	private IEnumerator SaveUserInternal()
	{
		int sessionVersion = m_sessionVersion;
		List<UnityAction> callbacks = m_saveCallbacks;
		bool forceSave = m_forceSave;
		m_saveCallbacks = new List<UnityAction>();
		m_saveRequested = m_saveImmediately = m_forceSave = false;
		m_saving = true;
		m_lastSaveAttemptTime = Time.realtimeSinceStartup;

		Dictionary<string, string> data = new Dictionary<string, string>()
		{
			{ USER_DATA_KEY, JsonConvert.SerializeObject(user) }
		};
		PlayFabManager playFab = PlayFabManager.instance;
		yield return playFab.StartCoroutine(playFab.UpdateUserData(data));

		if (sessionVersion == m_sessionVersion)
		{
			m_saving = false;
			if (playFab.updateUserDataError == null)
			{
				m_lastSaveTime = Time.realtimeSinceStartup;
				foreach (UnityAction callback in callbacks)
				{
					callback();
				}
			}
			else
			{
				// Tried again after SAVE_INTERVAL, with the same callbacks.
				m_saveCallbacks.InsertRange(0, callbacks);
				m_forceSave |= forceSave;
				m_saveRequested = true;
			}
		}
	}

	public float GetTimeSinceLastSave()
	{
		return Time.realtimeSinceStartup - m_lastSaveTime;
	}

	public UserModel GetDefaultUser()
	{
		// ConfigManager logs a missing file.
		return ConfigManager.instance.GetConfig<UserModel>("config", "default_user") ?? new UserModel();
	}

	/// <summary>
	/// Replaces the user with the default user, saves it and restarts the game with it.
	/// </summary>
	public void ResetUser()
	{
		StartCoroutine(ResetUserInternal());
	}

	private IEnumerator ResetUserInternal()
	{
		yield return GameManager.instance.StartCoroutine(GameManager.instance.PreRestart());
		user = GetDefaultUser();
		SaveUserImmediately(OnResetUserSaved, true);
	}

	private void OnResetUserSaved()
	{
		GameManager.instance.StartCoroutine(GameManager.instance.SoftRestart(true));
	}

	/// <summary>
	/// A Kongregate sign-in links that account to the player; if it already belongs to another
	/// player, the session restarts signed in as that player.
	/// </summary>
	private void OnKongregateGameAuthChanged()
	{
		KongregateManager kongregate = KongregateManager.instance;
		PlayFabManager playFab = PlayFabManager.instance;
		if (initialized && !kongregate.isGuest && playFab.authContext != PlayFabManager.AuthContext.Kongregate)
		{
			playFab.StartCoroutine(playFab.LinkKongregate(kongregate.userId.ToString(), kongregate.authToken, null, OnLinkKongregateError));
		}
	}

	private void OnLinkKongregateError(PlayFabError error)
	{
		if (error.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed || error.Error == PlayFabErrorCode.AccountAlreadyLinked)
		{
			GameManager.instance.StartCoroutine(GameManager.instance.SoftRestart(true));
		}
	}
}
