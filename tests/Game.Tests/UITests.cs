using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The UI shell as a player uses it: the main screen's pages and tabs, dialogs, tutorials, the ratings
// prompt, keys, toasts, tooltips, fly-ups, audio and announcements.
public class UITests : GameTest
{
	private static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	private static string Text(string key, Dictionary<string, string> replacements = null)
	{
		return LocalizationManager.instance.GetText(key, replacements);
	}

	private static string[] Texts(Component root)
	{
		return root.GetComponentsInChildren<Text>(true).Select(t => t.text).ToArray();
	}

	// Waits for the announcement that opens with the message of firstKey and taps through it; returns every message shown.
	private static List<string> ReadAnnouncement(string firstKey, Dictionary<string, string> replacements = null)
	{
		AnnouncementDialog dialog = null;
		RunUntil(() => (dialog = Find<AnnouncementDialog>()) != null, "an announcement shows (" + firstKey + ")");
		Text message = dialog.transform.Find("messageLabel").GetComponent<Text>();
		Assert.Equal(Text(firstKey, replacements), message.text);
		List<string> shown = new List<string>();
		RunUntil(() =>
		{
			if (dialog)
			{
				shown.Add(message.text);
				dialog.OnClick();
			}
			return !dialog;
		}, "the announcement closes (" + firstKey + ")");
		shown = shown.Distinct().ToList();
		Assert.DoesNotContain(shown, m => m.StartsWith("<"));
		return shown;
	}

	private static void BuyInvestment(string name, int count)
	{
		InvestmentGridItem item = UnityEngine.Object.FindObjectsOfType<InvestmentGridItem>().First(i => i.investmentConfig.name == name);
		RunUntil(() =>
		{
			item.OnBuyInvestmentClick();
			return UserManager.instance.GetSavedStatAllValue("investment_count_" + name) >= count;
		}, "the player buys " + count + " " + name, 30000);
	}

	// Funds the whole election goal, as hours of play would, and taps the candidate to win the seat.
	private static void WinElection()
	{
		int level = CandidateManager.instance.GetCandidateLevel();
		RunUntil(() => CandidateManager.instance.candidateState == CandidateState.Active, "the election is running");
		ResourceManager.instance.ModifyResource("Points", GameplayStatManager.instance.GetGameplayStatValue("election_goal"));
		RunUntil(() =>
		{
			CandidateDialog.instance.OnCandidatePress();
			return CandidateManager.instance.GetCandidateLevel() > level;
		}, "the candidate wins the election");
	}

	// the value the game set on its audio mixer (the mixer asset AudioManager is wired to)
	private static float Mixer(string parameter)
	{
		float value;
		Assert.True(Resources.Load<UnityEngine.Audio.AudioMixer>("audio/MainMixer").GetFloat(parameter, out value));
		return value;
	}

	private static void SelectCandidate()
	{
		UnityEngine.Object.FindObjectsOfType<SelectCandidateGridItem>().First().OnClick();
	}

	// the ratings prompt's cooldown is three days
	private const int THREE_DAYS_AND_AN_HOUR = 262800;

	// the player comes back after this many seconds (the server's clock moves on)
	private void ComeBackAfter(int seconds)
	{
		PlayFab.PlayFabServer.clockOffsetSeconds += seconds;
		Restart();
		Run(1);
		foreach (AnnouncementDialog welcome in UnityEngine.Object.FindObjectsOfType<AnnouncementDialog>())
		{
			welcome.OnCloseButtonClick();
		}
		Player.Step();
	}

	private static NavigationGridItem Tab(int index)
	{
		return UnityEngine.Object.FindObjectsOfType<NavigationGridItem>().Single(t => t.index == index);
	}

	[Fact]
	public void MainScreenPagesSwitchThroughTheNavigationTabs()
	{
		StartGame();
		SkipTutorials();
		UIScrollRectSnap snap = DialogGrid.instance.GetScrollRectSnap();
		Type[] pages = { typeof(CandidateDialog), typeof(InvestmentsDialog), typeof(UpgradesDialog), typeof(ShopDialog), typeof(MoreDialog) };
		foreach (int index in new[] { 1, 2, 3, 4, 0 })
		{
			Tab(index).OnClick();
			Run(0.5f);
			Assert.Equal(index, snap.index);
			Assert.IsType(pages[index], snap.selectedDialog);
			Assert.True(UIManager.instance.IsDialogDisplayedInGrid(snap.selectedDialog));
		}
	}

	[Fact]
	public void SettingsDialogTogglesNumberFormatMusicAndEffects()
	{
		StartGame();
		SkipTutorials();
		Find<GameNavigationHandler>().OnGameSettingsClick();
		GameSettingsDialog settings = Find<GameSettingsDialog>();
		Player.Step();
		Assert.Contains(Text("DialogTitle_GameSettingsDialog").ToUpper(), Texts(settings.frame));

		settings.OnScientificNotationToggle();
		settings.OnMuteBGMToggle();
		settings.OnMuteSFXToggle();
		Assert.Equal("1.23e6", BigIntegerUtil.Abbreviate(1234567));
		Assert.Equal(-80f, Mixer("MusicVolume"));
		Assert.Equal(-80f, Mixer("EffectsVolume"));
		Assert.Equal(new[] { "checkbox_on", "music_off", "effects_off" }, settings.GetComponentsInChildren<Image>().Select(i => i.sprite.name));

		// the choices are the player's: saved within seconds, they hold after the game is closed and opened again
		Run(6);
		Restart();
		Assert.Equal(-80f, Mixer("MusicVolume"));
		Assert.Equal(-80f, Mixer("EffectsVolume"));
		Assert.Equal("1.23e6", BigIntegerUtil.Abbreviate(1234567));
	}

	[Fact]
	public void HelpPagesStackOverTheOpenDialogAndTurn()
	{
		StartGame();
		SkipTutorials();
		GameNavigationHandler handler = Find<GameNavigationHandler>();
		handler.OnGameSettingsClick();
		GameSettingsDialog settings = Find<GameSettingsDialog>();
		handler.OnHelpClick();
		GameHelpDialog help = Find<GameHelpDialog>();
		Player.Step();
		Assert.False(settings.gameObject.activeSelf);
		int pages = GameHelpManager.instance.GetMaxPages();
		Assert.Equal("1 / " + pages, help.pageLabel.text);
		string firstTitle = Texts(help.frame).First();
		help.OnNextPage();
		Assert.Equal("2 / " + pages, help.pageLabel.text);
		Assert.NotEqual(firstTitle, Texts(help.frame).First());
		help.OnPrevPage();
		help.OnPrevPage();
		Assert.Equal(pages + " / " + pages, help.pageLabel.text);
		Assert.DoesNotContain(new[] { help.hintLabel.text, help.descLabel.text }, t => t.StartsWith("<"));

		help.OnCloseButtonClick();
		Player.Step();
		Assert.False(help);
		Assert.True(settings.gameObject.activeSelf && DialogManager.instance.HasActiveDialog());
		settings.OnCloseButtonClick();
		Player.Step();
		Assert.False(DialogManager.instance.HasActiveDialog());
	}

	// (The inventory and trophies dialogs are MetaTests' item and trophy tests; confirms are the exit confirm below.)
	[Fact]
	public void StatsDialogShowsThePlayersGameAndAlertsRunTheirCallbacks()
	{
		StartGame();
		SkipTutorials();
		Find<GameNavigationHandler>().OnStatsClick();
		StatsDialog stats = Find<StatsDialog>();
		Assert.Contains(Text("StatsDialog_UserModel"), stats.textLabel.text);
		Assert.Contains("\"ftue_skip_all\"", stats.textLabel.text);
		// a tap on the backdrop closes it
		DialogManager.instance.OnDialogPanelClick();
		Player.Step();
		Assert.False(DialogManager.instance.HasActiveDialog());

		bool closed = false;
		AlertDialog alert = DialogHelper.DisplayAlert("PurchasesProcessed", (Dictionary<string, string>)null, () => closed = true);
		Assert.Contains(Text("AlertMessage_PurchasesProcessed"), Texts(alert));
		alert.OnCloseButtonClick();
		Player.Step();
		Assert.True(closed && !alert && !DialogManager.instance.HasActiveDialog());
	}

	[Fact]
	public void EscapeClosesTheTopDialogThenAsksToExit()
	{
		StartGame();
		Run(2);
		// ignored while a tutorial tip is up
		Input.QueueKeyUp(KeyCode.Escape);
		Player.Step();
		Assert.NotNull(Find<AnnouncementDialog>());
		SkipTutorials();
		Player.Step();

		GameNavigationHandler handler = Find<GameNavigationHandler>();
		handler.OnGameSettingsClick();
		handler.OnStatsClick();
		Input.QueueKeyUp(KeyCode.Escape);
		Player.Step();
		Assert.False(Find<StatsDialog>());
		Assert.True(Find<GameSettingsDialog>());
		Input.QueueKeyUp(KeyCode.Escape);
		Player.Step();
		Assert.False(DialogManager.instance.HasActiveDialog());

		Input.QueueKeyUp(KeyCode.Escape);
		Player.Step();
		ConfirmDialog confirm = Find<ConfirmDialog>();
		Assert.Contains(Text("ConfirmMessage_ExitGame"), Texts(confirm));
		Assert.DoesNotContain(Texts(confirm.frame).Concat(Texts(confirm)), t => t.StartsWith("<"));
		confirm.OnCancelButtonClick();
		Assert.False(Application.quitRequested);
		Input.QueueKeyUp(KeyCode.Escape);
		Player.Step();
		Find<ConfirmDialog>().OnAcceptButtonClick();
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void BasicTutorialRunsItsStepsForANewPlayer()
	{
		StartGame();
		Assert.Equal(3, ReadAnnouncement("ftue_basic_first_investment_1").Count);
		// only the lobbies tab is open
		int page = DialogGrid.instance.GetScrollRectSnap().index;
		Tab(3).OnClick();
		Assert.Equal(page, DialogGrid.instance.GetScrollRectSnap().index);
		BuyInvestment("investment_default_1", 10);
		ReadAnnouncement("ftue_basic_second_investment_1", new Dictionary<string, string> { { "count", "5" } });
		BuyInvestment("investment_default_2", 5);
		Assert.Equal(3, ReadAnnouncement("ftue_basic_select_candidate_1").Count);
		SelectCandidate();
		Assert.Equal(3, ReadAnnouncement("ftue_basic_tap_candidate_1").Count);
		RunUntil(() =>
		{
			CandidateDialog.instance.OnCandidatePress();
			return UserManager.instance.GetSavedStatAllValue("clicks") > 15;
		}, "the player taps the candidate");
		Assert.Equal(2, ReadAnnouncement("ftue_basic_wrap_up_1").Count);
		Player.Step();
		Assert.True(UserManager.instance.GetFlag("ftue_basic"));
		Assert.False(FTUEManager.instance.isBasicFTUEActive);
		// the first election outlasts the tutorial: while the bar is full a tap elects instead of counting
		Assert.Equal(0, CandidateManager.instance.GetCandidateLevel());
		Assert.True(CandidateManager.instance.electionProgressPercent < 100);
		// every tab is open again
		Tab(3).OnClick();
		Run(0.5f);
		Assert.IsType<ShopDialog>(DialogGrid.instance.GetScrollRectSnap().selectedDialog);
	}

	[Fact]
	public void LaterTutorialsStartWhereTheGameTriggersThem()
	{
		StartGame();
		// a player who has been through the basic tutorial
		UserManager.instance.SetFlag("ftue_basic", true);
		bool saved = false;
		SessionManager.instance.SaveUserImmediately(() => saved = true);
		RunUntil(() => saved, "the game saves the player");
		Restart();
		Run(1);
		Assert.False(FTUEManager.instance.isBasicFTUEActive);

		Tab(2).OnClick();
		ReadAnnouncement("ftue_upgrades_1");
		Assert.True(UserManager.instance.GetFlag("ftue_upgrades"));

		UpgradesDialog.instance.OnTraitsClick();
		ReadAnnouncement("ftue_traits_1");
		Find<TraitsDialog>().OnCloseButtonClick();
		UpgradesDialog.instance.OnEndorsementsClick();
		ReadAnnouncement("ftue_endorsements_1");
		Find<EndorsementDialog>().OnCloseButtonClick();

		MoreDialog more = Find<MoreDialog>();
		more.OnRetireButtonClick();
		ReadAnnouncement("ftue_retirement_1");
		Find<FancyConfirmDialog>().OnCloseButtonClick();
		more.OnKongregateButtonClick();
		ReadAnnouncement("ftue_kongregate_1");

		Tab(0).OnClick();
		SelectCandidate();
		WinElection();
		ReadAnnouncement("ftue_elections_1");
		Player.Step();

		foreach (string flag in new[] { "ftue_upgrades", "ftue_traits", "ftue_endorsements", "ftue_retirement", "ftue_kongregate", "ftue_elections" })
		{
			Assert.True(UserManager.instance.GetFlag(flag), flag);
		}
		Assert.False(FTUEManager.instance.IsAnyFTUEActive());
	}

	[Fact]
	public void RatingsPromptOpensAfterAnElectionWhenItsRulesAllowAndLeadsToTheStoreOrSupport()
	{
		StartGame("android");
		SkipTutorials();
		SelectCandidate();
		WinElection();
		WinElection();
		Run(1);
		Assert.Null(Find<RatingsSuggestDialog>());
		WinElection();
		RunUntil(() => Find<RatingsSuggestDialog>() != null, "the ratings prompt opens at the third seat");
		Find<RatingsSuggestDialog>().OnNegativeFeedbackClick(2);
		RatingsNegativeFeedbackDialog negative = Find<RatingsNegativeFeedbackDialog>();
		Assert.Equal(Text("RatingsNegativeFeedbackDialog_Message"), negative.messageText.text);
		negative.OnAcceptButtonClick();
		Assert.Equal(new[] { "mailto:support@example.com?subject=" + Application.bundleIdentifier }, Application.openedURLs);

		// not again before its cooldown is over
		WinElection();
		Run(1);
		Assert.Null(Find<RatingsSuggestDialog>());

		ComeBackAfter(THREE_DAYS_AND_AN_HOUR);
		WinElection();
		RunUntil(() => Find<RatingsSuggestDialog>() != null, "the prompt again after its cooldown");
		Find<RatingsSuggestDialog>().OnPositiveFeedbackClick(5);
		Find<RatingsPositiveFeedbackDialog>().OnAcceptButtonClick();
		Assert.Equal("market://details?id=" + Application.bundleIdentifier, Application.openedURLs.Last());
		Player.Step();
		Assert.False(DialogManager.instance.HasActiveDialog());

		// a player who rated it is not asked again
		ComeBackAfter(THREE_DAYS_AND_AN_HOUR);
		WinElection();
		Run(1);
		Assert.Null(Find<RatingsSuggestDialog>());
	}

	[Fact]
	public void ToastsTooltipsAndFlyUpsShow()
	{
		StartGame();
		SkipTutorials();
		SelectCandidate();
		Player.Step();
		// (the fly-up's text is GameplayTests' tap test; the toast's, EconomyTests' buy test)
		CandidateDialog.instance.OnCandidatePress();
		UIFlyUp flyUp = Find<UIFlyUp>();
		Run(1);
		Assert.False(flyUp.gameObject.activeSelf);
		CandidateDialog.instance.OnCandidatePress();
		Assert.Same(flyUp, Find<UIFlyUp>());

		BuyInvestment("investment_default_1", 10);
		ToasterWindow toaster = Find<ToasterWindow>();
		Run(4);
		Assert.False(toaster.gameObject.activeSelf);

		ToolTipManager.instance.ShowToolTip(Tab(1).gameObject, "Lobbies earn funds", ToolTipAlignment.Up);
		Run(0.5f);
		Assert.True(ToolTipManager.instance.toolTipPanel.activeSelf);
		Assert.Contains("Lobbies earn funds", Texts(ToolTipManager.instance.toolTipPanel.transform));
		Assert.Equal(1f, ToolTipManager.instance.GetComponentInChildren<CanvasGroup>().alpha);
		Input.QueueMouseDown(0);
		Run(0.5f);
		Assert.False(ToolTipManager.instance.toolTipPanel.activeSelf);
	}

	[Fact]
	public void MusicAndEffectsPlay()
	{
		StartGame();
		SkipTutorials();
		AudioSource[] music = AudioManager.instance.GetComponentsInChildren<AudioSource>().Where(a => a.loop).ToArray();
		Assert.Equal(4, music.Length);
		Assert.All(music, m => Assert.True(m.isPlaying && m.clip != null));
		Tab(1).OnClick();
		Run(1.5f);
		Assert.Single(music, m => m.volume == 1f && m.clip.name.StartsWith("bgm_idle"));
		SelectCandidate();
		Tab(0).OnClick();
		Run(1.5f);
		Assert.Equal("bgm_" + CandidateManager.instance.GetAlignment(), music.Single(m => m.volume == 1f).clip.name);

		// each menu sound ends and its source is used again
		int sources = AudioManager.instance.GetComponents<AudioSource>().Length;
		for (int i = 0; i < 5; i++)
		{
			Find<GameNavigationHandler>().OnStatsClick();
			Assert.Contains(AudioManager.instance.GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "sfx_menu_open");
			Run(0.2f);
			Find<StatsDialog>().OnCloseButtonClick();
			Run(0.2f);
		}
		Assert.Equal(sources, AudioManager.instance.GetComponents<AudioSource>().Length);
	}

	// An announcement pauses the game through TimeScaleManager under its own id; the newest id wins, and
	// closing the announcement leaves a later one in force.
	[Fact]
	public void AnnouncementsPauseTheGameWhileShown()
	{
		StartGame();
		SkipTutorials();
		Player.Step();
		TimeScaleManager scales = TimeScaleManager.instance;
		AnnouncementDialog dialog = DialogManager.instance.StackDialog<AnnouncementDialog>();
		dialog.Populate(UncleSamState.Neutral_Idle, "A word from the campaign", true);
		Assert.Equal(0f, Time.timeScale);
		float time = Time.time;
		Run(3);
		Assert.Equal(time, Time.time);
		Assert.False(scales.AddGameTimeScale(TimeScaleID.ANNOUNCEMENT_PAUSE, 0.5f));
		Assert.True(scales.AddGameTimeScale("slow", 0.5f));
		Assert.Equal(0.5f, Time.timeScale);

		RunUntil(() =>
		{
			if (dialog)
			{
				dialog.OnClick();
			}
			return !dialog;
		}, "the announcement is tapped away");
		Assert.False(scales.HasGameTimeScale(TimeScaleID.ANNOUNCEMENT_PAUSE));
		Assert.Equal("slow", scales.activeGameMutex);
		Assert.Equal(0.5f, Time.timeScale);
		Assert.True(scales.RemoveGameTimeScale("slow"));
		Assert.False(scales.RemoveGameTimeScale("slow"));
		Assert.Equal(1f, Time.timeScale);
	}
}
