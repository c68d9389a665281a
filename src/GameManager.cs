/*
 * Boots the game and drives its restarts by running ordered lists of manager steps as coroutines.
 * Awake brings up the environment and logging, and Start launches loading and starts Initialize.
 * Initialize is started again when asset bundle content finishes downloading, and the
 * initializing/initialized flags let only the first run do the work. Each step names a singleton
 * type and one of its coroutine methods; steps run one after another, and each target is found by
 * reflection. SoftRestart resets managers in place, while HardRestart destroys the singletons and
 * reloads the first scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Alvedex;

public class GameManager : MonoBehaviourSingleton<GameManager>
{
	/// <summary>
	/// One step of a startup or restart sequence: the singleton type to call, the method to call by
	/// its enum name, and whether to send a timing analytics event once the step finishes.
	/// </summary>
	private class ManagerAction
	{
		public Type managerType;
		public ManagerMethodName methodName;
		public bool trackStat;
		public ManagerAction(Type managerType, ManagerMethodName methodName, bool trackStat = false)
		{
			this.managerType = managerType;
			this.methodName = methodName;
			this.trackStat = trackStat;
		}
	}

	/// <summary>
	/// Member names are used as reflected method names and as part of loading text keys, so each
	/// name used in a step must match a public method on that manager.
	/// </summary>
	private enum ManagerMethodName
	{
		None,
		PreInitialize,
		Initialize,
		PreReset,
		Reset
	}

	/// <summary>
	/// PreInitializeUI instantiates only one of these, picked by platform, and only when no
	/// UIManager exists yet; that prefab must be assigned or its .gameObject access throws.
	/// </summary>
	public Canvas webUIPrefab = null;
	public Canvas mobileUIPrefab = null;

	protected KeyboardShortcuts m_keyboardShortcuts;

	public GameConfig config
	{
		get;
		private set;
	}

	public bool initializing
	{
		get;
		private set;
	}

	public bool initialized
	{
		get;
		private set;
	}

	public bool restarting
	{
		get;
		private set;
	}

	/// <summary>
	/// Everything else in Awake and Start depends on the environment manager reporting initialized;
	/// if it does not, nothing further starts loading.
	/// </summary>
	private void Awake()
	{
		MonoBehaviourSingleton<EnvironmentManager>.instance.Initialize();

		if(MonoBehaviourSingleton<EnvironmentManager>.instance.initialized)
		{
			MonoBehaviourSingleton<LogManager>.instance.Initialize();
			MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb(GetType().Name + ":Awake");

			QualitySettingsHelper.DetectQualitySettings();

			// use the device's own sleep setting
			Screen.sleepTimeout = SleepTimeout.SystemSetting;

			if(m_keyboardShortcuts == null)
			{
				m_keyboardShortcuts = gameObject.AddComponent<KeyboardShortcuts>();
			}

			// attach loom to this GameObject so new UnityThread don't all get destoryed
			DontDestroyOnLoad(Loom.Current.GetComponent<Loom>());
		}
	}

	private void Start()
	{
		if(MonoBehaviourSingleton<EnvironmentManager>.instance.initialized)
		{
			// The FPS counter is added only when the stored local flag is set, and the flag
			// defaults to false.
			bool showFPSCounter = LocalStorage.Get(LocalStorageConstants.FPS_COUNTER, false);
			if(showFPSCounter)
			{
				gameObject.AddComponent<FPSCounter>();
			}

			// The launch coroutine, Initialize and asset bundle setup all start together; the
			// download callback starts Initialize again, and the guard in Initialize turns that
			// second start into a warning while a run is active or done.
			StartCoroutine(MonoBehaviourSingleton<UltraLoadManager>.instance.LaunchApplication());
			StartCoroutine(Initialize());
			MonoBehaviourSingleton<AssetBundleManager>.instance.Init(OnContentDownloaded);
		}
	}

	/// <summary>
	/// True only after Initialize has finished and while no restart is in progress; per-frame code,
	/// such as gameplay stat updates, uses this to skip work during loading and resets. Logs a
	/// warning and returns false when no instance exists.
	/// </summary>
	public static bool IsReady()
	{
		bool ready = false;

		if(instance)
		{
			ready = instance.initialized && !instance.restarting;
		}
		else
		{
			Debug.LogWarning(typeof(GameManager).Name + " instance not found.");
		}

		return ready;
	}

	/// <summary>
	/// Null until Initialize has loaded the config, and also null when no instance exists.
	/// </summary>
	public static GameConfig GetConfig()
	{
		GameConfig config = null;

		if(instance)
		{
			config = instance.config;
		}
		else
		{
			Debug.LogWarning(typeof(GameManager).Name + " instance not found.");
		}

		return config;
	}

	/// <summary>
	/// Returns null rather than zero when no config is available, so callers must check the result.
	/// </summary>
	public static BigInteger GetDefaultGameStatDenominator()
	{
		BigInteger denominator = null;

		GameConfig config = GetConfig();
		if(config != null)
		{
			denominator = config.defaultGameStatDenominator;
		}
		else
		{
			Debug.LogWarning("Game config is not set.");
		}

		return denominator;
	}

	/// <summary>
	/// Looks up a public static instance property, including one inherited from the singleton base,
	/// then a public method by name. It runs the IEnumerator that method returns on the target
	/// manager's own coroutine runner. Any missing piece logs a warning and ends the step without
	/// running it, so the sequence goes on to the next step.
	/// </summary>
	private IEnumerator InvokeMonoBehaviourSingletonInstanceMethod(Type instanceType, string methodName)
	{
		PropertyInfo instanceProperty = instanceType.GetProperty("instance", BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Static);
		if(instanceProperty != null)
		{
			MethodInfo managerMethod = instanceType.GetMethod(methodName);
			if(managerMethod != null)
			{
				MonoBehaviour instance = instanceProperty.GetValue(null, null) as MonoBehaviour;
				if(instance != null)
				{
					// The method must take no parameters and return IEnumerator, since Invoke
					// passes no arguments and the result is cast.
					yield return instance.StartCoroutine(managerMethod.Invoke(instance, null) as IEnumerator);
				}
				else
				{
					Debug.LogWarning(instanceType.Name + " is not a MonoBehaviour.");
				}
			}
			else
			{
				Debug.LogWarning(instanceType.Name + " does not have a " + methodName + " method.");
			}
		}
		else
		{
			Debug.LogWarning(instanceType.Name + " does not have an instance property.");
		}
	}

	private IEnumerator ExecuteManagerAction(ManagerAction action)
	{
		if(action != null)
		{
			string managerName = action.managerType.Name;
			string methodName = action.methodName.ToString();
			// For example, Initialize on UserManager gives "Initialize_UserManager", which serves
			// both as the loading text key and as the log line.
			string localizationKey = methodName + "_" + managerName;
			
			// Loading text appears only once localization and the UI both exist, so steps before
			// LocalizationManager.Initialize show none.
			if(MonoBehaviourSingleton<LocalizationManager>.instance.initialized && UIManager.instance != null)
			{
				UIManager.instance.SetLoadingText(localizationKey, null);
			}

			if(!Application.isEditor)
			{
				Debug.Log(localizationKey);
			}

			yield return StartCoroutine(InvokeMonoBehaviourSingletonInstanceMethod(action.managerType, action.methodName.ToString()));
		}
	}

	/// <summary>
	/// Each step finishes before the next one starts, so the order of the list is the dependency
	/// order.
	/// </summary>
	private IEnumerator ExecuteManagerActions(IList<ManagerAction> actions)
	{
		foreach(ManagerAction action in actions)
		{
			yield return StartCoroutine(ExecuteManagerAction(action));

			if(action.trackStat)
			{
				// This is the time since game start, not the step's own duration; the loading type
				// reads like "usermanager_initialize".
				int timeSinceStart = Convert.ToInt32(TimeHelper.GetTimeSinceGameStart());
				string loadingType = action.managerType.Name.ToString().ToLower() + "_" + action.methodName.ToString().ToLower();
				AnalyticsHelper.TrackEvent("loading_ends", new Dictionary<string, object>()
				{
					{ "load_time_ms", timeSinceStart },
					{ "loading_type", loadingType }
				});
			}
		}
	}

	private void OnContentDownloaded()
	{
		StartCoroutine(Initialize());
	}

	private IEnumerator Initialize()
	{
		if(!initializing && !initialized)
		{
			initializing = true;

			// If the game config is missing, every coroutine started on this component is stopped,
			// which ends this Initialize run before any manager step.
			config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<GameConfig>("config", "game");
			if(config == null)
			{
				StopAllCoroutines();
			    yield return null;
			}

			// The UI is pre-initialized first so that a UIManager exists to show loading text for
			// the steps that follow.
			yield return StartCoroutine(PreInitializeUI());

			// Every manager's PreInitialize step comes before its Initialize step.
			// GameplayStatManager.Initialize reads investment and spell data from those managers,
			// and here it runs after their PreInitialize steps. Four steps send loading analytics.
			List<ManagerAction> actions = new List<ManagerAction>()
			{
				new ManagerAction(typeof(PerformanceManager), ManagerMethodName.PreInitialize),
				new ManagerAction(typeof(NotificationManager), ManagerMethodName.PreInitialize),
				new ManagerAction(typeof(LocalizationManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(SpriteManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(UnityResourceManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(SessionManager), ManagerMethodName.PreInitialize),
				new ManagerAction(typeof(SessionManager), ManagerMethodName.Initialize, true),
				new ManagerAction(typeof(UserManager), ManagerMethodName.PreInitialize),
				new ManagerAction(typeof(InvestmentManager), ManagerMethodName.PreInitialize),
				new ManagerAction(typeof(UpgradeManager), ManagerMethodName.PreInitialize),
				new ManagerAction(typeof(EndorsementManager), ManagerMethodName.PreInitialize),
				new ManagerAction(typeof(TraitsManager), ManagerMethodName.PreInitialize),
				new ManagerAction(typeof(SpellManager), ManagerMethodName.PreInitialize),
				new ManagerAction(typeof(CandidateManager), ManagerMethodName.PreInitialize),
				new ManagerAction(typeof(TrophyManager), ManagerMethodName.PreInitialize),
				new ManagerAction(typeof(ItemManager), ManagerMethodName.PreInitialize),
				new ManagerAction(typeof(IAPManager), ManagerMethodName.PreInitialize),
				new ManagerAction(typeof(ShopManager), ManagerMethodName.PreInitialize),
				new ManagerAction(typeof(Alvedex.AdManager), ManagerMethodName.PreInitialize),
				new ManagerAction(typeof(UserManager), ManagerMethodName.Initialize, true),
				new ManagerAction(typeof(GameplayStatManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(ResourceManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(InvestmentManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(UpgradeManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(EndorsementManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(TraitsManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(SpellManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(CandidateManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(RetirementManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(TrophyManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(ItemManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(IAPManager), ManagerMethodName.Initialize, true),
				new ManagerAction(typeof(ShopManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(Alvedex.AdManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(IdleManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(FTUEManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(GameHelpManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(PFXManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(AudioManager), ManagerMethodName.Initialize),
				new ManagerAction(typeof(UIManager), ManagerMethodName.Initialize, true)
			};

			// Yielding the enumerator directly runs the sequence nested inside this coroutine.
			yield return ExecuteManagerActions(actions);

			// The tutorial trigger and tracking run only after every step has completed.
			FTUEManager.instance.TryTriggerBasicFTUE();

			if(PlatformUtil.isWeb)
			{
				// On web builds, asks the hosting page through JavaScript to send the browser user
				// agent back to the LogManager object.
				Application.ExternalEval("kongregateUnitySupport.getUnityObject().SendMessage('LogManager','SetBrowserAgent', navigator.userAgent);");
			}

			PerformanceManager.instance.InitializeTracking();
			AnalyticsHelper.TrackAppInitialized();

			// These flags are set last, so IsReady stays false until all steps and tracking calls
			// are done.
			initializing = false;
			initialized = true;
		}
		else
		{
			Debug.LogWarning(GetType().Name + " is already initializing or initialized.");
		}
	}

	/// <summary>
	/// Creates the UI from the platform prefab only when no UIManager exists. If UIManager.instance
	/// is still missing afterwards, it logs an error and stops all coroutines on this component,
	/// which halts Initialize.
	/// </summary>
	private IEnumerator PreInitializeUI()
	{
		if(!UIManager.instance)
		{
			GameObject uiPrefab = PlatformUtil.isWeb ? webUIPrefab.gameObject : mobileUIPrefab.gameObject;
			GameObject uiInstance = Instantiate(uiPrefab);
			// Drops the "(Clone)" suffix Unity adds to instantiated objects.
			uiInstance.name = uiPrefab.name;
		}

		if(UIManager.instance)
		{
			yield return UIManager.instance.StartCoroutine(UIManager.instance.PreInitialize());
		}
		else
		{
			Debug.LogError(typeof(UIManager).Name + " instance not found.");

			StopAllCoroutines();
			yield return null;
		}
	}

	/// <summary>
	/// Setting restarting makes IsReady false, which pauses per-frame stat updates, and then the UI
	/// runs its PreReset. The restart methods call this only when no restart is already flagged; a
	/// repeated direct call only logs a warning.
	/// </summary>
	public IEnumerator PreRestart()
	{
		if(!restarting)
		{
			restarting = true;

			List<ManagerAction> actions = new List<ManagerAction>()
			{
				new ManagerAction(typeof(UIManager), ManagerMethodName.PreReset)
			};

			yield return ExecuteManagerActions(actions);
		}
		else
		{
			Debug.LogWarning(GetType().Name + " is already restarting.");
		}
	}

	/// <summary>
	/// Resets managers in place without reloading the scene. The restarting flag is cleared only
	/// after every reset completes, and then the tutorial check runs again.
	/// </summary>
	public IEnumerator SoftRestart(bool resetSession = false)
	{
		Debug.Log("SoftRestart");

		if(!restarting)
		{
			yield return StartCoroutine(PreRestart());
		}

		MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb(GetType().Name + ":SoftRestart");

		List<ManagerAction> actions = new List<ManagerAction>()
		{
			new ManagerAction(typeof(UserManager), ManagerMethodName.Reset),
			new ManagerAction(typeof(GameplayStatManager), ManagerMethodName.Reset),
			new ManagerAction(typeof(ResourceManager), ManagerMethodName.Reset),
			new ManagerAction(typeof(InvestmentManager), ManagerMethodName.Reset),
			new ManagerAction(typeof(UpgradeManager), ManagerMethodName.Reset),
			new ManagerAction(typeof(EndorsementManager), ManagerMethodName.Reset),
			new ManagerAction(typeof(TraitsManager), ManagerMethodName.Reset),
			new ManagerAction(typeof(SpellManager), ManagerMethodName.Reset),
			new ManagerAction(typeof(CandidateManager), ManagerMethodName.Reset),
			new ManagerAction(typeof(ItemManager), ManagerMethodName.Reset),
			new ManagerAction(typeof(Alvedex.AdManager), ManagerMethodName.Reset),
			new ManagerAction(typeof(IdleManager), ManagerMethodName.Reset),
			new ManagerAction(typeof(UIManager), ManagerMethodName.Reset)
		};

		if(resetSession)
		{
			// Inserted at index 0, so when requested the session reset runs before every other
			// reset.
			actions.Insert(0, new ManagerAction(typeof(SessionManager), ManagerMethodName.Reset));
		}

		yield return ExecuteManagerActions(actions);

		restarting = false;
		FTUEManager.instance.TryTriggerBasicFTUE();
	}

	/// <summary>
	/// Never clears restarting itself. Instead it destroys the singletons, keeping LogManager
	/// alive, and then loads the scene at build index 0.
	/// </summary>
	public IEnumerator HardRestart()
	{
		Debug.Log("HardRestart");

		if(!restarting)
		{
			yield return StartCoroutine(PreRestart());
		}

		MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb(GetType().Name + ":HardRestart");

		List<MonoBehaviour> exceptions = new List<MonoBehaviour>()
		{
			MonoBehaviourSingleton<LogManager>.instance
		};
		MonoBehaviourSingletons.DestroyAllInstances(true, exceptions);
		
		SceneManager.LoadScene(0);
	}
}
