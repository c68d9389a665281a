/*
 * Drives the booted game against a content server laid out in a folder under the test's data path.
 * It checks that asset bundles download, that the loading screen shows progress and then hides,
 * and that configs, sprites and prefabs resolve from bundles or from the game's built-in
 * resources. ServeContent must run before the game starts, because it points the GAME_CONTENT_PATH
 * and GAME_ASSET_BUNDLES environment variables at that folder. The explicit IDisposable.Dispose
 * clears those variables again so that later tests in the same process boot without bundles. Each
 * test then advances frames with Player.Step, Run or RunUntil until the state it waits for holds.
 */
using System;
using System.IO;
using System.Linq;
using Kongregate.Api.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Content download and scene loading: asset bundles from the content server, the loading screen, the launch record.
public class LoadingTests : GameTest, IDisposable
{
	/// <summary>
	/// Root of the served folder. ServeContent sets it before its first Write, and Write builds
	/// every path from it.
	/// </summary>
	private string m_content;

	// a content server folder: manifest.json and one folder per bundle
	private void ServeContent(int version = 1)
	{
		m_content = Path.Combine(dataPath, "content");
		// Each bundle carries a version number in the manifest. ServeContent(2) raises only the
		// data bundle's version, which lets the level-load test see a new campaign_news headline
		// while art stays at version 1.
		Write("manifest.json", "{\"bundles\": {\"data\": " + version + ", \"art\": 1}, \"groups\": {\"dataonly\": [\"data\"]}}");
		Write("bundles/data/config/campaign_news.json", "{\"headline\": \"version " + version + "\"}");
		// An empty file is enough because the tests only check the loaded sprite's type and name.
		Write("bundles/art/sprites/BundledBadge.png", "");
		// The prefab file names ToasterWindow, and the first test expects the instantiated object
		// to carry that component.
		Write("bundles/art/prefabs/BundledToaster.prefab", "[\"ToasterWindow\"]");
		// These variables are set last, once the whole folder exists, and the game reads them when
		// it boots.
		Environment.SetEnvironmentVariable("GAME_CONTENT_PATH", m_content);
		Environment.SetEnvironmentVariable("GAME_ASSET_BUNDLES", "true");
	}

	private void Write(string file, string text)
	{
		string path = Path.Combine(m_content, file);
		// This creates nested folders such as bundles/data/config before the file is written into
		// them.
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, text);
	}

	void IDisposable.Dispose()
	{
		// Clearing both variables before GameTest's own Dispose keeps the next test from picking
		// up this folder.
		Environment.SetEnvironmentVariable("GAME_CONTENT_PATH", null);
		Environment.SetEnvironmentVariable("GAME_ASSET_BUNDLES", null);
		Dispose();
	}

	private static GameObject SceneLoader()
	{
		return UltraLoadManager.instance.sceneLoader;
	}

	private static string[] Texts(GameObject root)
	{
		// Passing true also collects text on inactive children, so the texts of a hidden loading
		// screen are still found.
		return root.GetComponentsInChildren<Text>(true).Select(t => t.text).ToArray();
	}

	[Fact]
	public void BundlesDownloadAtStartAndAssetsComeFromBundlesAndResources()
	{
		ServeContent();
		// The test boots through Player.Boot rather than StartGame, so the data path is set here
		// beforehand.
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		Player.Boot();
		// A text ending in "%" shows that the loading screen is reporting the download while it is
		// still running.
		RunUntil(() => GameObject.Find("SceneLoader") != null && Texts(SceneLoader()).Any(t => t.EndsWith("%")), "the loading screen shows the download");
		// a second Init while the data bundles load (as a GameManager's Start makes) waits for the same load
		AssetBundleManager.instance.Init();
		RunUntil(() => GameManager.IsReady() && AssetBundleManager.instance.BackgroundDLCComplete, "the game starts with its bundles");
		// Assert.Single proves that the second Init waited on the same load rather than finishing
		// it a second time.
		Assert.Single(AnalyticsServices.events, e => e.name == "loading_ends" && (string)e.fields["loading_type"] == "asset_download_complete");
		Assert.False(SceneLoader().activeSelf);
		Assert.True(AssetBundleManager.instance.GameDataInitialized);

		// campaign_news comes from the served data bundle, while config/game and UIRoot are not in
		// the served content and still load, from built-in resources.
		Assert.Equal("{\"headline\": \"version 1\"}", AssetBundleManager.LoadConfig("campaign_news").text);
		Assert.NotNull(AssetBundleManager.LoadConfig("config/game"));
		Assert.Equal("BundledBadge", Assert.IsType<Sprite>(AssetBundleManager.Load("sprites/BundledBadge")).name);
		// The prefab is found by its bare name BundledToaster, without the prefabs/ folder.
		Assert.NotNull(AssetBundleManager.Instantiate("BundledToaster").GetComponent<ToasterWindow>());
		Assert.NotNull(AssetBundleManager.Load("UIRoot") as GameObject);
	}

	[Fact]
	public void LoadAssetsAndLoadLevelShowTheirProgressAndFinish()
	{
		ServeContent();
		StartGame();
		RunUntil(() => AssetBundleManager.instance.BackgroundDLCComplete, "the bundles are downloaded");

		bool loaded = false;
		UltraLoadManager.LoadAssets(new[] { "art" }, () => loaded = true, true);
		Player.Step();
		Assert.True(SceneLoader().activeSelf);
		// The art bundle was already downloaded, so one step is enough for the screen to show
		// 100%.
		Assert.Contains("100%", Texts(SceneLoader()));
		RunUntil(() => loaded, "the asset load finishes");
		// The screen hides one step after the completion callback, not in the same frame.
		Player.Step();
		Assert.False(SceneLoader().activeSelf);

		// a level load first fetches the content's new version, then reloads the scene
		ServeContent(2);
		GameManager before = GameManager.instance;
		UltraLoadManager.LoadLevel("Main");
		RunUntil(() => SceneLoader().activeSelf && Texts(SceneLoader()).Any(t => t.EndsWith("%")), "the loading screen shows the level load's progress");
		RunUntil(() => GameManager.instance != before && GameManager.IsReady(), "the level loads");
		Player.Step();
		Assert.False(SceneLoader().activeSelf);
		Assert.Equal("{\"headline\": \"version 2\"}", AssetBundleManager.LoadConfig("campaign_news").text);

		// a scene that takes one step fewer, asked for twice before it is ready, loads, and so does the next
		before = GameManager.instance;
		UltraLoadManager.LoadLevel("user_city");
		// The second request for the same scene arrives before the first is ready.
		UltraLoadManager.LoadLevel("user_city");
		RunUntil(() => GameManager.instance != before && GameManager.IsReady(), "the scene loads");
		before = GameManager.instance;
		UltraLoadManager.LoadLevel("Main");
		RunUntil(() => GameManager.instance != before && GameManager.IsReady(), "the next level loads");
	}

	[Fact]
	public void LaunchApplicationRecordsTheLaunch()
	{
		StartGame();
		Assert.True(UltraLoadManager.instance.ApplicationIsFirstLaunch);
		// The launch is recorded in PlayerPrefs under "Version" plus the bundle version, starting
		// at 1.
		Assert.Equal(1, PlayerPrefs.GetInt("Version" + Alvedex.SystemInfoHelper.bundleVersion));

		Restart();
		// After a restart with the same bundle version, the launch counts neither as a first
		// launch nor as an upgrade.
		Assert.False(UltraLoadManager.instance.ApplicationIsFirstLaunch || UltraLoadManager.instance.ApplicationLaunchIsUpgrade);
	}

	[Fact]
	public void ABundleThatFailsToDownloadIsTriedAgain()
	{
		ServeContent();
		string art = Path.Combine(m_content, "bundles/art");
		// Moving the art folder aside makes every download of that bundle fail until it is moved
		// back.
		Directory.Move(art, art + ".later");
		StartGame();
		Run(3);
		Assert.False(AssetBundleManager.instance.BackgroundDLCComplete);
		// The sprite lives only in the art bundle, so it cannot load while that bundle is missing.
		Assert.Null(AssetBundleManager.Load("sprites/BundledBadge"));

		// the content server has it again
		Directory.Move(art + ".later", art);
		// The wider limit of 600 gives the retry time to come round.
		RunUntil(() => AssetBundleManager.instance.BackgroundDLCComplete, "the bundle downloads on a later try", 600);
		Assert.NotNull(AssetBundleManager.Load("sprites/BundledBadge"));
		// The failed attempts must not log any exception.
		Assert.DoesNotContain(Debug.messages, m => m.StartsWith("Exception"));
	}
}
