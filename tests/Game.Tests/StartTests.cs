/*
 * Runs whole game start-ups through the GameTest helpers (StartGame, Run, RunUntil, Tap, Restart)
 * and checks the outcome through Debug's message log, the managers' singletons and the objects in
 * the scene. RecordSteps hooks RecordStep onto Debug.logged, so every manager's start or reset log
 * line is captured in m_steps together with the loading text on screen at that moment. Tests call
 * RecordSteps only just before the phase they check, so m_steps holds that phase's steps alone.
 * The explicit Dispose removes the hook before calling Dispose(). AssertNoErrors scans every
 * message logged so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The whole game starts: GameManager boots every part, restarts soft and hard, and starts on every platform.
public class StartTests : GameTest, IDisposable
{
	// GameManager's start-up list (src/GameManager.cs), in its order.
	private static readonly string[] START_STEPS =
	{
		"PreInitialize_PerformanceManager", "PreInitialize_NotificationManager", "Initialize_LocalizationManager",
		"Initialize_SpriteManager", "Initialize_UnityResourceManager", "PreInitialize_SessionManager", "Initialize_SessionManager",
		"PreInitialize_UserManager", "PreInitialize_InvestmentManager", "PreInitialize_UpgradeManager", "PreInitialize_EndorsementManager",
		"PreInitialize_TraitsManager", "PreInitialize_SpellManager", "PreInitialize_CandidateManager", "PreInitialize_TrophyManager",
		"PreInitialize_ItemManager", "PreInitialize_IAPManager", "PreInitialize_ShopManager", "PreInitialize_AdManager",
		"Initialize_UserManager", "Initialize_GameplayStatManager", "Initialize_ResourceManager", "Initialize_InvestmentManager",
		"Initialize_UpgradeManager", "Initialize_EndorsementManager", "Initialize_TraitsManager", "Initialize_SpellManager",
		"Initialize_CandidateManager", "Initialize_RetirementManager", "Initialize_TrophyManager", "Initialize_ItemManager",
		"Initialize_IAPManager", "Initialize_ShopManager", "Initialize_AdManager", "Initialize_IdleManager", "Initialize_FTUEManager",
		"Initialize_GameHelpManager", "Initialize_PFXManager", "Initialize_AudioManager", "Initialize_UIManager"
	};

	// Each step's log line with the loading text shown while it was logged.
	private readonly List<KeyValuePair<string, string>> m_steps = new List<KeyValuePair<string, string>>();

	/// <summary>
	/// Keeps only plain Log entries that begin with one of the four phase prefixes, so warnings or
	/// errors with the same prefix never enter the list.
	/// </summary>
	private void RecordStep(LogType type, string text)
	{
		if(type == LogType.Log && (text.StartsWith("PreInitialize_") || text.StartsWith("Initialize_") || text.StartsWith("PreReset_") || text.StartsWith("Reset_")))
		{
			// Before UIManager exists there is no panel to read, so the pair's value is null for
			// the earliest steps.
			Text loading = UIManager.instance ? UIManager.instance.transform.Find("m_loadingPanel/m_loadingText").GetComponent<Text>() : null;
			m_steps.Add(new KeyValuePair<string, string>(text, loading ? loading.text : null));
		}
	}

	private void RecordSteps()
	{
		// Every call adds another handler, so calling this twice in one test would record each
		// step twice.
		Debug.logged += RecordStep;
	}

	void IDisposable.Dispose()
	{
		// Debug.logged is a static event, so the handler is removed first; otherwise it would keep
		// firing into this finished test.
		Debug.logged -= RecordStep;
		Dispose();
	}

	private static void AssertNoErrors()
	{
		// Covers every message since the game started, start-up included, not just the ones from
		// the checked phase.
		Assert.DoesNotContain(Debug.messages, m => m.StartsWith("Exception") || m.StartsWith("Error"));
	}

	[Fact]
	public void NewPlayerStartRunsEveryStepWithItsLoadingTextAndGetsTheBasicTutorial()
	{
		RecordSteps();
		StartGame();

		// Assert.Equal on arrays compares in order, so a missing, extra or reordered step fails.
		Assert.Equal(START_STEPS, m_steps.Select(s => s.Key).ToArray());
		// Loading text is checked only from Initialize_SpriteManager onward, which skips the first
		// three steps.
		foreach(KeyValuePair<string, string> step in m_steps.SkipWhile(s => s.Key != "Initialize_SpriteManager"))
		{
			Assert.True(Localization.Exists(step.Key), "no loading text for " + step.Key);
			// The text shown must equal the localized string for the step's own log key exactly,
			// null included.
			Assert.Equal(LocalizationManager.instance.GetText(step.Key), step.Value);
		}
		// no loading text stays on screen
		Assert.False(UIManager.instance.transform.Find("m_loadingPanel/m_loadingText").gameObject.activeInHierarchy);

		// the main screen: the pages, the lobbies and the points
		Assert.Equal(new[] { "CandidateDialog", "InvestmentsDialog", "UpgradesDialog", "ShopDialog", "MoreDialog" },
			Object.FindObjectsOfType<BaseDialog>().Where(d => d.GetComponentInParent<DialogGrid>() != null).Select(d => d.GetType().Name).Distinct().ToArray());
		// Compared in order, so the grid items must come back in the same order as the unlocked
		// configs, each name upper-cased.
		Assert.Equal(InvestmentManager.instance.GetUnlockedInvestmentConfigs().Select(c => InvestmentManager.instance.GetLocalizedName(c.name).ToUpper()),
			Object.FindObjectsOfType<InvestmentGridItem>().Select(i => i.investmentNameLabel.text));

		// a new player gets the basic tutorial
		RunUntil(() => Object.FindObjectOfType<AnnouncementDialog>() != null, "the basic tutorial did not show");
		// The start-up balance of 4 Points, which is also what a soft restart or reset puts back.
		Assert.Equal("$4", PointsPanel.instance.pointsLabel.text);
		Assert.True(FTUEManager.instance.isBasicFTUEActive);
		AssertNoErrors();
	}

	private static InvestmentGridItem Lobby(string name)
	{
		return Object.FindObjectsOfType<InvestmentGridItem>().First(i => i.investmentConfig.name == name);
	}

	// Retiring banks Prestige for the Points gained, clears the campaign, soft-restarts every manager, and the
	// Prestige raises income.
	[Fact]
	public void RetiringSoftRestartsTheGame()
	{
		StartGame();
		SkipTutorials();
		// One lobby is bought so that the reset to 0 afterwards can be seen.
		Tap(Lobby("investment_default_1").buyButton);
		Assert.Equal(1, InvestmentManager.instance.GetInvestmentAmount("investment_default_1"));
		ResourceManager.instance.ModifyResource("Points", new Alvedex.BigInteger(1300000000));
		Run(1.5f);
		// (sqrt(1 + 8 * 1300000000 / 1000000) - 1) / 2 = 50 Prestige banked
		Assert.Equal(new Alvedex.BigInteger(50), RetirementManager.instance.GetPrestigeInBank());
		// Recording starts after start-up, so m_steps ends up holding only the soft-restart steps.
		RecordSteps();

		Tap(Object.FindObjectOfType<MoreDialog>(), "m_retireButton");
		Tap(Object.FindObjectOfType<FancyConfirmDialog>(), "cancelButton");
		// The restart begins as soon as the dialog is tapped, so the game is not ready right after
		// the tap.
		Assert.False(GameManager.IsReady());
		// Both conditions are needed because the game can report ready while retiring is still
		// set.
		RunUntil(() => GameManager.IsReady() && !RetirementManager.instance.retiring, "the soft restart did not finish");

		Assert.Contains("Log: SoftRestart", Debug.messages);
		// A soft restart logs PreReset_UIManager and Reset_ steps only; managers such as
		// Localization, Session, Trophy, IAP, Shop, Retirement and FTUE run no reset step.
		Assert.Equal(new[] { "PreReset_UIManager", "Reset_UserManager", "Reset_GameplayStatManager", "Reset_ResourceManager", "Reset_InvestmentManager",
			"Reset_UpgradeManager", "Reset_EndorsementManager", "Reset_TraitsManager", "Reset_SpellManager", "Reset_CandidateManager",
			"Reset_ItemManager", "Reset_AdManager", "Reset_IdleManager", "Reset_UIManager" }, m_steps.Select(s => s.Key).ToArray());
		Assert.All(m_steps, s => Assert.Equal(LocalizationManager.instance.GetText(s.Key), s.Value));
		Assert.Equal(0, InvestmentManager.instance.GetInvestmentAmount("investment_default_1"));
		Assert.Equal(new Alvedex.BigInteger(4), ResourceManager.instance.GetResource("Points"));
		Assert.Equal(new Alvedex.BigInteger(50), ResourceManager.instance.GetResource("Prestige"));
		// The saved retire count goes from 0 to 1.
		Assert.Equal(new Alvedex.BigInteger(1), UserManager.instance.GetSavedStatAllValue("retire"));
		Run(1.5f);
		// With 4 Points the bank is recomputed: (sqrt(1 + 8 * 4 / 1000000) - 1) / 2 is about
		// 0.000016, which gives 0.
		Assert.Equal(new Alvedex.BigInteger(0), RetirementManager.instance.GetPrestigeInBank());
		// 50 Prestige at 2% each gives the +100% shown on the More page.
		Assert.Contains(Object.FindObjectOfType<MoreDialog>().GetComponentsInChildren<Text>(true), t => t.text.Contains("+100%"));

		// 50 Prestige at 2% each doubles what a lobbyist pays
		Tap(Lobby("investment_default_1").buyButton);
		Run(0.5f);
		// A bonus value of 2 is the doubled pay that the Prestige brings.
		Assert.Equal(new Alvedex.BigInteger(2), GameplayStatManager.instance.GetGameplayStatValue(StatUtil.GetInvestmentBonusStatName("investment_default_1")));
		AssertNoErrors();
	}

	// IAPManager's recovery: a paid purchase whose rewards the server cannot provision offers a hard restart, which
	// destroys every manager but LogManager and reloads scene 0; the new start grants the purchase still unconsumed.
	[Fact]
	public void HardRestartReloadsSceneZeroAndRecoversThePurchase()
	{
		// Started as android so that the purchase goes through the store and the server
		// provisioning.
		StartGame("android");
		SkipTutorials();
		GameManager before = GameManager.instance;
		LogManager log = LogManager.instance;
		// The store approves the purchase but the server cannot be reached, so provisioning fails
		// and the recovery dialog appears; the server is reachable again before the restart.
		PlayFab.PlayFabServer.reachable = false;
		StoreStandIn.approveNextPurchase = true;
		Tap(Object.FindObjectsOfType<ShopGridItem>().First(i => i.shopItemConfig.name == "premium_small"), "m_buyButton");
		RunUntil(() => Object.FindObjectOfType<ConfirmDialog>() != null, "no recovery offered");
		PlayFab.PlayFabServer.reachable = true;
		Assert.Contains("Error: ProvisionFailure: Receipt validation failed", Debug.messages);
		// Marks where the messages after recovery begin, so the expected ProvisionFailure error is
		// left out of the final check.
		int logged = Debug.messages.Count;

		Tap(Object.FindObjectOfType<ConfirmDialog>(), "acceptButton");
		RunUntil(() => GameManager.instance != before && GameManager.IsReady(), "the hard restart did not finish");
		RunUntil(() => ResourceManager.instance.GetResource("Premium") == 100, "the purchase was not recovered");

		// A destroyed Unity object converts to false, which shows the old GameManager was
		// destroyed.
		Assert.False(before);
		Assert.Same(log, LogManager.instance);
		// A single GameManager and a single UIManager show the scene reload did not leave
		// duplicates next to the kept LogManager.
		Assert.Single(Object.FindObjectsOfType<GameManager>());
		Assert.Single(Object.FindObjectsOfType<UIManager>());
		Assert.Contains("Log: HardRestart", Debug.messages);
		Assert.DoesNotContain(Debug.messages.Skip(logged), m => m.StartsWith("Exception") || m.StartsWith("Error"));
	}

	// In a development build the More page shows a reset button; accepting it puts back the default user and restarts.
	[Fact]
	public void DevelopmentResetRestartsWithTheDefaultUser()
	{
		StartGame();
		Assert.False(MoreButton("m_resetGameButton").activeSelf);
		// The first game is shut down before it is started again with a changed environment.
		Player.Shutdown();
		// a development build: its environment says developmentMode (the shipped data says false)
		EnvironmentManager environment = EnvironmentManager.instance;
		environment.Initialize();
		// developmentMode is set through reflection on the live EnvironmentManager instance.
		typeof(EnvironmentManager).GetProperty("developmentMode").SetValue(environment, true);
		StartGame();
		Assert.True(MoreButton("m_resetGameButton").activeSelf);
		SkipTutorials();
		Tap(Lobby("investment_default_1").buyButton);
		// Six seconds of play accumulate progress for the reset to wipe.
		Run(6);

		Tap(Object.FindObjectOfType<MoreDialog>(), "m_resetGameButton");
		Tap(Object.FindObjectOfType<ConfirmDialog>(), "acceptButton");
		Assert.False(GameManager.IsReady());
		RunUntil(() => GameManager.IsReady(), "the reset did not finish");

		// The development reset also resets the session, which the soft restart never does.
		Assert.Contains("Log: Reset_SessionManager", Debug.messages);
		Assert.Equal(0, InvestmentManager.instance.GetInvestmentAmount("investment_default_1"));
		Assert.Equal(new Alvedex.BigInteger(4), ResourceManager.instance.GetResource("Points"));
		RunUntil(() => FTUEManager.instance.isBasicFTUEActive, "the reset player did not get the basic tutorial");
		AssertNoErrors();
		// the wiped progress is what the server keeps
		Restart();
		// After Restart the wiped state is still there and tutorials are not skipped, so the reset
		// was saved.
		Assert.Equal(0, InvestmentManager.instance.GetInvestmentAmount("investment_default_1"));
		Assert.False(FTUEManager.instance.skipAllFTUEs);
	}

	private static GameObject MoreButton(string field)
	{
		return Object.FindObjectOfType<MoreDialog>().transform.Find(field).gameObject;
	}

	// Each platform setting (GAME_PLATFORM) starts the game as that player: web with the web UI, the others with the mobile UI.
	[Fact]
	public void EveryPlatformStarts()
	{
		// All four platforms start one after another in the same test, so AssertNoErrors also
		// covers the earlier starts.
		foreach(string platform in new[] { "desktop", "web", "android", "iphone" })
		{
			StartGame(platform);
			RunUntil(() => FTUEManager.instance.isBasicFTUEActive, platform + ": no basic tutorial");
			Assert.Equal(platform == "web" ? UIType.Web : UIType.Mobile, UIManager.instance.uiType);
			// Exactly one platform flag is set for each mobile setting, and neither flag is set
			// for desktop or web.
			Assert.Equal(platform == "android", Alvedex.PlatformUtil.isAndroid);
			Assert.Equal(platform == "iphone", Alvedex.PlatformUtil.isIPhone);
			AssertNoErrors();
		}
	}
}
