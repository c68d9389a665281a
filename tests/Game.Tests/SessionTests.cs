/*
 * Checks the player's save and sign-in end to end against the PlayFab server and Kongregate API
 * the game talks to: new accounts, saving and reloading, the cloud save button, the Kongregate
 * login bonus, analytics order, server time and retirement. Tests flip static switches such as
 * PlayFabServer.reachable, KongregateAPI.reachable and clockOffsetSeconds to cause outages and
 * time away, and use Restart to relaunch against the same server data. Saves are counted through
 * the server's DataVersion, which goes up by one per write, so a test can tell whether several
 * changes went out in one write or in several.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;
using Kongregate.Api;
using Kongregate.Api.Analytics;
using Kongregate.Api.Statistics;
using Xunit;
using Object = UnityEngine.Object;

// The player's save, sign-in and backend, from the game's own start.
public class SessionTests : GameTest
{
	// Buys the first investment on the investments page through its buy button; returns its name.
	private static string BuyFirstInvestment()
	{
		// Sorting by sibling index picks the top card on the page, whatever order
		// FindObjectsOfType returns.
		InvestmentGridItem item = Object.FindObjectsOfType<InvestmentGridItem>().OrderBy(i => i.transform.GetSiblingIndex()).First();
		Tap(item.buyButton);
		Assert.Equal(1, InvestmentManager.instance.GetInvestmentAmount(item.investmentConfig.name));
		return item.investmentConfig.name;
	}

	private static void SignInToKongregate()
	{
		Tap(Object.FindObjectOfType<MoreDialog>(), "m_kongregateButton");
		// Sign-in is complete once the manager no longer counts the player as a guest.
		RunUntil(() => !KongregateManager.instance.isGuest, "the Kongregate window did not sign in");
	}

	private static string TextsOf(Component dialog)
	{
		return string.Join("|", dialog.GetComponentsInChildren<Text>(true).Select(t => t.text));
	}

	private static UserDataRecord SavedUser()
	{
		// Reads the user record from the server, as last saved, not from the game's memory.
		return PlayFabServer.GetUserData(PlayFabManager.instance.playFabId).Data["user"];
	}

	private static uint SavedVersion()
	{
		return PlayFabServer.GetUserData(PlayFabManager.instance.playFabId).DataVersion;
	}

	[Fact]
	public void NewPlayerStartsWithTheDefaultUser()
	{
		StartGame();
		Assert.True(PlayFabManager.instance.newlyCreated);
		UserModel user = UserManager.instance.GetUser();
		// A new account starts with 4 Points and the three resource types, and owns no
		// investments.
		Assert.Equal("4", ResourceManager.instance.GetResource("Points").ToString());
		Assert.Equal(new[] { "Points", "Premium", "Prestige" }, user.resources.Keys.OrderBy(k => k));
		Assert.Empty(user.investments);
		int now = PlayFabServer.serverTime;
		// The install timer is within a minute of the server's time, and createdAt gets the same
		// value.
		Assert.InRange(UserManager.instance.GetTimer("ApplicationInstall"), now - 60, now + 60);
		Assert.Equal(UserManager.instance.GetTimer("ApplicationInstall"), UserManager.instance.GetTimer("createdAt"));
	}

	[Fact]
	public void ProgressIsSavedAndTheNextStartLoadsIt()
	{
		StartGame();
		SkipTutorials();
		string playFabId = PlayFabManager.instance.playFabId;
		string investment = BuyFirstInvestment();
		// Six seconds are enough for the pending save to reach the server before the restart.
		Run(6);
		Restart();
		Assert.Equal(playFabId, PlayFabManager.instance.playFabId);
		Assert.False(PlayFabManager.instance.newlyCreated);
		Assert.Equal(1, InvestmentManager.instance.GetInvestmentAmount(investment));
		// The skipped tutorials are part of the save as well.
		Assert.True(FTUEManager.instance.skipAllFTUEs);
	}

	[Fact]
	public void CloudSaveButtonSavesAndSaysWhenNotSignedIn()
	{
		StartGame();
		SkipTutorials();
		MoreDialog more = Object.FindObjectOfType<MoreDialog>();
		Button cloudSave = more.transform.Find("m_cloudSaveButton").GetComponent<Button>();
		RunUntil(() => cloudSave.interactable, "the cloud save button did not become available");
		uint version = SavedVersion();
		Tap(cloudSave);
		Assert.Contains("Saving...", TextsOf(more));
		RunUntil(() => !more.saving, "the cloud save did not finish");
		// One tap writes the save exactly once.
		Assert.Equal(version + 1, SavedVersion());
		Run(1);
		Assert.Contains("Last saved", TextsOf(more));
		// After a save the button is disabled.
		Assert.False(cloudSave.interactable);

		// With the server unreachable at launch the player is not signed in, so the button stays
		// off and says why.
		PlayFabServer.reachable = false;
		Restart();
		SkipTutorials();
		more = Object.FindObjectOfType<MoreDialog>();
		Player.Step();
		Assert.Contains("Sign in to save to the cloud", TextsOf(more));
		Assert.False(more.transform.Find("m_cloudSaveButton").GetComponent<Button>().interactable);
	}

	[Fact]
	public void SettingsShowThePlayFabId()
	{
		StartGame();
		SkipTutorials();
		Tap(Object.FindObjectOfType<GameNavigationHandler>(), "settingsButton");
		// The settings dialog needs two steps to appear.
		Player.Step(2);
		GameSettingsDialog settings = Object.FindObjectOfType<GameSettingsDialog>();
		Assert.Contains("Player ID: " + PlayFabManager.instance.playFabId, TextsOf(settings));
	}

	[Fact]
	public void KongregateSignInGrantsTheLoginBonusOnce()
	{
		// the More page's Kongregate button is on mobile (on the web the Kongregate site signs the player in)
		StartGame("android");
		SkipTutorials();
		string playFabId = PlayFabManager.instance.playFabId;
		SignInToKongregate();
		// The signed-in name is the one the Kongregate window reports.
		Assert.Equal(UserServices.windowUsername, KongregateManager.instance.username);
		Assert.Equal(1, UserManager.instance.GetUser().items["kongregate_login_bonus"]);
		Run(2);
		Restart();
		Assert.Equal(PlayFabManager.AuthContext.Kongregate, PlayFabManager.instance.authContext);
		Assert.Equal(playFabId, PlayFabManager.instance.playFabId);
		// The relaunch signs in through Kongregate to the same player, and the bonus is not
		// granted a second time.
		Assert.Equal(1, UserManager.instance.GetUser().items["kongregate_login_bonus"]);
	}

	[Fact]
	public void AnalyticsEventsReachKongregateOnceTheSessionIsUp()
	{
		StartGame();
		var loads = AnalyticsServices.events.Where(e => e.name == "loading_ends").Select(e => (string)e.fields["loading_type"]).ToList();
		// the launch's events wait for the session and then go out first, in order
		Assert.Equal(new[] { "requesting_application_config", "application_config_received", "sessionmanager_initialize" }, loads.Take(3));
		Assert.Contains("uimanager_initialize", loads);
		// The "loaded" statistic is submitted with the value 1.
		Assert.Contains(("loaded", 1L), StatisticServices.submitted);
		SkipTutorials();
		var skipped = AnalyticsServices.events.Last();
		Assert.Equal("tutorial_step_ends", skipped.name);
		// The event sent on skipping the tutorials carries the Premium balance, 0 for a new
		// player.
		Assert.Equal("0", skipped.fields["hard_currency_balance"]);
	}

	// Rules the save and sign-in rest on.

	[Fact]
	public void KongregateAccountOfAnotherPlayerLoadsThatPlayer()
	{
		// A shared server folder lets the second device, with its own data path, see the first
		// device's server data.
		Environment.SetEnvironmentVariable("GAME_SERVER_PATH", Path.Combine(dataPath, "server"));
		StartGame();
		SkipTutorials();
		string investment = BuyFirstInvestment();
		string first = PlayFabManager.instance.playFabId;
		SignInToKongregate();
		Run(6);

		// A second device, a guest there, signs in to the same Kongregate account.
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(dataPath, "device2"));
		Restart();
		Assert.True(UltraLoadManager.instance.ApplicationIsFirstLaunch); // the first device's prefs stayed in its folder
		SkipTutorials();
		// The second device starts as a new guest player without the first device's investment.
		Assert.NotEqual(first, PlayFabManager.instance.playFabId);
		Assert.Equal(0, InvestmentManager.instance.GetInvestmentAmount(investment));
		SignInToKongregate();
		// Signing in switches the game to the first player's id and reloads their progress.
		RunUntil(() => PlayFabManager.instance.playFabId == first && GameManager.IsReady(), "the second device did not load the Kongregate player");
		Assert.Equal(1, InvestmentManager.instance.GetInvestmentAmount(investment));
		// The first player's login bonus is loaded with their save, still at 1.
		Assert.Equal(1, UserManager.instance.GetUser().items["kongregate_login_bonus"]);
	}

	[Fact]
	public void LoginBonusGoesOnlyToAPlayerKongregateSignedIn()
	{
		KongregateAPI.reachable = false;
		StartGame("android");
		SkipTutorials();
		KongregateManager kongregate = KongregateManager.instance;
		// With Kongregate unreachable, startup times out and no bonus is granted.
		Assert.True(kongregate.timedOut);
		Assert.Equal(0, ItemManager.instance.GetItemCount("kongregate_login_bonus"));

		// Kongregate starts again once it can be reached, and the player signs in before it is ready
		KongregateAPI.reachable = true;
		kongregate.Reset();
		// Reset before Initialize restarts Kongregate on the same manager.
		kongregate.StartCoroutine(kongregate.Initialize());
		// The sign-in tap comes before the manager has finished starting.
		Tap(Object.FindObjectOfType<MoreDialog>(), "m_kongregateButton");
		RunUntil(() => kongregate.initialized, "Kongregate did not start");
		// The bonus arrives once, after start-up completes.
		Assert.Equal(1, ItemManager.instance.GetItemCount("kongregate_login_bonus"));
	}

	[Fact]
	public void PlayFabRequestsMadeAgainWaitForTheirOwnAnswers()
	{
		StartGame();
		SkipTutorials();
		BuyFirstInvestment();
		Run(6);
		PlayFabManager playFab = PlayFabManager.instance;
		playFab.StartCoroutine(playFab.GetUserData());
		RunUntil(() => !playFab.isGetUserDataRequestPending, "the user data did not load");
		// The fetched user data must equal what the server holds.
		Assert.Equal(SavedUser().Value, playFab.userData["user"].Value);

		// another player's login, and a second one while it is pending, which is refused
		string first = playFab.playFabId;
		playFab.StartCoroutine(playFab.LoginWithCustomId("another-device"));
		// The second login comes while the first is pending and is refused, so only the first
		// one's result counts.
		playFab.StartCoroutine(playFab.LoginWithCustomId("another-device"));
		RunUntil(() => !playFab.isLoginRequestPending, "the first login did not finish");
		Assert.NotEqual(first, playFab.playFabId);
		// The new custom id creates a new account with a different id.
		Assert.True(playFab.newlyCreated);
	}

	[Fact]
	public void WithKongregateDownTheSignedInPlayerKeepsTheirProgress()
	{
		StartGame();
		SkipTutorials();
		string playFabId = PlayFabManager.instance.playFabId;
		string investment = BuyFirstInvestment();
		SignInToKongregate();
		Run(6);
		KongregateAPI.reachable = false;
		Restart();
		// Kongregate times out, yet the same id and investment load.
		Assert.True(KongregateManager.instance.timedOut);
		Assert.Equal(playFabId, PlayFabManager.instance.playFabId);
		Assert.Equal(1, InvestmentManager.instance.GetInvestmentAmount(investment));
	}

	[Fact]
	public void TimersKeepTheirFirstValueAndTheClockComesFromTheServer()
	{
		StartGame();
		int install = UserManager.instance.GetTimer("ApplicationInstall");
		// No red dot is shown on the first day.
		Assert.False(KongregateManager.instance.ShouldShowLoginBonusRedDot());
		Run(6);
		int left = TimeManager.instance.serverTime;
		PlayFabServer.clockOffsetSeconds = 86400;
		Restart();
		// The game's clock follows the server's, within 5 seconds either way.
		Assert.InRange(TimeManager.instance.serverTime - PlayFabServer.serverTime, -5, 5);
		// the server's clock ran on with the player's simulated one: the day away starts when the player left
		Assert.InRange(TimeManager.instance.serverTime - left - 86400, 0, 10);
		// Timers already set keep their first value across the restart.
		Assert.Equal(install, UserManager.instance.GetTimer("ApplicationInstall"));
		Assert.Equal(install, UserManager.instance.GetTimer("createdAt"));
		// After the day away the login bonus red dot shows.
		Assert.True(KongregateManager.instance.ShouldShowLoginBonusRedDot());
	}

	[Fact]
	public void ChangesAreSavedTogetherAndGrantsAtOnce()
	{
		StartGame();
		SkipTutorials();
		Run(6);
		uint version = SavedVersion();
		Tap(Object.FindObjectOfType<GameNavigationHandler>(), "settingsButton");
		Player.Step();
		GameSettingsDialog settings = Object.FindObjectOfType<GameSettingsDialog>();
		Tap(settings, "m_sfxIcon");
		Player.Step(2);
		// The first toggle is written within two steps.
		Assert.Equal(version + 1, SavedVersion());
		Tap(settings, "m_bgmIcon");
		Tap(settings, "m_scientificNotationIcon");
		Player.Step(2);
		// The next two toggles, made right after, are not written yet.
		Assert.Equal(version + 1, SavedVersion());
		Run(5);
		// Five seconds later both go out together in a single write.
		Assert.Equal(version + 2, SavedVersion());
		Assert.Contains("\"muteBGM\":true,\"muteSFX\":true,\"scientificNotation\":true", SavedUser().Value);

		SignInToKongregate();
		Player.Step(2);
		// The login bonus grant is written within two steps, without waiting.
		Assert.Equal(version + 3, SavedVersion());
		Assert.Contains("kongregate_login_bonus", SavedUser().Value);
	}

	[Fact]
	public void RetirementWaitsForItsSaveAndKeepsLifetimeStats()
	{
		StartGame();
		SkipTutorials();
		string investment = BuyFirstInvestment();
		// enough earned for the retire button
		ResourceManager.instance.ModifyResource("Points", new Alvedex.BigInteger(1300000000));
		Run(6);
		// The retirement's save cannot reach the server from here on.
		PlayFabServer.reachable = false;
		Tap(Object.FindObjectOfType<MoreDialog>(), "m_retireButton");
		Player.Step();
		Tap(Object.FindObjectOfType<FancyConfirmDialog>(), "cancelButton");
		Run(15);
		// Fifteen seconds later the game is still waiting for that save.
		Assert.False(GameManager.IsReady());
		PlayFabServer.reachable = true;
		RunUntil(() => GameManager.IsReady(), "the retirement did not finish once the server was back");
		Restart();
		// The retirement reset the investment.
		Assert.Equal(0, InvestmentManager.instance.GetInvestmentAmount(investment));
		// The all-time stats record the retirement and the one investment bought, while the
		// current game's count starts again at 0.
		Assert.Equal("1", UserManager.instance.GetSavedStatAllValue("retire").ToString());
		Assert.Equal("0", UserManager.instance.GetSavedStatGameValue("investment_count_all").ToString());
		Assert.Equal("1", UserManager.instance.GetSavedStatAllValue("investment_count_all").ToString());
		// The all-time maximum investment count is kept at 1.
		Assert.Equal("1", UserManager.instance.GetSavedStatAllMaxValue("investment_count_all").ToString());
	}
}
