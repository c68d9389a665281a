using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Alvedex;

/// <summary>
/// Reads the content manifest from the content server (environment "contentUrl") and downloads its
/// bundles. With asset bundles disabled it loads nothing and reports no patch.
/// </summary>
public class DownloadManager : MonoBehaviourSingleton<DownloadManager>
{
	private const string MANIFEST_FILE = "manifest.json";
	private const string BUNDLE_FOLDER = "bundles/";
	private const float RETRY_DELAY = 5f;

	private ContentManifest m_manifest;
	private Dictionary<string, WWW> m_downloaded = new Dictionary<string, WWW>();
	private Dictionary<string, int> m_downloadedVersions = new Dictionary<string, int>();
	private Dictionary<string, WWW> m_downloading = new Dictionary<string, WWW>();
	private List<string> m_failed = new List<string>();
	private Queue<string> m_backgroundQueue = new Queue<string>();

	/// <summary>
	/// True once the first manifest request has finished, successfully or not.
	/// </summary>
	public bool ConfigLoaded { get; private set; }

	/// <summary>
	/// While true, background bundles download one at a time; setting it false starts every queued
	/// bundle at once.
	/// </summary>
	public bool DownloadingInBackground { get; set; }

	public string[] BundlesInBuild
	{
		get { return (m_manifest != null && m_manifest.bundles != null) ? m_manifest.bundles.Keys.ToArray() : new string[0]; }
	}

	/// <summary>
	/// True when the downloaded data patches this client version, so bundles win over built-in Resources.
	/// </summary>
	public bool ClientVersionHasPatch
	{
		get { return m_manifest != null && m_manifest.patchedClientVersions != null && m_manifest.patchedClientVersions.Contains(SystemInfoHelper.bundleVersion); }
	}

	private void Start()
	{
		if (MonoBehaviourSingleton<EnvironmentManager>.instance.GetConfigValue("EnableAssetBundles").AsBool)
		{
			StartCoroutine(RefreshDLC(null));
		}
	}

	/// <summary>
	/// Fetches the manifest; needsUpdate is true when a downloaded bundle has a newer version. Downloaded
	/// bundles stay usable until StartDownload fetches their new version.
	/// </summary>
	public IEnumerator RefreshDLC(Action<bool, bool> callback)
	{
		WWW www = new WWW(GetContentUrl() + MANIFEST_FILE);
		while (!www.isDone)
		{
			yield return null;
		}

		bool success = false;
		bool needsUpdate = false;
		if (string.IsNullOrEmpty(www.error))
		{
			try
			{
				ContentManifest manifest = JsonConvert.DeserializeObject<ContentManifest>(www.text);
				if (manifest.bundles != null)
				{
					foreach (KeyValuePair<string, int> bundle in manifest.bundles)
					{
						int version;
						needsUpdate |= m_downloadedVersions.TryGetValue(bundle.Key, out version) && version != bundle.Value;
					}
				}
				m_manifest = manifest;
				success = true;
			}
			catch (Exception e)
			{
				Debug.LogError("content manifest could not be read: " + e.Message);
			}
		}
		else
		{
			Debug.LogError("content manifest could not be downloaded: " + www.error);
		}

		ConfigLoaded = true;
		if (callback != null)
		{
			callback(success, needsUpdate);
		}
	}

	public string[] GetBundleGroup(string groupName)
	{
		List<string> group = null;
		if (m_manifest == null || m_manifest.groups == null || !m_manifest.groups.TryGetValue(groupName, out group))
		{
			Debug.LogError("bundle group " + groupName + " not found.");
		}
		return (group != null) ? group.ToArray() : new string[0];
	}

	/// <summary>
	/// The finished download of the bundle, or null when it has not been downloaded.
	/// </summary>
	public WWW GetWWW(string bundleName)
	{
		WWW www;
		m_downloaded.TryGetValue(bundleName, out www);
		return www;
	}

	/// <summary>
	/// Average progress of the bundles from 0 to 1; bundles missing from the manifest count as finished.
	/// </summary>
	public float ProgressOfBundles(string[] bundleNames)
	{
		if (bundleNames == null || bundleNames.Length == 0)
		{
			return 1f;
		}

		float progress = 0f;
		foreach (string bundleName in bundleNames)
		{
			WWW www;
			if (IsCurrent(bundleName) || m_failed.Contains(bundleName))
			{
				progress += 1f;
			}
			else if (m_downloading.TryGetValue(bundleName, out www))
			{
				progress += Mathf.Min(www.progress, 0.99f);
			}
		}
		return progress / bundleNames.Length;
	}

	/// <summary>
	/// Downloads the bundle unless its current version is downloaded or on its way. Background
	/// bundles wait in a queue and download one at a time.
	/// </summary>
	public void StartDownload(string bundleName, bool background)
	{
		if (m_manifest == null || m_manifest.bundles == null || !m_manifest.bundles.ContainsKey(bundleName))
		{
			Debug.LogError("bundle " + bundleName + " is not in the content manifest.");
			if (!m_failed.Contains(bundleName))
			{
				m_failed.Add(bundleName);
			}
			return;
		}
		if (IsCurrent(bundleName) || m_downloading.ContainsKey(bundleName) || m_backgroundQueue.Contains(bundleName))
		{
			return;
		}

		m_failed.Remove(bundleName);
		if (background)
		{
			m_backgroundQueue.Enqueue(bundleName);
			if (!DownloadingInBackground)
			{
				DownloadingInBackground = true;
				StartCoroutine(DownloadBackgroundQueue());
			}
		}
		else
		{
			StartCoroutine(Download(bundleName, false));
		}
	}

	private IEnumerator DownloadBackgroundQueue()
	{
		while (m_backgroundQueue.Count > 0)
		{
			string bundleName = m_backgroundQueue.Dequeue();
			if (DownloadingInBackground)
			{
				yield return StartCoroutine(Download(bundleName, true));
			}
			else
			{
				StartCoroutine(Download(bundleName, true));
			}
		}
		DownloadingInBackground = false;
	}

	private IEnumerator Download(string bundleName, bool background)
	{
		int version = m_manifest.bundles[bundleName];
		WWW www = new WWW(GetContentUrl() + BUNDLE_FOLDER + bundleName);
		m_downloading[bundleName] = www;
		while (!www.isDone)
		{
			yield return null;
		}

		if (string.IsNullOrEmpty(www.error) && www.assetBundle != null)
		{
			m_downloading.Remove(bundleName);
			m_downloaded[bundleName] = www;
			m_downloadedVersions[bundleName] = version;
			if (background)
			{
				MonoBehaviourSingleton<AssetBundleManager>.instance.NotifyBackgroundBundleDownloaded(bundleName, www.assetBundle.GetAllAssetNames());
			}
		}
		else
		{
			// Stays downloading, short of done, and is tried again: a bundle counts as loaded only once
			// its assets are there.
			Debug.LogError("bundle " + bundleName + " could not be downloaded: " + www.error);
			StartCoroutine(RetryDownload(bundleName, background));
		}
	}

	private IEnumerator RetryDownload(string bundleName, bool background)
	{
		yield return new WaitForSeconds(RETRY_DELAY);
		m_downloading.Remove(bundleName);
		if (m_manifest.bundles != null && m_manifest.bundles.ContainsKey(bundleName) && !IsCurrent(bundleName))
		{
			StartCoroutine(Download(bundleName, background));
		}
	}

	private bool IsCurrent(string bundleName)
	{
		int version;
		return m_downloadedVersions.TryGetValue(bundleName, out version) && m_manifest != null && m_manifest.bundles != null
			&& m_manifest.bundles.ContainsKey(bundleName) && m_manifest.bundles[bundleName] == version;
	}

	private string GetContentUrl()
	{
		string url = MonoBehaviourSingleton<EnvironmentManager>.instance.GetConfigValue("contentUrl");
		if (string.IsNullOrEmpty(url))
		{
			Debug.LogError("environment contentUrl is not set.");
			return string.Empty;
		}
		return url.EndsWith("/") ? url : url + "/";
	}
}
