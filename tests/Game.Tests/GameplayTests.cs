/*
 * Plays candidates, elections, spells, upgrades, endorsements and traits as a player would. The
 * helpers find live UI by the names of a dialog's children and read their Text, or find grid items
 * by their config. Play goes through taps, waiting on income, and short Player.Step or Run calls
 * that let the screens update. Earn, WinElections and Retire build longer sessions out of those
 * steps. Restart checks what the save brings back.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using BigInteger = Alvedex.BigInteger;
using Object = UnityEngine.Object;

// Candidates, elections and spells; upgrades, endorsements and traits: played
// from the game's start by tapping the screens' buttons.
public class GameplayTests : GameTest
{
	// ---- helpers: finding the live UI and playing ----

	// The object of a dialog's serialized field (the engine gives each one a child named after it).
	private static GameObject Child(Component owner, string field)
	{
		// Inactive children are searched too, so a hidden container can be found and its
		// activeSelf checked. First throws when no child has that name.
		return owner.GetComponentsInChildren<Transform>(true).First(t => t.name == field).gameObject;
	}

	private static string Label(Component owner, string field)
	{
		// The named child must carry a Text component.
		return Child(owner, field).GetComponent<Text>().text;
	}

	private static BigInteger Points
	{
		get { return ResourceManager.instance.GetResource("Points"); }
	}

	private static BigInteger ClickBonus
	{
		get { return GameplayStatManager.instance.GetClickBonus(); }
	}

	private static CandidateManager Candidate
	{
		get { return CandidateManager.instance; }
	}

	private static void PickCandidate(string name)
	{
		string shown = LocalizationManager.instance.GetText("candidate_name_" + name);
		// The card is found by its on-screen localized name, not by its config name. The step
		// afterwards lets the pick take effect.
		Tap(Object.FindObjectsOfType<SelectCandidateGridItem>().First(i => Label(i, "nameLabel") == shown));
		Player.Step();
	}

	private static void TapCandidate()
	{
		// The tap lands on CandidateDialog's candidateContainer child.
		Tap(CandidateDialog.instance, "candidateContainer");
	}

	private static string[] LobbyNames()
	{
		return Object.FindObjectsOfType<InvestmentGridItem>().Select(i => i.investmentConfig.name).ToArray();
	}

	// Buys one at a time as soon as it is affordable, as a player waiting on income.
	private static void BuyLobby(string name, int count)
	{
		string stat = "investment_count_" + name;
		// The saved stat counts every buy ever made. The row is found anew on each pass, and the
		// cost of one more is read again each time.
		while(UserManager.instance.GetSavedStatAllValue(stat) < count)
		{
			InvestmentGridItem item = Object.FindObjectsOfType<InvestmentGridItem>().First(i => i.investmentConfig.name == name);
			BigInteger cost = InvestmentManager.instance.GetInvestmentPurchaseCost(name, 1);
			// The wait ends only if Points are coming in. The first call can always buy one
			// investment_default_1 with the starting 4 Points, and that investment then earns.
			RunUntil(() => Points >= cost, "income for " + name);
			Tap(item.buyButton);
		}
	}

	private static UpgradeGridItem UpgradeItem(string name)
	{
		// FirstOrDefault gives null when the upgrade is not listed. The tests read null as "not
		// offered yet" or "already bought".
		return UpgradesDialog.instance.GetComponentsInChildren<UpgradeGridItem>().FirstOrDefault(u => u.upgradeConfig.name == name);
	}

	// Points earned elsewhere in a long session (income, taps), counted as any other gain.
	private static void Earn(BigInteger points)
	{
		ResourceManager.instance.ModifyResource("Points", points);
		Player.Step();
	}

	// Fills each election with earned Points and taps the candidate to win it.
	private static void WinElections(int count)
	{
		for(int n = 0; n < count; n++)
		{
			int level = Candidate.GetCandidateLevel();
			// Adds exactly the current election_goal, then taps to elect. It waits until the level
			// has gone up by one and the next election is Active.
			Earn(GameplayStatManager.instance.GetGameplayStatValue("election_goal"));
			TapCandidate();
			RunUntil(() => Candidate.GetCandidateLevel() == level + 1 && Candidate.candidateState == CandidateState.Active, "the next election");
		}
	}

	// Retires through the More page: the fancy confirm's "reset" button retires without claiming.
	private static void Retire()
	{
		// One second on each side lets the screens settle before the tap and after the retirement.
		Run(1);
		Tap(Object.FindObjectOfType<MoreDialog>(), "m_retireButton");
		Player.Step();
		Tap(Object.FindObjectOfType<FancyConfirmDialog>(), "cancelButton");
		// Waits until GameManager is ready again and no election has started.
		RunUntil(() => GameManager.IsReady() && Candidate.candidateState == CandidateState.ElectionNotStarted, "the retirement");
		Run(1);
	}

	// ---- candidates, elections and spells ----

	[Fact]
	public void PickingACandidateSavesTheAlignmentAndOpensItsLobbies()
	{
		StartGame();
		SkipTutorials();
		CandidateDialog page = CandidateDialog.instance;
		// Before a pick, only the selection container shows and no liberal lobbies are listed.
		RunUntil(() => Child(page, "selectCandidateContainer").activeSelf, "the candidates to choose from");
		Assert.False(Child(page, "candidateContainer").activeSelf);
		Assert.DoesNotContain(LobbyNames(), n => n.StartsWith("investment_liberal"));

		PickCandidate("liberal_female");

		Assert.Equal(CandidateState.Active, Candidate.candidateState);
		Assert.False(Child(page, "selectCandidateContainer").activeSelf);
		Assert.True(Child(page, "candidateContainer").activeSelf);
		// The name of the candidate's animator starts with the picked config name.
		Assert.StartsWith("candidate_liberal_female", Child(page, "candidateSpriteWrapper").GetComponentInChildren<Animator>().name);
		// At level 0 the seat shown is "Hopeful".
		Assert.Equal("Hopeful", Label(Object.FindObjectOfType<CandidateProgressPanel>(), "seatNameLabel"));
		Assert.Contains("investment_liberal_1", LobbyNames());
		Assert.DoesNotContain(LobbyNames(), n => n.StartsWith("investment_conservative"));
		Assert.Equal(new BigInteger(1), UserManager.instance.GetSavedStatAllValue("alignment_select_liberal"));

		// Running a second before Restart lets the pick be saved. Alignment, gender, state and
		// lobbies then all come back.
		Run(1);
		Restart();
		Assert.Equal("liberal", Candidate.GetAlignment());
		Assert.Equal("female", Candidate.GetGender());
		Assert.Equal(CandidateState.Active, Candidate.candidateState);
		Assert.Contains("investment_liberal_1", LobbyNames());
	}

	[Fact]
	public void TappingTheCandidateEarnsTheClickBonusWithAFlyUp()
	{
		StartGame();
		SkipTutorials();
		PickCandidate("conservative_male");
		BigInteger points = Points;

		TapCandidate();

		// One tap adds ClickBonus to Points, counts one click in both stats and shows "+$" with
		// the bonus.
		Assert.Equal(points + ClickBonus, Points);
		Assert.Equal(new BigInteger(1), UserManager.instance.GetSavedStatAllValue("clicks"));
		Assert.Equal(ClickBonus, UserManager.instance.GetSavedStatAllValue("resource_Points_from_clicks"));
		Assert.Equal("+$" + ClickBonus, Child(CandidateDialog.instance, "textFlyUpHolder").GetComponentInChildren<UIFlyUp>().textLabel.text);
		Player.Step();
		// Election progress is only updated after the next step.
		Assert.Equal(ClickBonus, Candidate.GetElectionProgress());
	}

	[Fact]
	public void EarnedPointsWinTheElectionAndStartTheNext()
	{
		StartGame();
		SkipTutorials();
		PickCandidate("liberal_male");
		CandidateDialog page = CandidateDialog.instance;
		CandidateProgressPanel track = Object.FindObjectOfType<CandidateProgressPanel>();
		// The first election's goal is $10K. The ten and five lobbies bought next provide the
		// income that fills it.
		Assert.Equal("$10K", Label(page, "electionGoal"));
		BuyLobby("investment_default_1", 10);
		BuyLobby("investment_default_2", 5);

		RunUntil(() => Candidate.electionProgressPercent >= 100, "income filling the election funds", 30000);
		Assert.Equal("Ready to elect!", Label(page, "electionProgressBarText"));
		Assert.True(Child(page, "candidateClickToElectContainer").activeSelf);
		BigInteger points = Points;
		TapCandidate();
		Assert.Equal(CandidateState.Elected, Candidate.candidateState);
		// Winning pays the goal, 10000, on top of what was held.
		Assert.Equal(points + 10000, Points);

		RunUntil(() => Candidate.candidateState == CandidateState.Active, "the next election");
		Player.Step();
		// Level 1 is "School Board Member", and the next goal rises to $15K.
		Assert.Equal(1, Candidate.GetCandidateLevel());
		Assert.Equal("School Board Member", Label(track, "seatNameLabel"));
		Assert.Equal(1, track.GetComponentsInChildren<CandidateProgressGridItem>().Single(g => g.highlightState == CandidateProgressGridItem.HighlightState.Center).level);
		Assert.Equal("milestone_icon_city", Child(track, "nextMilestoneIcon").GetComponent<Image>().sprite.name);
		Assert.Equal("candidate_background_town", Child(page, "candidateBackground").GetComponent<Image>().sprite.name);
		Assert.Equal("$15K", Label(page, "electionGoal"));
		Assert.True(Candidate.electionProgressPercent < 100);
		Assert.Equal(new BigInteger(1), UserManager.instance.GetSavedStatAllValue("candidate_elected"));
	}

	[Fact]
	public void ACastSpellHoldsForItsDurationThenCoolsDown()
	{
		StartGame();
		SkipTutorials();
		PickCandidate("liberal_female");
		SpellGridItem rally = Object.FindObjectsOfType<SpellGridItem>().Single();
		Assert.Equal("Rally", Label(rally, "nameLabel"));
		Button button = Child(rally, "castButton").GetComponent<Button>();
		BigInteger bonus = ClickBonus;

		Tap(button);
		// Rally doubles the click bonus for 30 seconds, and its button stays off meanwhile.
		Assert.Equal(bonus * 2, ClickBonus);
		Assert.Equal("Active: 0:30", Label(rally, "timeLabel"));
		Assert.False(button.interactable);

		// After 31 seconds the bonus is back to normal and the cooldown shows four minutes and
		// some seconds. A tap during the cooldown changes nothing.
		Run(31);
		Assert.Equal(bonus, ClickBonus);
		Assert.StartsWith("Ready in 4:", Label(rally, "timeLabel"));
		Tap(button);
		Assert.Equal(bonus, ClickBonus);

		// 300 more seconds end the cooldown, so a cast works again.
		Run(300);
		Assert.Equal("Ready", Label(rally, "timeLabel"));
		Assert.True(button.interactable);
		Tap(button);
		Assert.Equal(bonus * 2, ClickBonus);
	}

	// ---- upgrades, endorsements and traits ----

	[Fact]
	public void BoughtUpgradesArePaidAppliedAndLeaveTheList()
	{
		StartGame();
		SkipTutorials();
		PickCandidate("liberal_female");
		BuyLobby("investment_default_1", 10);
		BuyLobby("investment_default_2", 5);
		RunUntil(() => Points >= 100, "income for an upgrade");
		BigInteger points = Points;
		BigInteger bonus = ClickBonus;

		// campaign_buttons costs 100. The analytics event records -100, the click bonus doubles,
		// and the upgrade leaves the list while bumper_stickers shows up.
		Tap(UpgradeItem("campaign_buttons"), "buyButton");
		Player.Step();
		Assert.Equal(points - 100, Points);
		Assert.Equal("-100", Kongregate.Api.Analytics.AnalyticsServices.events.Last(e => e.name == "economy_transactions").fields["soft_currency_change"]);
		Assert.Equal(bonus * 2, ClickBonus);
		Assert.Null(UpgradeItem("campaign_buttons"));
		Assert.NotNull(UpgradeItem("bumper_stickers"));
		Assert.Equal("Upgrades (1 bought)", Label(UpgradesDialog.instance, "upgradesHeader"));

		RunUntil(() => Points >= 5500, "income for yard signs and bumper stickers", 30000);
		points = Points;
		// Buy all takes yard_signs and bumper_stickers for 5500 together. Each doubles the bonus,
		// making four times the starting value, and the saved list keeps the order of purchase.
		Tap(UpgradesDialog.instance, "upgradesContainer/buyAllButton");
		Player.Step();
		Assert.Equal(points - 5500, Points);
		Assert.Equal(bonus * 4, ClickBonus);
		Assert.Null(UpgradeItem("yard_signs"));
		Assert.Null(UpgradeItem("bumper_stickers"));
		Assert.NotNull(UpgradeItem("campaign_dashboard"));
		Assert.Equal(new[] { "campaign_buttons", "yard_signs", "bumper_stickers" }, UserManager.instance.GetUser().upgrades);
	}

	[Fact]
	public void EndorsementPointsFromPrestigeAreSpentAndReclaimed()
	{
		StartGame();
		SkipTutorials();
		PickCandidate("liberal_female");
		// 100 million Points earned before retiring give 13 Prestige and 1 endorsement point.
		Earn(new BigInteger(100000000));
		Retire();
		EndorsementManager endorsements = EndorsementManager.instance;
		Assert.Equal(new BigInteger(13), ResourceManager.instance.GetResource("Prestige"));
		Assert.Equal(1, endorsements.totalPoints);

		PickCandidate("liberal_female");
		Run(1);
		Assert.Equal("ENDORSEMENT POINTS: 1", Label(UpgradesDialog.instance, "endorsementsHeader"));
		Tap(UpgradesDialog.instance, "endorsementsContainer/endorsementsButton");
		Run(1);
		EndorsementDialog dialog = Object.FindObjectOfType<EndorsementDialog>();
		EndorsementSkillGridItem concerts = dialog.GetComponentsInChildren<EndorsementSkillGridItem>(true).First(s => s.config.name == "celebrity_concerts");
		EndorsementShowHideButtonNotificationDot dot = dialog.GetComponentsInChildren<EndorsementShowHideButtonNotificationDot>(true).First(d => d.config.name == "celebrities");
		Assert.Equal("1 of 1 points available", Label(dialog, "availablePoints"));
		Assert.True(Child(dot, "dot").activeSelf);
		string bonusStat = StatUtil.GetInvestmentBonusStatName("investment_liberal_1");
		BigInteger bonus = GameplayStatManager.instance.GetGameplayStatValue(bonusStat);

		// Celebrity Concerts at 1 of 3 raises investment_liberal_1's bonus stat by 10% (bonus *
		// 110 / 100). It also spends the only point and hides the dot.
		Tap(concerts, "skillUpButton");
		Run(1);
		Assert.Equal("Celebrity Concerts (1/3)", Label(concerts, "skillName"));
		Assert.Equal("0 of 1 points available", Label(dialog, "availablePoints"));
		Assert.Equal(bonus * 110 / 100, GameplayStatManager.instance.GetGameplayStatValue(bonusStat));
		Assert.False(Child(dot, "dot").activeSelf);

		// A confirmed reclaim returns the point, undoes the 10% and is counted in
		// endorsement_reclaims.
		Tap(dialog, "reclaimButton");
		Player.Step();
		Tap(Object.FindObjectOfType<FancyConfirmDialog>(), "acceptButton");
		Player.Step();
		Assert.Equal("Celebrity Concerts (0/3)", Label(concerts, "skillName"));
		Assert.Equal("1 of 1 points available", Label(dialog, "availablePoints"));
		Assert.Equal(bonus, GameplayStatManager.instance.GetGameplayStatValue(bonusStat));
		Assert.Equal(new BigInteger(1), UserManager.instance.GetSavedStatAllValue("endorsement_reclaims"));
	}

	[Fact]
	public void ASelectedTraitAppliesAndStaysAfterRestart()
	{
		StartGame();
		SkipTutorials();
		PickCandidate("liberal_female");
		WinElections(5);
		// the traits section is off (TraitsManager.IsFeatureEnabled): the test opens the dialog as its hidden button would
		UpgradesDialog.instance.OnTraitsClick();
		Player.Step();
		TraitsDialog dialog = Object.FindObjectOfType<TraitsDialog>();
		// After five wins one trait slot is open.
		Assert.Equal("TRAITS: 1 SLOTS AVAILABLE", Label(dialog, "availableSlots"));
		BigInteger bonus = ClickBonus;

		Tap(Object.FindObjectsOfType<TraitsGridItem>().First(t => t.traitConfig.name == "trailblazer"), "selectButton");
		Player.Step();
		// The bonus is worked out as bonus * 3 / 2 in whole numbers, so an odd bonus rounds down:
		// 3 gives 4.
		Assert.Equal(bonus * 3 / 2, ClickBonus);
		Assert.True(ClickBonus > bonus); // +50% shows on the starting tap bonus
		Assert.Equal("TRAITS: 0 SLOTS AVAILABLE", Label(dialog, "availableSlots"));
		Assert.Equal(TraitsGridItem.TraitState.Selected, Object.FindObjectsOfType<TraitsGridItem>().Single(t => t.traitConfig.name == "trailblazer").traitState);

		// Six seconds before the restart let the selection be saved. The trait and its effect both
		// survive.
		Run(6);
		Restart();
		Assert.Equal(bonus * 3 / 2, ClickBonus);
		UpgradesDialog.instance.OnTraitsClick();
		Player.Step();
		Assert.Equal(TraitsGridItem.TraitState.Selected, Object.FindObjectsOfType<TraitsGridItem>().Single(t => t.traitConfig.name == "trailblazer").traitState);
	}

	// ---- rules the play rests on ----

	// Retiring drops the upgrades, traits, spells and candidate with their effects; the endorsement
	// skills stay saved and return once a candidate of their alignment is picked.
	[Fact]
	public void RetiringKeepsOnlyTheEndorsementSkills()
	{
		StartGame();
		SkipTutorials();
		PickCandidate("liberal_female");
		Earn(new BigInteger(100000000));
		Retire();
		PickCandidate("liberal_female");
		// Taken right after the second pick, before any upgrade, spell or trait: the base the
		// retirement has to return to.
		BigInteger bonus = ClickBonus;
		Earn(new BigInteger(100));
		Tap(UpgradeItem("campaign_buttons"), "buyButton");
		Tap(Object.FindObjectsOfType<SpellGridItem>().Single(), "castButton");
		WinElections(5);
		UpgradesDialog.instance.OnTraitsClick();
		Player.Step();
		Tap(Object.FindObjectsOfType<TraitsGridItem>().First(t => t.traitConfig.name == "orator"), "selectButton");
		Close(Object.FindObjectOfType<TraitsDialog>());
		Tap(UpgradesDialog.instance, "endorsementsContainer/endorsementsButton");
		Player.Step();
		Tap(Object.FindObjectOfType<EndorsementDialog>().GetComponentsInChildren<EndorsementSkillGridItem>(true).First(s => s.config.name == "celebrity_concerts"), "skillUpButton");
		// The upgrade, the spell, the orator trait and the skill together give eight times the
		// base.
		Assert.Equal(bonus * 8, ClickBonus);
		string bonusStat = StatUtil.GetInvestmentBonusStatName("investment_liberal_1");

		// Retiring brings the click bonus back to the base and the level to 0, and clears the
		// upgrades, traits and applied skills.
		Retire();
		Assert.Equal(bonus, ClickBonus);
		Assert.Equal(CandidateState.ElectionNotStarted, Candidate.candidateState);
		Assert.Equal(0, Candidate.GetCandidateLevel());
		Assert.Equal(0, UpgradeManager.instance.GetCurrentUpgradesCount());
		Assert.Empty(TraitsManager.instance.selectedTraits);
		Assert.Empty(EndorsementManager.instance.appliedSkills);
		// The investment bonus is read with no skill applied, as the base for the next check.
		BigInteger baseBonus = GameplayStatManager.instance.GetGameplayStatValue(bonusStat);

		PickCandidate("liberal_female");
		// Picking a liberal candidate again applies the saved Celebrity Concerts level 1. That
		// gives +10% on the lobby bonus and leaves the click bonus unchanged.
		Assert.Equal(1, EndorsementManager.instance.appliedSkills["celebrity_concerts"]);
		Assert.Equal(baseBonus * 110 / 100, GameplayStatManager.instance.GetGameplayStatValue(bonusStat));
		Assert.Equal(bonus, ClickBonus);
	}

	// Upgrades and spells unlocked by winning elections show up while the player stays on the page
	// (the upgrades list used to grow only when another upgrade was bought).
	[Fact]
	public void WhatElectionsUnlockShowsUpAtOnce()
	{
		StartGame();
		SkipTutorials();
		PickCandidate("conservative_female");
		Assert.Null(UpgradeItem("first_staffer"));
		Assert.Null(UpgradeItem("volunteer_network"));

		// After three wins and one second, the two upgrades are listed without any other purchase.
		// The spells, in name order, are phone_bank and rally.
		WinElections(3);
		Run(1);
		Assert.NotNull(UpgradeItem("first_staffer"));
		Assert.NotNull(UpgradeItem("volunteer_network"));
		Assert.Equal(new[] { "phone_bank", "rally" }, Object.FindObjectsOfType<SpellGridItem>().Select(s => s.spellConfig.name).OrderBy(n => n));
	}
}
