/*
 * Keeps one persistent manager that runs scene loads and asset-bundle downloads one after another,
 * drives a shared progress bar on a loader widget, and records how the application was launched.
 * Public entry points wrap each foreground request in a LoaderAction and enqueue it. Update starts
 * FlushQueue when the queue has items and no flush is running, and FlushQueue waits for each
 * action to finish before starting the next. The bar is split into equal steps through
 * m_loadingSteps and m_stepsCompleted: asset loads add or reset steps, and NotifySceneReady
 * restores two steps and hides the widget. LaunchApplication sets the upgrade and first-launch
 * flags from PlayerPrefs and chooses the localization language.
 */
using UnityEngine;
using System;
using Alvedex;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class UltraLoadManager : MonoBehaviourSingleton<UltraLoadManager>
{
	/// <summary>
	/// Holds the hash of the scene name that is queued or loading. AsyncLoadLevel drops a request
	/// whose hash matches it, and the load routines set it back to 0 when they finish.
	/// </summary>
	private int m_loadingLevelHash = 0;
	/// <summary>
	/// StartIndeterminate sets this from the scene name it is given, and StopIndeterminate clears
	/// it to 0.
	/// </summary>
	private int m_indeterminateLoadingHash = 0;
	private bool m_interdeterminateLoadingInProgress = false;
	/// <summary>
	/// Set while FlushQueue is running. Update checks it so that only one flush drains the queue at
	/// a time, and StopIndeterminate leaves the widget visible while it is set.
	/// </summary>
	private bool m_flushInProgress = false;
	/// <summary>
	/// Raised by each AsyncLoadLevel and InvokeAssetLoading call and lowered by one in every
	/// Update. A non-zero value means a request arrived within the last few frames.
	/// </summary>
	private int m_frameQueued = 0;
    private bool m_applicationLoadCompleted = false;
	private bool m_applicationLaunchIsUpgrade = false;
    private bool m_applicationLaunchIsFirstLaunch = false;
    /// <summary>
    /// The number of finished progress steps. GetLoadPercentage turns it into the bar's starting
    /// offset. Foreground asset loads increase it, and NotifySceneReady and standalone asset loads
    /// reset it to 0.
    /// </summary>
    private int m_stepsCompleted = 0;


    /// <summary>
    /// Load routines poll every half second and do not continue while their scene name is in this
    /// list.
    /// </summary>
    List<string> pending = new List<string>();

	private Queue<LoaderAction> m_executionQueue = new Queue<LoaderAction>();

    /// <summary>
    /// The number of equal sections the bar is divided into, 2 by default, with each step taking
    /// 100 / m_loadingSteps percent.
    /// </summary>
    private int m_loadingSteps = 2;
    static readonly string[] DEFAULT_ADDITIVES = new string[0];
    private GameObject m_sceneLoader;
    private Coroutine m_dlcProgressBarRoutine;

    /// <summary>
    /// Pairs a coroutine factory with its positional arguments. FlushQueue calls
    /// executor(actionArgs) and waits for the result.
    /// </summary>
    private class LoaderAction
	{
		public object[] actionArgs;
		public Func<object[], IEnumerator> executor;
	}


	private void Awake()
	{
		// Keeps the manager and its running coroutines alive through the Single-mode scene loads
		// it starts itself.
		DontDestroyOnLoad( gameObject );
	}


	private void Update()
	{
		if( !m_flushInProgress && ( m_executionQueue.Count > 0 ) )
		{
			StartCoroutine( FlushQueue() );
		}
		// Lowers the counter but never below zero. For example, two requests in one frame set it
		// to 2, and it then reads 1 and 0 over the next two Updates.
		m_frameQueued = ( ( m_frameQueued - 1 ) >= 0 ) ? ( m_frameQueued - 1 ) : ( 0 );
	}

    public bool ApplicationLoadComplete { get { return m_applicationLoadCompleted; } }
    public bool ApplicationLaunchIsUpgrade { get { return m_applicationLaunchIsUpgrade; } }
    public bool ApplicationIsFirstLaunch { get { return m_applicationLaunchIsFirstLaunch; } }

	public static void StartIndeterminateLoading( string sceneName = null )
	{
		MonoBehaviourSingleton<UltraLoadManager>.instance.StartIndeterminate( sceneName );
	}


	public static void StopIndeterminateLoading()
	{
		MonoBehaviourSingleton<UltraLoadManager>.instance.StopIndeterminate();
	}
    /// <summary>
    /// Null additives are replaced with an empty array because AsyncLoadRoutine reads
    /// additives.Length and iterates over the array.
    /// </summary>
    public static void LoadLevel(string sceneName, string[] additives = null, string[] resources = null)
	{
        if (additives == null)
        {
            additives = DEFAULT_ADDITIVES;
        }

        // The scene is queued only inside the callback that runs after the content check. Since
        // AsyncLoadLevel has just raised m_frameQueued, the StopIndeterminateLoading call clears
        // the indeterminate state without hiding the widget that the queued load will use.
        MonoBehaviourSingleton<AssetBundleManager>.instance.CheckAndDownloadMissingContent(() =>
        {
            MonoBehaviourSingleton<UltraLoadManager>.instance.AsyncLoadLevel(sceneName, additives, resources);
            StopIndeterminateLoading();
        },false,false);
    
    }
    public static void LoadAssets(string[] bundleNames, UnityAction callback = null, bool standalone = false, bool background = false)
    {
        MonoBehaviourSingleton<UltraLoadManager>.instance.InvokeAssetLoading(bundleNames, callback, standalone, background);
    }

    public int LoadingSceneHash
	{
		get { return m_loadingLevelHash; }
	}

	
	public int IndeterminateLoadingHash
	{
		get { return m_indeterminateLoadingHash; }
	}

    
    /// <summary>
    /// Queues the load instead of starting it. The step adjustment and the m_frameQueued increase
    /// both happen before the duplicate check, so a dropped repeat request still affects them.
    /// </summary>
    public void AsyncLoadLevel(string sceneName, string[] additives, string[] resources)
	{
		m_frameQueued++;

		// These two scenes take one fewer step of the progress bar. Further calls before
		// NotifySceneReady resets the count to 2 take it no lower than one step.
		if( ( sceneName.Equals( "user_city" ) || sceneName.Equals( "level_editor" ) ) && ( m_loadingSteps > 1 ) )
		{
			m_loadingSteps--;
		}


		if( sceneName.GetHashCode() == m_loadingLevelHash )
		{
			return;
		}

		m_loadingLevelHash = sceneName.GetHashCode();
		LoaderAction action = new LoaderAction(){ 
			executor 		= AsyncLoadRoutine,
			actionArgs 		= new object[]{ sceneName, additives, resources }
		};
		m_executionQueue.Enqueue( action );

	}


    /// <summary>
    /// Loads the main scene synchronously in Single mode and then each additive scene, one per
    /// frame. It then hides the widget, broadcasts SCENES_LOADED if a listener exists, and clears
    /// the level hash. additives must not be null.
    /// </summary>
    public IEnumerator LoadRoutine(params object[] args)
    {
        string sceneName = (args.Length > 0) ? args[0] as string : null;
        string[] additives = (args.Length > 1) ? args[1] as string[] : null;

        GameObject LoadingPanel = DisplayLoaderWidget();
        DontDestroyOnLoad(LoadingPanel);
        Debug.LogError("Scene Loader widged needed");

        while (pending.Contains(sceneName))
        {
            yield return new WaitForSeconds(0.5f);
        }
        SceneManager.LoadScene(sceneName, LoadSceneMode.Single);

        foreach (string scene in additives)
        {
            SceneManager.LoadScene(scene, LoadSceneMode.Additive);
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        DisableLoaderWidget();
        yield return new WaitForEndOfFrame();

        if (Messenger.HasListener("SCENES_LOADED"))
        {
            Messenger.Broadcast("SCENES_LOADED");
        }

        m_loadingLevelHash = 0;
        
    }
    /// <summary>
    /// Foreground requests wait in the queue behind other loads. Background requests start right
    /// away as their own coroutine, outside the queue and without touching the progress bar.
    /// </summary>
    public void InvokeAssetLoading(string[] bundleNames, UnityAction callback = null, bool standalone = false, bool background = false)
    {
        m_frameQueued++;

        if (!background)
        {
            LoaderAction action = new LoaderAction()
            {
                executor = AsyncLoadAssets,
                actionArgs = new object[] { bundleNames, callback, standalone, background }
            };
            m_executionQueue.Enqueue(action);
        }
        else
        {
            StartCoroutine(AsyncLoadAssets(new object[] { bundleNames, callback, standalone, background }));
        }
    }
    /// <summary>
    /// Reads its arguments by position as scene name, additives and resources. additives must not
    /// be null because its Length is read.
    /// </summary>
    public IEnumerator AsyncLoadRoutine(params object[] args)
    {
        int loadPosition = m_loadingSteps - 1;
        string sceneName = (args.Length > 0) ? args[0] as string : null;
        string[] additives = (args.Length > 1) ? args[1] as string[] : null;
        string[] resources = (args.Length > 2) ? args[2] as string[] : null;

        GameObject LoadingPanel = DisplayLoaderWidget();

        while (pending.Contains(sceneName))
        {
            yield return new WaitForSeconds(0.5f);
        }
        // Only a one-step load resets the bar to 0. With more steps, the bar keeps the value left
        // by the earlier step until the loop below updates it.
        ProgressBarBehaviour progressBar = LoadingPanel.GetComponentInChildren<ProgressBarBehaviour>();
        if (progressBar != null)
        {
            progressBar.wholeNumbers = false;
            progressBar.textFormatter = GetProgressBarText;
            progressBar.maxValue = 100f;
            LoadingPanel.SetActive(true);
            progressBar.enabled = true;
            if (m_loadingSteps == 1)
            {
                progressBar.currentValue = 0;
            }
        }

        // The main scene and each additive scene get an equal share of this step. For example, two
        // additive scenes give three levels.
        int levels = 1 + additives.Length;
        AsyncOperation loadAsyncOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
        // With activation held back, Unity's async scene load stops at 0.9 progress, so this loop
        // exits at that point. Worked example with 2 steps, 0 completed, 2 levels and progress
        // 0.45: 0 + (100 * 0.45 / 2) / 2 = 11.25.
        loadAsyncOperation.allowSceneActivation = false;
        while (loadAsyncOperation.progress < 0.9f)
        {
            if (progressBar != null)
            {
                progressBar.currentValue = GetLoadPercentage(loadAsyncOperation.progress, levels, loadPosition);
            }
            yield return null;
        }
        yield return new WaitForEndOfFrame();
        // Activation is allowed after one end-of-frame wait. The routine then goes straight on to
        // the additive scenes and does not wait for the operation to report done.
        loadAsyncOperation.allowSceneActivation = true;
        // The main scene fills its share of the step, one level out of the level count.
        if (progressBar != null)
        {
            progressBar.currentValue = (float)Math.Floor(GetLoadPercentage(1, levels, loadPosition));
        }
        
        // Counts the levels loaded so far; each additive's progress is added to it, so the bar keeps
        // growing across additive loads and the completed steps are counted once.
        float currentProgress = 1f;
        // Each additive scene is loaded fully, checked by isDone, before the next one starts. The
        // bar moves from (k / levels) to ((k + 1) / levels) of the step.
        foreach (string scene in additives)
        {
            AsyncOperation additiveAsync = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
            while (!additiveAsync.isDone)
            {
                if (progressBar != null)
                {
                    progressBar.currentValue = GetLoadPercentage(currentProgress + additiveAsync.progress, levels, loadPosition);
                }
                yield return null;
            }
            if (progressBar != null)
            {
                progressBar.currentValue = GetLoadPercentage(currentProgress + 1.0f, levels, loadPosition);
            }

            yield return new WaitForEndOfFrame();
            currentProgress++;
        }

        if (resources != null && resources.Length > 0)
        {
            // The resources are mapped to bundles and loaded as a nested foreground load. That
            // load adds one to m_loadingSteps and to m_stepsCompleted, so the bar is rescaled
            // partway through.
            string[] bundlesToLoad = MonoBehaviourSingleton<AssetBundleManager>.instance.GetBundlesForResources(resources);
            if (bundlesToLoad.Length > 0)
            {
                yield return StartCoroutine(AsyncLoadAssets(new object[] { bundlesToLoad }));
            }
        }

        // Cleared here so that a later request for the same scene is queued again.
        m_loadingLevelHash = 0;

        // Analytics are recorded only until the first NotifySceneReady sets the completion flag.
        if (!m_applicationLoadCompleted)
        {
            int timeSinceStart = Convert.ToInt32(TimeHelper.GetTimeSinceGameStart());
            AnalyticsHelper.TrackEvent("loading_ends", new Dictionary<string, object> { { "load_time_ms", timeSinceStart }, { "loading_type", "first_scene_loaded" } });
        }

        // This is not awaited, so FlushQueue can go on to the next action while the SCENES_LOADED
        // broadcast is still waiting for a listener.
        StartCoroutine(WaitForListener());
    }


	/// <summary>
	/// Polls the combined download progress once per second until it reaches 1. The bar value
	/// depends on the current step counters: with 2 steps and none completed, a finished download
	/// shows 50.
	/// </summary>
	public IEnumerator UpdateDLCProgressBar( ProgressBarBehaviour progressBar, string[] bundles )
	{
        DownloadManager dl = MonoBehaviourSingleton<DownloadManager>.instance;

        float progressOfBundles = 0f;
        do
        {
            progressOfBundles = dl.ProgressOfBundles( bundles );

            if( progressBar != null )
            {
                progressBar.currentValue = GetLoadPercentage( progressOfBundles, 1, 1 );
            }
            yield return new WaitForSeconds( 1f );
        } while (progressOfBundles < 1f);
    }
    
    /// <summary>
    /// Polls every half second until a SCENES_LOADED listener exists, then broadcasts once.
    /// </summary>
    IEnumerator WaitForListener()
    {
        bool hasListener = false;
        while (!hasListener)
        {
            if (Messenger.HasListener("SCENES_LOADED"))
            {
                Messenger.Broadcast("SCENES_LOADED");
                hasListener = true;
                yield break;
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
        m_stepsCompleted++;
    }

    /// <summary>
    /// Ends a load cycle. The first call records analytics and sets ApplicationLoadComplete, and
    /// every call resets the step counters to the two-step default before hiding the widget.
    /// </summary>
    public void NotifySceneReady()
	{
        if (!m_applicationLoadCompleted)
        {
            int timeSinceStart = Convert.ToInt32(TimeHelper.GetTimeSinceGameStart());
            AnalyticsHelper.TrackEvent("loading_ends", new Dictionary<string, object> { { "load_time_ms", timeSinceStart }, { "loading_type", "first_scene_initialization_complete" } });

            m_applicationLoadCompleted = true;
        }

        m_loadingSteps = 2;
        m_stepsCompleted = 0;

        DisableLoaderWidget();
		
		if( Messenger.HasListener( "SCENE_READY" ) )
		{
			Messenger.Broadcast( "SCENE_READY" );
		}
	}


	public void NotifyDownloadInProgress( bool isCached )
	{
        Debug.LogError("SceneLoaderWidget needed. Refactor into a dialog please.");

    }

	/// <summary>
	/// Switches downloads to foreground and shows the widget. It then starts a new poller over
	/// every bundle in the build, keeping a handle to it in m_dlcProgressBarRoutine.
	/// </summary>
	public void ShowDownloadProgressBar()
	{
		MonoBehaviourSingleton<DownloadManager>.instance.DownloadingInBackground = false;
		GameObject downloadWidget = DisplayLoaderWidget();
		ProgressBarBehaviour progressBar = downloadWidget.GetComponentInChildren<ProgressBarBehaviour>();
		// The poller started by an earlier call is stopped, so one poller runs the bar.
		StopCoroutine( "UpdateDLCProgressBar" );
		if( m_dlcProgressBarRoutine != null )
		{
			StopCoroutine( m_dlcProgressBarRoutine );
		}
		m_dlcProgressBarRoutine = StartCoroutine( UpdateDLCProgressBar( progressBar, MonoBehaviourSingleton<DownloadManager>.instance.BundlesInBuild ) );
	}


	/// <summary>
	/// Shows up to two decimals. For example, 16.666 is shown as "16.67%" and 50 as "50%".
	/// </summary>
	public string GetProgressBarText( ProgressBarBehaviour progressBar )
	{
		return progressBar.currentValue.ToString("0.##") + "%";
	}
	
	
	/// <summary>
	/// Missing trailing arguments default to null or false. args[2] and args[3], when present, are
	/// unboxed as bool.
	/// </summary>
	public IEnumerator AsyncLoadAssets( params object[] args )
    {
        string[] bundleNames = (args.Length > 0) ? args[0] as string[] : null;
        UnityAction callback = (args.Length > 1) ? args[1] as UnityAction : null;
        bool standalone = (args.Length > 2) ? (bool)args[2] : false;
        bool background = (args.Length > 3) ? (bool)args[3] : false;
        // A foreground non-standalone load adds a step to the current bar, for example 2 becomes
        // 3. A standalone load collapses the bar to one step, so the download fills it from 0 to
        // 100.
        if (!background)
        {
            if (!standalone)
            {
                m_loadingSteps++;
            }
            else
            {
                m_loadingSteps = 1;
            }
        }
		DownloadManager dl = MonoBehaviourSingleton<DownloadManager>.instance;
		ProgressBarBehaviour progressBar = null;
		GameObject LoadingPanel = null;
		
		// The widget is shown for background loads too, but only foreground loads set up and
		// update the progress bar.
		LoadingPanel = DisplayLoaderWidget();
		if( !background && ( LoadingPanel != null ) )
		{
			progressBar = LoadingPanel.GetComponentInChildren<ProgressBarBehaviour>();
			if( progressBar != null )
			{
				progressBar.wholeNumbers = false;
				progressBar.maxValue = 100f;
				progressBar.currentValue = 0f;
				progressBar.textFormatter = GetProgressBarText;
			}
		}

		
		// Starts every download, then checks combined progress once per second. The check is a
		// do-while with the wait inside, so the routine takes at least one second even when
		// everything is already downloaded.
		if( bundleNames != null )
        {
			foreach(string bundleName in bundleNames)
			{
				dl.StartDownload( bundleName, background );
			}
			
			
			float progressOfBundles = 0f;
			do
			{
				progressOfBundles = dl.ProgressOfBundles( bundleNames );

				if( !background && progressBar != null )
				{
					progressBar.currentValue = GetLoadPercentage( progressOfBundles, 1, 1 );
				}
				yield return new WaitForSeconds( 1f );
			} while (progressOfBundles < 1f);
		}
		else
		{
			Debug.LogWarning( "We were not given any assets to async preload" );
		}
		
		
		if( !background && progressBar != null )
		{
			progressBar.currentValue = GetLoadPercentage( 1, 1, 1 );
		}
		
		
		if( callback != null )
		{
			callback();
		}
		
		
		// A finished foreground load counts as one completed step. A standalone load also resets
		// the counters to the defaults used by NotifySceneReady and hides the widget itself.
		if( background == false )
		{
			m_stepsCompleted++;
			if( standalone == true )
			{
				m_loadingSteps = 2;
				m_stepsCompleted = 0;
				DisableLoaderWidget();
			}
		}
	}


	public void BeginSceneInitialization()
	{
		// Reads through the property, so the widget is created if it does not exist yet.
		GameObject sceneLoader = MonoBehaviourSingleton<UltraLoadManager>.instance.sceneLoader;
		sceneLoader.SetActive( true );

        Debug.LogError("SceneLoaderWidget needed. Refactor into a dialog please.");
    }
	
	
	public void UpdateSceneInitializationProgress(int amountLoaded, int totalAmount )
	{
        Debug.LogError("SceneLoaderWidget needed. Refactor into a dialog please.");
        return;
	}
	
	
	public void EndSceneInitialization( UnityAction callback )
	{
		callback();
        Debug.LogError("SceneLoaderWidget needed. Refactor into a dialog please.");
    }

	
	/// <summary>
	/// A null scene name leaves the stored indeterminate hash unchanged while still showing the
	/// widget in indeterminate mode.
	/// </summary>
	public void StartIndeterminate( string sceneName = null )
	{
		if( sceneName != null )
		{
			m_indeterminateLoadingHash = sceneName.GetHashCode();
        }
		m_interdeterminateLoadingInProgress = true;
        GameObject loadingPanel = DisplayLoaderWidget();
		if( loadingPanel != null )
		{
			loadingPanel.GetComponent<SceneLoaderWidget>().SetIndeterminate( true );
		}
	}

	
	public void StopIndeterminate()
	{
		// The widget is hidden only when no flush is running and no request arrived in recent
		// frames. The indeterminate state is cleared in every case.
		if(( m_flushInProgress == false ) && ( m_frameQueued == 0 ))
		{
			DisableLoaderWidget();
		}
		m_indeterminateLoadingHash = 0;
		m_interdeterminateLoadingInProgress = false;
	}
	
	
	/// <summary>
	/// The integer part 100 / m_loadingSteps uses integer division. Example with 3 steps, 2
	/// completed, progress 0.5 and 1 level: 33 * 2 + (100 * 0.5 / 1) / 3 = 66 + 16.67 = 82.67.
	/// </summary>
	private float GetLoadPercentage( float progress, int levels, int loadPosition )
	{
		return ( (100/m_loadingSteps) * m_stepsCompleted ) + ( (100 * progress / levels) / m_loadingSteps );
	}


	/// <summary>
	/// Creates the widget on first access and keeps it across scene loads. DestroyLoaderWidget
	/// clears the field, so the next access creates a new widget.
	/// </summary>
	public GameObject sceneLoader
	{
		get
		{
            if (m_sceneLoader == null)
            {
                m_sceneLoader = AssetBundleManager.Instantiate("gui/widgets/SceneLoader");
                DontDestroyOnLoad(m_sceneLoader);
            }
            return m_sceneLoader;
		}
	}


	/// <summary>
	/// The do-while needs a non-empty queue, which Update guarantees before starting a flush.
	/// Actions added during a flush are run by the same loop, in FIFO order.
	/// </summary>
	private IEnumerator FlushQueue()
	{
		m_flushInProgress = true;
		
		
		if( ( sceneLoader != null ) )
		{
			if( sceneLoader.activeInHierarchy == false )
			{
				sceneLoader.SetActive( true );
			}
		}

		
		do
		{
			LoaderAction task = m_executionQueue.Dequeue();
			yield return StartCoroutine( task.executor( task.actionArgs ) );
		} while (m_executionQueue.Count > 0);

		m_flushInProgress = false;
	}

	
	/// <summary>
	/// The message is shown only if the widget exists. showGuestScreen is not passed on.
	/// </summary>
	public void BlockApplication( string message, string url = null, bool showActionButton = true, bool showGuestScreen = false)
	{
		GameObject loadingPanel = DisplayLoaderWidget();
		if( loadingPanel != null )
		{
			loadingPanel.GetComponent<SceneLoaderWidget>().ShowBlockMessage( message, url, showActionButton );
		}
	}
	
	public void HideBlockMessagePanel()
	{
        Debug.LogError("SceneLoaderWidget needed. Refactor into a dialog please.");
	}

	
	/// <summary>
	/// Always goes through the property, so the widget is created if needed, then activated.
	/// </summary>
	public GameObject DisplayLoaderWidget()
	{
		GameObject loadWidget = sceneLoader;
		if( loadWidget != null )
		{
			loadWidget.SetActive( true );
		}
		return loadWidget;
	}


	public void DisableLoaderWidget()
    {
		// Reads the field directly, so hiding never creates a widget. Hide leaves the object in
		// place for the next display.
		if( m_sceneLoader != null )
		{
			m_sceneLoader.GetComponent<SceneLoaderWidget>().Hide();
		}
    }

	public void DestroyLoaderWidget()
	{
		if( m_sceneLoader != null )
		{
			Destroy( m_sceneLoader );
			m_sceneLoader = null;
		}
	}
	
	public IEnumerator LaunchApplication( UltraLoadManagerApplicationCallback callback = null )
	{
		m_applicationLoadCompleted = false;

		// The key is specific to the bundle version. Stored props with flag 0 mean an upgrade, no
		// props with flag 0 mean a first launch, and flag 1 means neither. Setting the flag to 1
		// makes later launches of the same version count as neither.
		var clientVersionKey = "Version" + SystemInfoHelper.bundleVersion;
		var versionFlag = PlayerPrefs.GetInt(clientVersionKey, 0);
		var propsString = PlayerPrefs.GetString("commonProps");
		m_applicationLaunchIsUpgrade = !string.IsNullOrEmpty(propsString) && versionFlag == 0;
        m_applicationLaunchIsFirstLaunch = string.IsNullOrEmpty(propsString) && versionFlag == 0;
		PlayerPrefs.SetInt(clientVersionKey, 1);
		PlayerPrefs.Save();

		StartIndeterminateLoading();

        // On first launch, the system language is stored only if it matches a known language.
        // Otherwise English is used without being stored, so later launches fall back to English
        // through the default value.
        if (m_applicationLaunchIsFirstLaunch)
        {
            string userLanguage = "English";
            foreach (string language in Localization.knownLanguages)
            {
                if (Application.systemLanguage.ToString().Equals(language))
                {
                    userLanguage = language;
                    PlayerPrefs.SetString("Language", userLanguage);
                    PlayerPrefs.Save();
                    break;
                }
            }
            Localization.language = userLanguage;
        }
        else
        {
            Localization.language = PlayerPrefs.GetString("Language", "English");
        }

		int timeSinceStart = Convert.ToInt32(TimeHelper.GetTimeSinceGameStart());
		AnalyticsHelper.TrackEvent("loading_ends", new Dictionary<string, object>{{"load_time_ms", timeSinceStart}, {"loading_type", "requesting_application_config"}});
		
		timeSinceStart = Convert.ToInt32(TimeHelper.GetTimeSinceGameStart());
		timeSinceStart = Convert.ToInt32(TimeHelper.GetTimeSinceGameStart());
		AnalyticsHelper.TrackEvent("loading_ends", new Dictionary<string, object>{{"load_time_ms", timeSinceStart}, {"loading_type", "application_config_received"}});

		// The callback runs before the single frame yield that ends the coroutine.
		if( callback != null )
		{
			callback();
		}

		yield return null;
	}
}
