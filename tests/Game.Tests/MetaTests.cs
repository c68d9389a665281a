/*
 * Plays the meta game through its UI: retiring, trophies, inventory items, platform achievements,
 * the premium shop, store purchases and rewarded ads. Helpers find live components by type with
 * Unity's FindObjectOfType, tap buttons by their child names and read resources as BigInteger.
 * Earn adds resources directly, so a test can reach a threshold without playing up to it. Each
 * test starts the game and skips the tutorials, then mixes taps with Player.Step and Run so that
 * timers, saves and dialogs advance before the asserts. Restart checks what survives a relaunch,
 * and achievements, purchases and analytics are read back from static lists.
 */
using System.Linq;
using Kongregate.Api.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using BigInteger = Alvedex.BigInteger;
using Object = UnityEngine.Object;

// Retirement (retiring itself: StartTests' soft restart test), trophies, items, platform achievements;
// shop, in-app purchases and ads.
public class MetaTests : GameTest
{
	static T Find<T>() where T : Object
	{
		// Returns null when no such object is active, which is what
		// Assert.Null(Find<FancyConfirmAdDialog>()) relies on.
		return Object.FindObjectOfType<T>();
	}

	static BigInteger Resource(string type)
	{
		return ResourceManager.instance.GetResource(type);
	}

	// Setup only: the player has earned this much (it counts in the stats as earnings do).
	static void Earn(string type, long amount)
	{
		ResourceManager.instance.ModifyResource(type, new BigInteger(amount));
	}

	static void BuyInvestment(string name)
	{
		// LINQ's First throws when no card with that name is on screen.
		Tap(Object.FindObjectsOfType<InvestmentGridItem>().First(i => i.investmentConfig.name == name).buyButton);
	}

	static ShopGridItem ShopItem(string name)
	{
		// Cards without a shop config are skipped, so the name comparison never dereferences null.
		return Object.FindObjectsOfType<ShopGridItem>().First(i => i.shopItemConfig != null && i.shopItemConfig.name == name);
	}

	// Buys a shop item as soon as its card shows it can be bought.
	static ShopGridItem Buy(string name)
	{
		ShopGridItem item = ShopItem(name);
		// The wait lasts until the card's buy button is interactable, so a player who cannot
		// afford the item stalls here until RunUntil gives up.
		RunUntil(() => item.transform.Find("m_buyButton").GetComponent<Button>().interactable, "the shop offers " + name);
		Tap(item, "m_buyButton");
		return item;
	}

	static string[] Texts(Component item)
	{
		return item.GetComponentsInChildren<Text>(true).Select(t => t.text).ToArray();
	}

	[Fact]
	public void ClaimBankedPrestigeWithoutRetiring()
	{
		StartGame();
		SkipTutorials();
		BuyInvestment("investment_default_1");
		Earn("Points", 1300000000);
		Earn("Premium", 60);
		Run(1.5f);

		// MoreDialog is found without opening a page first.
		Tap(Find<MoreDialog>(), "m_retireButton");
		// In this dialog acceptButton claims the banked prestige and keeps the run going;
		// cancelButton is the one that retires.
		Tap(Find<FancyConfirmDialog>(), "acceptButton");
		Run(1.5f);

		Assert.Equal(new BigInteger(50), Resource("Prestige"));
		// Premium drops from 60 to 10, so the claim costs 50 Premium for 50 Prestige.
		Assert.Equal(new BigInteger(10), Resource("Premium"));
		Assert.True(Resource("Points") > 1000000000);
		Assert.Equal(1, InvestmentManager.instance.GetInvestmentAmount("investment_default_1"));
		// The bank is emptied, while Points and the bought investment stay.
		Assert.Equal(new BigInteger(0), RetirementManager.instance.GetPrestigeInBank());
		Assert.DoesNotContain("Log: SoftRestart", Debug.messages);
	}

	[Fact]
	public void TrophyProgressesWithStatsAndPaysItsTierOnce()
	{
		StartGame();
		SkipTutorials();
		Tap(Find<GameNavigationHandler>(), "trophiesButton");
		Player.Step();
		TrophiesGridItem trophy = Object.FindObjectsOfType<TrophiesGridItem>().First(t => t.trophyName.text == "FUNDRAISER");
		// The card starts at tier 0 of 3 with nothing to collect.
		Assert.Equal("0/3", trophy.trophyTier.text);
		Assert.False(trophy.collectButton.interactable);

		Earn("Points", 1000);
		Run(1.5f);
		Assert.Equal("1/3", trophy.trophyTier.text);
		// After the first tier is reached, the card shows the next tier's name.
		Assert.Equal("MONEY MACHINE", trophy.trophyName.text);
		Assert.True(trophy.collectButton.interactable);
		Assert.Equal("5", trophy.collectAmount.text);

		Tap(trophy.collectButton);
		// The second tap must pay nothing, so Premium stays at the single payout of 5.
		Tap(trophy.collectButton);
		Player.Step();
		Assert.Equal(new BigInteger(5), Resource("Premium"));
		Assert.False(trophy.collectButton.interactable);
		// The dialog counts one trophy tier out of 18.
		Assert.Equal("Trophies: 1/18", Find<TrophiesDialog>().trophyCount.text);
	}

	[Fact]
	public void InventoryListsItemsAndOwnedItemsApplyTheirEffects()
	{
		StartGame();
		SkipTutorials();
		BigInteger clickBonus = GameplayStatManager.instance.GetGameplayStatValue("click_bonus");
		Earn("Premium", 30);
		Buy("megaphone");

		Tap(Find<GameNavigationHandler>(), "inventoryButton");
		Player.Step();
		InventoryGridItem[] items = Object.FindObjectsOfType<InventoryGridItem>();
		// All three items are listed, owned or not, each with its count out of a limit of 5.
		Assert.Equal(3, items.Length);
		Assert.Contains("1/5", Texts(items.First(i => i.itemConfig.name == "megaphone")));
		Assert.Contains("0/5", Texts(items.First(i => i.itemConfig.name == "campaign_bus")));
		// One megaphone doubles click_bonus.
		Assert.Equal(clickBonus * 2, GameplayStatManager.instance.GetGameplayStatValue("click_bonus"));

		Restart();
		// The bonus is rebuilt from the saved items after a restart.
		Assert.Equal(clickBonus * 2, GameplayStatManager.instance.GetGameplayStatValue("click_bonus"));

		// an item whose config sets no limit (0) applies its effects for each one held
		ItemManager.instance.GetItemConfig("megaphone").limit = 0;
		Earn("Premium", 30);
		Buy("megaphone");
		// With no limit each megaphone adds the base again: two held give base times 3.
		Assert.Equal(clickBonus * 3, GameplayStatManager.instance.GetGameplayStatValue("click_bonus"));
	}

	[Fact]
	public void AndroidSendsAnAchievementOnceAtItsThreshold()
	{
		StartGame("android");
		SkipTutorials();
		BuyInvestment("investment_default_1");
		Earn("Points", 100);
		// The second purchase, paid for by the 100 Points just earned, reaches the achievement's
		// threshold.
		BuyInvestment("investment_default_1");
		Player.Step();

		Assert.Single(PlatformBindings.unlockedAchievements, id => id == "achievement_pick_a_side");
		// Assert.Single on both the sent ids and the log proves the achievement went out once.
		Assert.Single(Debug.messages, m => m.Contains("Unlocking pick_a_side"));

		// retiring with more prestige than an int holds sends the prestige achievement
		ResourceManager.instance.ModifyResource("Points", new BigInteger("10000000000000000000000000"));
		Run(1);
		Tap(Find<MoreDialog>(), "m_retireButton");
		Player.Step();
		// cancelButton retires, and the achievement is sent by then even with prestige far past an
		// int's range.
		Tap(Find<FancyConfirmDialog>(), "cancelButton");
		Assert.Contains("achievement_social_media_star", PlatformBindings.unlockedAchievements);
	}

	[Fact]
	public void BuyShopItemWithPremium()
	{
		StartGame();
		SkipTutorials();
		Earn("Premium", 50);
		ShopGridItem bus = Buy("campaign_bus");
		// 50 Premium minus the bus's 40 leaves 10.
		Assert.Equal(new BigInteger(10), Resource("Premium"));
		Assert.Equal(1, ItemManager.instance.GetItemCount("campaign_bus"));
		Assert.False(bus.GetComponentInChildren<Button>(true).interactable);

		// With the item at its limit, a tap on the disabled button spends nothing and grants
		// nothing.
		Tap(bus, "m_buyButton");
		Assert.Equal(new BigInteger(10), Resource("Premium"));
		Assert.Equal(1, ItemManager.instance.GetItemCount("campaign_bus"));
	}

	[Theory]
	[InlineData("android", "UNPAID")]
	[InlineData("web", "Purchase failed, not able to finalize purchase")]
	public void StoreRefusesAnIAPBundleAndNothingIsGranted(string platform, string reason)
	{
		StartGame(platform);
		SkipTutorials();
		ShopGridItem bundle = ShopItem("premium_small");
		// Nothing approves this purchase, so the store refuses it.
		Tap(bundle, "m_buyButton");
		// The purchasing flag clears once the purchase has failed.
		RunUntil(() => !bundle.purchasing, "the purchase did not finish");

		Assert.Equal(new BigInteger(0), Resource("Premium"));
		Assert.Equal(0, UserManager.instance.GetCounter("IAPPurchase_premium_small"));
		Assert.False(UserManager.instance.GetFlag("isPayer"));
		// The last purchase record is the finish step with the value FAIL.
		Assert.Equal(("finish", "FAIL"), (AnalyticsServices.purchases.Last().step, AnalyticsServices.purchases.Last().value));
		Assert.Equal(reason, AnalyticsServices.purchases.Last().fields["fail_reason"]);
	}

	[Fact]
	public void WatchAdsStartTheBonusWhichCountsDownAndStacksToItsLimit()
	{
		StartGame();
		SkipTutorials();
		BuyInvestment("investment_default_1");
		Player.Step();
		string lobbyistPay = StatUtil.GetInvestmentBonusStatName("investment_default_1");
		Assert.Equal(new BigInteger(1), GameplayStatManager.instance.GetGameplayStatValue(lobbyistPay));

		AdButton adButton = Find<PointsPanel>().adButton;
		Tap(adButton);
		for (int ad = 1; ad <= 3; ad++)
		{
			FancyConfirmAdDialog offer = Find<FancyConfirmAdDialog>();
			// The offer counts down the views left: 3 before the first ad, then 2 and 1.
			Assert.Contains("(" + (4 - ad) + " views left)", string.Join("|", Texts(offer)));
			Tap(offer, "acceptButton");
			// A different dialog instance appearing marks the end of one ad.
			RunUntil(() => Find<FancyConfirmAdDialog>() != null && Find<FancyConfirmAdDialog>() != offer, "the ad did not play to its end");
		}
		FancyConfirmAdDialog noMore = Find<FancyConfirmAdDialog>();
		Assert.True(noMore.continueButton.gameObject.activeSelf);
		// After three ads the bonus stands at 12h, or at 11h 59m and some seconds once a second
		// has passed.
		Assert.Matches("^Bonus time left: (12h|11h 59m 5\\ds)$", noMore.timerText.text);
		Tap(noMore.continueButton);
		Player.Step();
		Assert.Null(Find<FancyConfirmAdDialog>());
		// The stacked bonus doubles the investment's pay from 1 to 2.
		Assert.Equal(new BigInteger(2), GameplayStatManager.instance.GetGameplayStatValue(lobbyistPay));

		Run(90);
		// After 90 more seconds the remainder is 43,200 minus 90, within 43,108 to 43,112 to allow
		// for rounding of frame time.
		Assert.InRange(Alvedex.AdManager.instance.GetBonusTimeRemaining(), 12 * 3600 - 92, 12 * 3600 - 88);
		Assert.Contains("11h 58m", Texts(adButton));
	}

	[Theory]
	[InlineData("android")]
	[InlineData("iphone")]
	[InlineData("web")]
	public void PaidBundleIsGrantedOnceAndUsedUp(string platform)
	{
		StartGame(platform);
		SkipTutorials();
		ShopGridItem bundle = ShopItem("premium_small");
		// This approves only the next purchase.
		StoreStandIn.approveNextPurchase = true;
		Tap(bundle, "m_buyButton");
		RunUntil(() => !bundle.purchasing, "the purchase did not finish");

		Assert.Equal(new BigInteger(100), Resource("Premium"));
		Assert.Equal(1, UserManager.instance.GetCounter("IAPPurchase_premium_small"));
		Assert.True(UserManager.instance.GetFlag("isPayer"));
		// The purchase is consumed in the store and no paid product is left on the server, so
		// nothing can be granted again.
		Assert.Empty(StoreStandIn.GetUnconsumedPurchases());
		Assert.Empty(PlayFab.PlayFabServer.paidProductIds);

		Run(1);
		Restart();
		Run(1);
		// A relaunch must not grant the bundle a second time.
		Assert.Equal(new BigInteger(100), Resource("Premium"));
	}

	// (Android's recovery is StartTests' hard restart test; on web the paid Kreds item comes back as an unused product.)
	[Fact]
	public void UnverifiedKredsPurchaseIsReportedThenDeliveredAfterTheRestart()
	{
		StartGame("web");
		SkipTutorials();
		StoreStandIn.approveNextPurchase = true;
		// With the server unreachable, the approved Kreds purchase cannot be verified.
		PlayFab.PlayFabServer.reachable = false;
		Tap(ShopItem("premium_small"), "m_buyButton");
		RunUntil(() => Find<ConfirmDialog>() != null, "the failed check was not reported");
		// The server is back before the report is accepted, so the delivery after the restart can
		// reach it.
		PlayFab.PlayFabServer.reachable = true;
		ConfirmDialog report = Find<ConfirmDialog>();
		Assert.Contains("Your purchase could not be verified (Cannot reach the server). The game will restart.", Texts(report));
		Assert.Equal(new BigInteger(0), Resource("Premium"));

		Tap(report, "acceptButton");
		// The paid item is delivered after the hard restart and announced in an AlertDialog.
		RunUntil(() => Debug.messages.Contains("Log: HardRestart") && GameManager.IsReady() && Find<AlertDialog>() != null, "the paid purchase was not delivered after the restart");
		Assert.Contains("Your earlier purchases have been delivered.", Texts(Find<AlertDialog>()));
		Assert.Equal(new BigInteger(100), Resource("Premium"));
		Assert.Empty(StoreStandIn.GetUnconsumedPurchases());
	}

	[Fact]
	public void TrophyTiersReachedTogetherArePaidTogetherAndStayClaimed()
	{
		StartGame();
		SkipTutorials();
		Earn("Points", 1000000000);
		// A billion Points reaches all three tiers of the points trophy together.
		Run(3.5f);
		Tap(Find<GameNavigationHandler>(), "trophiesButton");
		Player.Step();
		TrophiesGridItem trophy = Object.FindObjectsOfType<TrophiesGridItem>().First(t => t.trophyName.text == "CAMPAIGN TYCOON");
		Assert.Equal("3/3", trophy.trophyTier.text);
		// One tap pays the three tiers at once, 40 Premium in all.
		Assert.Equal("40", trophy.collectAmount.text);

		Tap(trophy.collectButton);
		Player.Step();
		Assert.Equal(new BigInteger(40), Resource("Premium"));
		Assert.True(trophy.completedCheckmark.activeSelf);
		Assert.False(trophy.collectButton.gameObject.activeSelf);

		Run(1);
		// The second before the restart lets the claim be saved.
		Restart();
		Run(1.5f);
		Assert.Equal(new BigInteger(40), Resource("Premium"));
		Assert.False(TrophyManager.instance.GetAllTrophyEntries()["points"].HasUnclaimedRewards());
		// All three tiers are counted as claimed after the relaunch, with nothing left to collect.
		Assert.Equal(3, TrophyManager.instance.currTrophies);
	}

	[Fact]
	public void AdBonusPaysDoubleForTheOfflineTimeItCoveredThenEnds()
	{
		StartGame();
		SkipTutorials();
		BuyInvestment("investment_default_1");
		Tap(Find<PointsPanel>().adButton);
		Tap(Find<FancyConfirmAdDialog>(), "acceptButton");
		RunUntil(() => Alvedex.AdManager.instance.IsBonusActive(), "the ad bonus did not start");
		// The six seconds let the started bonus be saved before the clock moves.
		Run(6);

		// The server clock moves 5 hours ahead, as if the player had been away that long.
		PlayFab.PlayFabServer.clockOffsetSeconds = 5 * 3600;
		Restart();
		RunUntil(() => Find<AnnouncementDialog>() != null, "no welcome back after the time away");
		// about 4 h at 2 Points a second, then 1 h at 1 Point a second
		Assert.Matches("32\\.[34]K", string.Join("|", Texts(Find<AnnouncementDialog>())));
		Assert.False(Alvedex.AdManager.instance.IsBonusActive());
		// Once the bonus ends, all 3 stackable ads are available again and the pay goes back to 1.
		Assert.Equal(3, Alvedex.AdManager.instance.NumRemainingStackableAds());
		Assert.Equal(new BigInteger(1), GameplayStatManager.instance.GetGameplayStatValue(StatUtil.GetInvestmentBonusStatName("investment_default_1")));
	}

	[Fact]
	public void ItemsAndTheAdBonusStayInForceThroughRetirement()
	{
		StartGame();
		SkipTutorials();
		BigInteger clickBonus = GameplayStatManager.instance.GetGameplayStatValue("click_bonus");
		Earn("Premium", 30);
		Buy("megaphone");
		Tap(Find<PointsPanel>().adButton);
		Tap(Find<FancyConfirmAdDialog>(), "acceptButton");
		RunUntil(() => Alvedex.AdManager.instance.IsBonusActive(), "the ad bonus did not start");
		// 55 million Points earn 10 Prestige on retiring.
		Earn("Points", 55000000);
		Run(1.5f);

		Tap(Find<MoreDialog>(), "m_retireButton");
		// cancelButton retires, which soft-restarts the game.
		Tap(Find<FancyConfirmDialog>(), "cancelButton");
		RunUntil(() => Debug.messages.Contains("Log: SoftRestart") && GameManager.IsReady(), "the game did not soft-restart");
		// Retiring resets investments, so the test buys one again to read its pay.
		BuyInvestment("investment_default_1");
		Player.Step();

		Assert.Equal(new BigInteger(10), Resource("Prestige"));
		Assert.Equal(clickBonus * 2, GameplayStatManager.instance.GetGameplayStatValue("click_bonus"));
		Assert.True(Alvedex.AdManager.instance.IsBonusActive());
		// 1 Point with 10 Prestige (+20%, whole Points), doubled by the ad bonus
		Assert.Equal(new BigInteger(2), GameplayStatManager.instance.GetGameplayStatValue(StatUtil.GetInvestmentBonusStatName("investment_default_1")));
	}
}
