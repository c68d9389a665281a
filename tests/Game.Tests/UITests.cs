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
				Tap(dialog);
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
			Tap(item.buyButton);
			return UserManager.instance.GetSavedStatAllValue("investment_count_" + name) >= count;
		}, "the player buys " + count + " " + name, 30000);
	}

	// Funds the whole election goal, as hours of play would, and taps the candidate to win the seat.
	private static void WinElection()
	{
		int level = CandidateManager.instance.GetCandidateLevel();
		RunUntil(() => CandidateDialog.instance.transform.Find("candidateContainer").gameObject.activeInHierarchy, "the election is running");
		ResourceManager.instance.ModifyResource("Points", GameplayStatManager.instance.GetGameplayStatValue("election_goal"));
		RunUntil(() =>
		{
			Tap(CandidateDialog.instance, "candidateContainer");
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
		Tap(UnityEngine.Object.FindObjectsOfType<SelectCandidateGridItem>().First());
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
			Close(welcome);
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
			Tap(Tab(index), "button");
			Run(0.5f);
			Assert.Equal(index, snap.index);
			Assert.IsType(pages[index], snap.selectedDialog);
			Assert.True(UIManager.instance.IsDialogDisplayedInGrid(snap.selectedDialog));
		}
	}

	// the web player turns off the graphics of the pages out of sight; turning them on again shows every page
	[Fact]
	public void WebPagesOutOfSightShowAgainWhenTurnedOn()
	{
		StartGame("web");
		SkipTutorials();
		Tap(Tab(1), "button");
		Run(0.5f);
		Graphic[] graphics = DialogGrid.instance.GetComponentsInChildren<DialogGridItem>().SelectMany(i => i.GetComponentsInChildren<Graphic>()).ToArray();
		Assert.Contains(graphics, g => !g.enabled);
		DialogGrid.instance.EnableOffScreenDialogs();
		Assert.All(graphics, g => Assert.True(g.enabled));
	}

	[Fact]
	public void SettingsDialogTogglesNumberFormatMusicAndEffects()
	{
		StartGame();
		SkipTutorials();
		Tap(Find<GameNavigationHandler>(), "settingsButton");
		GameSettingsDialog settings = Find<GameSettingsDialog>();
		Player.Step();
		Assert.Contains(Text("DialogTitle_GameSettingsDialog").ToUpper(), Texts(settings.frame));

		Tap(settings, "m_scientificNotationIcon");
		Tap(settings, "m_bgmIcon");
		Tap(settings, "m_sfxIcon");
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
		Tap(handler, "settingsButton");
		GameSettingsDialog settings = Find<GameSettingsDialog>();
		Tap(handler, "helpButton");
		GameHelpDialog help = Find<GameHelpDialog>();
		Player.Step();
		Assert.False(settings.gameObject.activeSelf);
		int pages = GameHelpManager.instance.GetMaxPages();
		Assert.Equal("1 / " + pages, help.pageLabel.text);
		string firstTitle = Texts(help.frame).First();
		Tap(help, "pagePanel/nextButton");
		Assert.Equal("2 / " + pages, help.pageLabel.text);
		Assert.NotEqual(firstTitle, Texts(help.frame).First());
		Tap(help, "pagePanel/prevButton");
		Tap(help, "pagePanel/prevButton");
		Assert.Equal(pages + " / " + pages, help.pageLabel.text);
		Assert.DoesNotContain(new[] { help.hintLabel.text, help.descLabel.text }, t => t.StartsWith("<"));

		Close(help);
		Player.Step();
		Assert.False(help);
		Assert.True(settings.gameObject.activeSelf && DialogManager.instance.HasActiveDialog());
		Close(settings);
		Player.Step();
		Assert.False(DialogManager.instance.HasActiveDialog());

		// the info buttons open help on their topic
		foreach ((Component page, string button, string topic) in new (Component, string, string)[] { (Find<MoreDialog>(), "retireInfoButton", "retirement"), (UpgradesDialog.instance, "upgradesContainer/upgradesInfoButton", "upgrades") })
		{
			Tap(page, button);
			GameHelpDialog info = Find<GameHelpDialog>();
			Assert.Equal(GameHelpManager.instance.GetHelpDesc(topic), info.descLabel.text);
			Close(info);
			Player.Step();
		}

		// clearing the stack but the help page keeps it open, and closing it then frees the screen
		Tap(handler, "settingsButton");
		Tap(handler, "helpButton");
		help = Find<GameHelpDialog>();
		DialogManager.instance.ClearDialogStack(help);
		Player.Step();
		Assert.False(Find<GameSettingsDialog>());
		Close(help);
		Player.Step();
		Assert.False(DialogManager.instance.HasActiveDialog() || DialogManager.instance.transform.Find("m_dialogPanel").gameObject.activeSelf);
	}

	// (The inventory and trophies dialogs are MetaTests' item and trophy tests; confirms are the exit confirm below.)
	[Fact]
	public void StatsDialogShowsThePlayersGameAndAlertsRunTheirCallbacks()
	{
		StartGame();
		SkipTutorials();
		Tap(Find<GameNavigationHandler>(), "statsButton");
		StatsDialog stats = Find<StatsDialog>();
		Assert.Contains(Text("StatsDialog_UserModel"), stats.textLabel.text);
		Assert.Contains("\"ftue_skip_all\"", stats.textLabel.text);
		// a tap on the backdrop closes it
		Tap(DialogManager.instance, "m_dialogPanel");
		Player.Step();
		Assert.False(DialogManager.instance.HasActiveDialog());

		bool closed = false;
		AlertDialog alert = DialogHelper.DisplayAlert("PurchasesProcessed", (Dictionary<string, string>)null, () => closed = true);
		Assert.Contains(Text("AlertMessage_PurchasesProcessed"), Texts(alert));
		Close(alert);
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
		Tap(handler, "settingsButton");
		Tap(handler, "statsButton");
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
		Tap(confirm, "cancelButton");
		Assert.False(Application.quitRequested);
		Input.QueueKeyUp(KeyCode.Escape);
		Player.Step();
		Tap(Find<ConfirmDialog>(), "acceptButton");
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void BasicTutorialRunsItsStepsForANewPlayer()
	{
		StartGame();
		Assert.Equal(3, ReadAnnouncement("ftue_basic_first_investment_1").Count);
		// only the lobbies tab is open
		int page = DialogGrid.instance.GetScrollRectSnap().index;
		Assert.False(Tab(3).transform.Find("button").gameObject.activeSelf);
		Assert.Equal(page, DialogGrid.instance.GetScrollRectSnap().index);
		BuyInvestment("investment_default_1", 10);
		ReadAnnouncement("ftue_basic_second_investment_1", new Dictionary<string, string> { { "count", "5" } });
		BuyInvestment("investment_default_2", 5);
		Assert.Equal(3, ReadAnnouncement("ftue_basic_select_candidate_1").Count);
		SelectCandidate();
		Assert.Equal(3, ReadAnnouncement("ftue_basic_tap_candidate_1").Count);
		RunUntil(() =>
		{
			Tap(CandidateDialog.instance, "candidateContainer");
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
		Tap(Tab(3), "button");
		Run(0.5f);
		Assert.IsType<ShopDialog>(DialogGrid.instance.GetScrollRectSnap().selectedDialog);
	}

	[Fact]
	public void LaterTutorialsStartWhereTheGameTriggersThem()
	{
		StartGame();
		// a player who has been through the basic tutorial and has retired with Prestige for an endorsement point
		UserManager.instance.SetFlag("ftue_basic", true);
		ResourceManager.instance.ModifyResource("Prestige", 13);
		bool saved = false;
		SessionManager.instance.SaveUserImmediately(() => saved = true);
		RunUntil(() => saved, "the game saves the player");
		Restart();
		Run(1);
		Assert.False(FTUEManager.instance.isBasicFTUEActive);

		Tap(Tab(2), "button");
		AnnouncementDialog tip = null;
		RunUntil(() => (tip = Find<AnnouncementDialog>()) != null, "the upgrades tip shows");
		// a tip is read by tapping through it: the player sees no close button that would end it half-way
		Assert.DoesNotContain(tip.dialogRoot.GetComponentsInChildren<Button>(), button => button.name == "closeButton");
		ReadAnnouncement("ftue_upgrades_1");
		Assert.True(UserManager.instance.GetFlag("ftue_upgrades"));

		// the traits section is off (TraitsManager.IsFeatureEnabled), so no player sees its button: the test opens it as the button would
		Assert.False(UpgradesDialog.instance.transform.Find("traitsContainer/traitsButton").gameObject.activeInHierarchy);
		UpgradesDialog.instance.OnTraitsClick();
		ReadAnnouncement("ftue_traits_1");
		Close(Find<TraitsDialog>());

		MoreDialog more = Find<MoreDialog>();
		Tap(more, "m_retireButton");
		ReadAnnouncement("ftue_retirement_1");
		Close(Find<FancyConfirmDialog>());
		Tap(more, "m_kongregateButton");
		ReadAnnouncement("ftue_kongregate_1");

		Tap(Tab(0), "button");
		SelectCandidate();
		WinElection();
		ReadAnnouncement("ftue_elections_1");
		// with a candidate, the endorsements open
		Tap(UpgradesDialog.instance, "endorsementsContainer/endorsementsButton");
		ReadAnnouncement("ftue_endorsements_1");
		Close(Find<EndorsementDialog>());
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
		Tap(Find<RatingsSuggestDialog>(), "star2");
		RatingsNegativeFeedbackDialog negative = Find<RatingsNegativeFeedbackDialog>();
		Assert.Equal(Text("RatingsNegativeFeedbackDialog_Message"), negative.messageText.text);
		Tap(negative, "acceptButton");
		Assert.Equal(new[] { "mailto:support@example.com?subject=" + Application.bundleIdentifier }, Application.openedURLs);

		// not again before its cooldown is over
		WinElection();
		Run(1);
		Assert.Null(Find<RatingsSuggestDialog>());

		ComeBackAfter(THREE_DAYS_AND_AN_HOUR);
		WinElection();
		RunUntil(() => Find<RatingsSuggestDialog>() != null, "the prompt again after its cooldown");
		Tap(Find<RatingsSuggestDialog>(), "star5");
		Tap(Find<RatingsPositiveFeedbackDialog>(), "acceptButton");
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
		Tap(CandidateDialog.instance, "candidateContainer");
		UIFlyUp flyUp = Find<UIFlyUp>();
		Run(0.7f);
		// it rises and fades
		Assert.True(flyUp.containerTransform.localPosition.y > 0 && flyUp.alphaCanvasGroup.alpha < 1f);
		Run(1);
		Assert.False(flyUp.gameObject.activeSelf);
		Tap(CandidateDialog.instance, "candidateContainer");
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
		Tap(Tab(1), "button");
		Run(1.5f);
		Assert.Single(music, m => m.volume == 1f && m.clip.name.StartsWith("bgm_idle"));
		SelectCandidate();
		Tap(Tab(0), "button");
		Run(1.5f);
		Assert.Equal("bgm_" + CandidateManager.instance.GetAlignment(), music.Single(m => m.volume == 1f).clip.name);

		// each menu sound ends and its source is used again
		int sources = AudioManager.instance.GetComponents<AudioSource>().Length;
		for (int i = 0; i < 5; i++)
		{
			Tap(Find<GameNavigationHandler>(), "statsButton");
			Assert.Contains(AudioManager.instance.GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "sfx_menu_open");
			Run(0.2f);
			Close(Find<StatsDialog>());
			Run(0.2f);
		}
		Assert.Equal(sources, AudioManager.instance.GetComponents<AudioSource>().Length);

		// audio loaded again (its Initialize run once more): every sound still plays
		AudioManager.instance.StartCoroutine(AudioManager.instance.Initialize());
		Run(1);
		Tap(Tab(1), "button");
		Assert.Contains(AudioManager.instance.GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "sfx_screen_slide");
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
				Tap(dialog);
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
