using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;
using System.Linq;
using Alvedex;
using System;

/// <summary>
/// Singleton that maps asset and config file names to the bundles holding them and resolves loads
/// from built-in Resources or from downloaded bundles.
/// </summary>
public class AssetBundleManager : MonoBehaviourSingleton<AssetBundleManager>
{
	public const string PATH_INTRO = "intro/";
	
	private bool m_initialized = false;
	private bool m_initializing = false;
	private bool m_dataDownloaded = false;
	private bool m_backgroundDLCComplete = false;	
	private List<UnityAction> m_initCallbacks = new List<UnityAction>();
	
	private Dictionary<string, string> assetManifest = new Dictionary<string, string>();
	private Dictionary<string, string> rawConfigs = new Dictionary<string, string>();
	
	private bool m_useBundles = true;

	// cache of resources found in the primary bundle
	private Dictionary<string, UnityEngine.Object> m_resourceCache  = new Dictionary<string, UnityEngine.Object>();
	
	
	void Awake() 
	{
		// Kept across scene loads so the manifest, the resource cache and any running load
		// coroutines survive scene changes.
		DontDestroyOnLoad(gameObject);
	}
		
	/// <summary>
	/// The key must already be lowercased and without extension, the form ParseBundleAssets stores.
	/// </summary>
	public bool IsUniqueResource(string resource)
	{
		return assetManifest.ContainsKey(resource);
	}
	
	/// <summary>
	/// Safe to call many times. Before initialization finishes, each distinct callback is queued
	/// once and only the first call starts the coroutine. After that, callbacks run at once.
	/// </summary>
	public void Init(UnityAction callback = null)
	{
		if(!m_initialized)
		{
			if(callback != null && !m_initCallbacks.Contains(callback))
			{
				m_initCallbacks.Add(callback);
			}
			
			if(!m_initializing)
			{
				m_initializing = true;
				StartCoroutine("Initialize");
			}
		}
		else
		{
			if(callback != null)
				callback();	
		}
	}
	
	public void EarlyInit(UnityAction callback)
	{
			callback();
	}
		
	IEnumerator Initialize()
	{
		// When bundles are disabled, nothing waits on the DownloadManager and initialization
		// finishes in this same frame.
		m_useBundles = MonoBehaviourSingleton<EnvironmentManager>.instance.GetConfigValue("EnableAssetBundles").AsBool;
		
		// wait for the manifest DL to complete if it hasn't already
		if(m_useBundles)
		{
			DownloadManager dl = MonoBehaviourSingleton<DownloadManager>.instance;
			// The bundle group lookup below needs the downloaded config, so this polls once per
			// frame until it is loaded.
			while (! dl.ConfigLoaded)
			{
				yield return null;
			}
		}
		
		// download the game data bundles
		if(m_useBundles)
		{
			DownloadManager dlm = MonoBehaviourSingleton<DownloadManager>.instance;
			
			int timeSinceStart = Convert.ToInt32(TimeHelper.GetTimeSinceGameStart());
			AnalyticsHelper.TrackEvent("loading_ends",new Dictionary<string, object>() {
				{"load_time_ms",timeSinceStart},		
				{"loading_type","asset_config_received"}
			});
			
			// grab a local reference to the set of bundles we'll be loading
			// because bundle list could eventually change
			string[] bundlesToInitialize = dlm.GetBundleGroup("dataonly");
			
			// Load the startup bundles and parse their file names
			UltraLoadManager.LoadAssets(bundlesToInitialize, delegate() {
				
				timeSinceStart = Convert.ToInt32(TimeHelper.GetTimeSinceGameStart());
				AnalyticsHelper.TrackEvent("loading_ends",new Dictionary<string, object>() {
					{"load_time_ms",timeSinceStart},		
					{"loading_type","data_download_complete"}
				});
				
				foreach(string b in bundlesToInitialize)
				{
					// Registers every asset name in each loaded bundle so GetResource and
					// GetConfig can find their bundle by file name.
					ParseBundleAssets(b, dlm.GetWWW(b).assetBundle.GetAllAssetNames());
				}
				
				FinishInit();
			},false, false);
		}
		else
		{
			FinishInit();
		}
		
		yield return null;
	}
	
	/// <summary>
	/// m_initialized is set before the queued callbacks run, so they already get bundle lookups and
	/// any Init call made from inside them runs at once instead of being queued.
	/// </summary>
	private void FinishInit()
	{
		m_initialized = true;
		m_initializing = false;
			
		// look for callbacks while initialize was still in process
		foreach(UnityAction act in m_initCallbacks)
		{
			if(act != null)
				act();
		}
		
		// Cleared after the loop so callbacks queued during this run are not invoked twice.
		m_initCallbacks.Clear();
		
		m_dataDownloaded = true;
		
		// load the remaining startup bundles now in the background
		if(m_useBundles)
		{
			DownloadManager dlm = MonoBehaviourSingleton<DownloadManager>.instance;
			// The remaining bundles load in the background. BackgroundDLCComplete stays false
			// until every one of them is parsed.
			UltraLoadManager.LoadAssets(dlm.BundlesInBuild, delegate() {
				foreach(string b in dlm.BundlesInBuild)
				{
					ParseBundleAssets(b, dlm.GetWWW(b).assetBundle.GetAllAssetNames());
				}
				
				int timeSinceStart = Convert.ToInt32(TimeHelper.GetTimeSinceGameStart());
				AnalyticsHelper.TrackEvent("loading_ends",new Dictionary<string, object>() {
					{"load_time_ms",timeSinceStart},		
					{"loading_type","asset_download_complete"}
				});
				
				m_backgroundDLCComplete = true;
			},false, true);
		}
		else
		{
			m_backgroundDLCComplete = true;
		}
	}
	
	public bool GameDataInitialized
	{
		get 
		{
			return m_dataDownloaded;
		}	
	}
	
	public bool BackgroundDLCComplete
	{
		get 
		{
			// Without bundles there is nothing to download in the background, so this always
			// reports complete.
			if(m_useBundles)
				return m_backgroundDLCComplete;
			else
				return true;
		}	
	}
	
	/// <summary>
	/// Used to determine if a session restart is required. A restart
	/// is required anytime a new DLC version has been patched and
	/// downloaded.
	/// </summary>
	/// <param name="callback">callback.</param>
	public void CheckRestartRequired(UnityAction<bool> callback = null)
	{
		if(!m_useBundles)
		{
			if(callback != null)
				callback(false);
			
			return;
		}
		
		DownloadManager dl = MonoBehaviourSingleton<DownloadManager>.instance;
		// Only reports whether a newer DLC version exists. Nothing is loaded or blocked here.
		StartCoroutine(dl.RefreshDLC(delegate(bool success, bool needsUpdate) {
			if(callback != null)
				callback(needsUpdate);
		}));
	}

	/// <summary>
	/// Refreshes the DLC and, when a new version is found, either loads the new
	/// bundles right away or blocks the session until it is restarted.
	/// </summary>
	/// <param name="callback">callback.</param>
	/// <param name="requireRestart">block the session instead of loading the new bundles.</param>
	/// <param name="standalone">passed on to the bundle loader.</param>
	public void CheckAndDownloadMissingContent(UnityAction callback = null, bool requireRestart = false, bool standalone = false)
	{
		if(!m_useBundles)
		{
			if(callback != null)
				callback();
			
			return;
		}
		
		DownloadManager dl = MonoBehaviourSingleton<DownloadManager>.instance;
		StartCoroutine(dl.RefreshDLC(delegate(bool success, bool needsUpdate) {
			if(success)
			{
				if(needsUpdate && !requireRestart)
				{
					// Both flags drop while the new bundles load, so GameDataInitialized and
					// BackgroundDLCComplete report false during the reload.
					m_dataDownloaded = false;
					m_backgroundDLCComplete = false;
					
					UltraLoadManager.LoadAssets(dl.BundlesInBuild, delegate() {
						// Re-parsing overwrites config mappings with the new bundle names. Asset
						// mappings that already exist keep their first bundle.
						foreach(string b in MonoBehaviourSingleton<DownloadManager>.instance.BundlesInBuild)
						{
							ParseBundleAssets(b, dl.GetWWW(b).assetBundle.GetAllAssetNames());
						}
						
						// reload the localization from the refreshed bundles
						TextAsset localization = GetConfig("Localization", true);
						if(localization != null)
							Localization.LoadCSV(localization, false);
						
						// The callback runs before the flags are set back to true, so inside it
						// GameDataInitialized still reads false.
						if(callback != null)
							callback();
						
						m_dataDownloaded = true;
						m_backgroundDLCComplete = true;
					}, standalone, false);
				}
				else if(needsUpdate && requireRestart)
				{
					// With requireRestart, a new version blocks the application and the callback
					// is never invoked.
					RequireSessionRestart();
				}
				else if(callback != null)
				{
					callback();
				}
			}
			else if(callback != null)
			{
				callback();
			}
		}));
	}

	// this is a much more lazy way of loading resources
	// where we don't necessarily know where it's located
	// could just be in the intro bundle or not
	// so try for both
	public UnityEngine.Object ResourcesLoad(string path)
	{
		// check the cache
		if(m_resourceCache.ContainsKey(path))
			return m_resourceCache[path];

		// load it now
		UnityEngine.Object result = Resources.Load(PATH_INTRO + Path.GetFileNameWithoutExtension(path));
		// The intro folder is tried first by bare file name, e.g. "ui/Logo.png" becomes
		// "intro/Logo". Then the raw path is tried. Only non-null results are cached, so a miss is
		// retried on the next call.
		if(result == null)
			result = Resources.Load(path);

		if(result != null)
			m_resourceCache[path] = result;

		return result;
	}
	
	// this is a much more lazy way of loading resources
	// where we don't necessarily know where it's located
	// could just be in the intro bundle or not
	// so try for both
	public UnityEngine.Object ResourcesLoad(string path, System.Type typeReference)
	{
		// check the cache
		if(m_resourceCache.ContainsKey(path))
			return m_resourceCache[path];

		// load it now
		UnityEngine.Object result = Resources.Load(PATH_INTRO + Path.GetFileNameWithoutExtension(path), typeReference);	
		// Same lookup as the untyped overload. The cache is keyed by path only, so a later call
		// with another type gets whatever object was cached first.
		if(result == null)
			result = Resources.Load(path, typeReference);

		if(result != null)
			m_resourceCache[path] = result;

		return result;
	}

	/// <summary>
	/// Determines if a resource exists in the asset database based on the file name. Useful in determining what 3D models or other assets to display based on server version etc.
	/// </summary>
	/// <returns><c>true</c>, if the asset is listed in the asset database, <c>false</c> otherwise.</returns>
	/// <param name="path">Path.</param>
	public bool CheckAssetDatabase(string path)
	{
		// remove extension and lowercase
		path = FormatAssetName(path);
		// Manifest keys are lowercased file names without extension, so the path is compared by
		// file name only, its extension dropped.
		return assetManifest.ContainsKey(Path.GetFileNameWithoutExtension(path));
	}
		
	public UnityEngine.Object GetResource(string path)
	{
		UnityEngine.Object result = null;
		
		// only search for bundled resources if we're using bundles 
		// and if we have no patched build data
		if( !m_useBundles || (m_useBundles && ! MonoBehaviourSingleton<DownloadManager>.instance.ClientVersionHasPatch))
		{
			result = ResourcesLoad(path);
		}
		
		// Before Init completes, the manifest is empty and only built-in Resources can be
		// returned.
		if(!m_initialized)
		{
			return result;
		}
		
		// try for a bundled resource if we didn't find it in resources
		if(result == null)
		{
			string fileName = Path.GetFileName(path);
			fileName = FormatAssetName(fileName);
			
			string bundleName = string.Empty;
			
			if(assetManifest.ContainsKey(fileName))
			{
				bundleName = assetManifest[fileName];
			}
			
			// we know what bundle the resource should be in
			if(! bundleName.Equals(string.Empty) && result == null && m_useBundles)
			{
				DownloadManager dl = MonoBehaviourSingleton<DownloadManager>.instance;
				WWW assets = dl.GetWWW(bundleName);
				if(assets != null)
				{
					// Loads by the lowercased name without extension, the same form used as the
					// manifest key.
					result = assets.assetBundle.LoadAsset(fileName);
					
					if(result != null)
						m_resourceCache[path] = result;
				}
			}
		}
		
		// try resources one more time if we have bundles and just patched the app data
		if( !m_useBundles || (m_useBundles && MonoBehaviourSingleton<DownloadManager>.instance.ClientVersionHasPatch))
		{
			if(result == null)
			{
				result = ResourcesLoad(path);
			}
		}
		
		return result;
	}
	
	public UnityEngine.Object GetResource(string path, System.Type typeReference)
	{
		UnityEngine.Object result = null;
		
		// only search for bundled resources if we're using bundles 
		// and if we have no patched build data
		if( !m_useBundles || (m_useBundles && ! MonoBehaviourSingleton<DownloadManager>.instance.ClientVersionHasPatch))
		{
			result = ResourcesLoad(path, typeReference);
		}
		
		if(!m_initialized)
		{
			return result;
		}
		
		// try for a bundled resource if we didn't find it in resources
		if(result == null)
		{
			string fileName = Path.GetFileName(path);
			fileName = FormatAssetName(fileName);
			
			string bundleName = string.Empty;
			
			if(assetManifest.ContainsKey(fileName))
			{
				bundleName = assetManifest[fileName];
			}
			
			// we know what bundle the resource should be in
			if(! bundleName.Equals(string.Empty) && result == null && m_useBundles)
			{
				DownloadManager dl = MonoBehaviourSingleton<DownloadManager>.instance;
				WWW assets = dl.GetWWW(bundleName);
				if(assets != null)
				{
					result = assets.assetBundle.LoadAsset(fileName, typeReference);
					
					if(result != null)
						m_resourceCache[path] = result;
				}
			}
		}
		
		// try resources one more time if we have bundles and just patched the app data
		if( !m_useBundles || (m_useBundles && MonoBehaviourSingleton<DownloadManager>.instance.ClientVersionHasPatch))
		{
			if(result == null)
			{
				result = ResourcesLoad(path, typeReference);
			}
		}
		
		return result;
	}
	
	public TextAsset GetConfig(string path, bool forceBundleCheck = false)
	{
		TextAsset result = null;
		
		// forceBundleCheck bypasses built-in Resources entirely. Bundle results are not cached, so
		// each call reloads from the bundle.
		if(!forceBundleCheck)
		{
			result = ResourcesLoad(path, typeof(TextAsset)) as TextAsset;
		}
		
		if(!m_initialized)
		{
			return result;
		}
		
		if(result == null)
		{
			string fileName = Path.GetFileName(path);
			fileName = FormatAssetName(fileName);
			
			string bundleName = string.Empty;
			
			// if the config has been parsed from a bundle store the current bundle name
			// and use that in the load asset method
			if(rawConfigs.ContainsKey(fileName))
			{
				bundleName = rawConfigs[fileName];
			}
			
			// we know what bundle the resource should be in
			if(! bundleName.Equals(string.Empty))
			{
				DownloadManager dl = MonoBehaviourSingleton<DownloadManager>.instance;
				WWW assets = dl.GetWWW(bundleName);
				if(assets != null)
				{
					result = assets.assetBundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
				}
			}
		}
		
		return result;
	}
	
	public void RequireSessionRestart()
	{
		string dlcRequiredMsg = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("DLC_Required_Message");
		MonoBehaviourSingleton<UltraLoadManager>.instance.BlockApplication(dlcRequiredMsg,null,true);
	}
	
	/// <summary>
	/// Preloads a list of resources into the bundle cache
	/// </summary>
	/// <param name="resources">Resources.</param>
	public void PreloadResources(string[] resources, UnityAction callback = null)
	{
		// Only bundles that are listed in the manifest and not yet loaded are returned. Keys must
		// be lowercased names without extension.
		string[] output = GetBundlesForResources(resources);
		
		// load will short circuit if there are no bundles to load
		if(output.Length > 0)
		{
			UltraLoadManager.LoadAssets(output, delegate() {
				
				if(callback != null)
					callback();
				
			},false, false);	
		}
		else
		{
			if(callback != null)
				callback();
		}
	}
	
	public string[] GetBundlesForResources(string[] resources)
	{		
		// find the list of bundles we need to load
		List<string> bundles = new List<string>();
		
		if(m_useBundles)
		{
			foreach(string r in resources)
			{
				string bundle = null;
				if(assetManifest.ContainsKey(r))
				{
					bundle = assetManifest[r];
				}
			
				if(bundle != null)
				{
					DownloadManager dl = MonoBehaviourSingleton<DownloadManager>.instance;
					bool found = dl.GetWWW(bundle) != null;
				
					// this bundle hasn't been downloaded yet, add it to the list to load
					if(!found)
					{
						bundles.Add(bundle);	
					}
				}
			}
		}
		
		return bundles.ToArray();
	}
		
	/// <summary>
	/// Parses the bundle assets. Registers the config files and the resources found in
	/// the bundle under the bundle's name. This is called every time a new background bundle
	/// is downloaded.
	/// </summary>
	/// <param name="bundleName">Bundle name.</param>
	/// <param name="data">Asset names in the bundle.</param>
	public void NotifyBackgroundBundleDownloaded( string bundleName, string[] data )
	{
		ParseBundleAssets(bundleName, data);
	}
	
	/// <summary>
	/// Keys are lowercased names without extension, e.g. "Assets/Art/Hero.PNG" registers as "hero".
	/// The extension checks are substring matches on the lowercased name.
	/// </summary>
	private void ParseBundleAssets(string bundleName, string[] data)
	{

		foreach(string asset in data)
		{												
			string path = FormatAssetName(asset);
			
			// determine if there's a mapping file to determine where to load a resource from
			if(Path.GetFileName(path).Contains(".json") || Path.GetFileName(path).Contains(".csv"))
			{
				string fileName = Path.GetFileNameWithoutExtension(path);
				// For configs, the last bundle parsed wins.
				if(!rawConfigs.ContainsKey(fileName))
				{
					rawConfigs.Add(fileName, bundleName);
				}
				else
				{
					rawConfigs[fileName] = bundleName;
				}
			}
			// if the bundle doesn't have a map of resources - then use the asset database
			// any path not ending in a json config could be a prefab, sound etc. 
			else if(Path.GetFileName(path).Contains(".tga") || Path.GetFileName(path).Contains(".png") || Path.GetFileName(path).Contains(".prefab") || Path.GetFileName(path).Contains(".mp3"))
			{
				// For assets, the first bundle that registers a name keeps it. Later duplicates
				// are ignored.
				if(!assetManifest.ContainsKey(Path.GetFileNameWithoutExtension(path)))
				{
					assetManifest.Add(Path.GetFileNameWithoutExtension(path), bundleName);
				}	
			}
		}
	}
	
	private string FormatAssetName(string name)
	{
		// Lookups depend on every stored and queried name passing through this one lowercase step.
		return name.ToLower();
	}
	
	// like Resources.Load, but from AssetBundleManager
	public static UnityEngine.Object Load(string resourcePath, System.Type typeReference)
	{
		return AssetBundleManager.instance.GetResource(resourcePath, typeReference);
	}
	
	// like Resources.Load, but from AssetBundleManager
	public static UnityEngine.Object Load(string resourcePath)
	{
		return AssetBundleManager.instance.GetResource(resourcePath);
	}
	
	public static TextAsset LoadConfig(string key)
	{
		return AssetBundleManager.instance.GetConfig(key);
	}
	
	public static GameObject Instantiate(string resourcePath)
	{
		return Instantiate(resourcePath, Vector3.zero);
	}
	
	public static GameObject Instantiate(string resourcePath, Vector3 position)
	{
		GameObject instance = null;
		GameObject prefab = Load(resourcePath) as GameObject;
		if (prefab != null)
		{
			// The clone is named after the file, e.g. "ui/Popup" becomes "Popup".
			instance = UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity) as GameObject;
			instance.name = Path.GetFileName(resourcePath);
		}
		return instance;
	}
	
	private static string ModifyPathForLocalResourceLoad(string path)
	{
		//PUPs/blooddirt_airplane_1.tga
		
		string result = path.Replace("Assets/BundledResources/Resources/",string.Empty);
		string fileName = Path.GetFileName(path);
		string fileNameNoEx = Path.GetFileNameWithoutExtension(path);
		
		result = result.Replace(fileName,fileNameNoEx);
		
		return result;
	}	
}
