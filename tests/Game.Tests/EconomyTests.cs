/*
 * Plays the economy end to end. Each fact starts the game, moves it with GameTest's Tap, Run and
 * RunUntil, and checks both the managers' numbers and the text on screen. Points, Row and
 * Announced read live state: the resource, an investment's grid row and an announcement label.
 * Restart checks what a new start keeps or pays. Moving PlayFabServer.clockOffsetSeconds before a
 * restart makes the game see time spent away.
 */
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using BigInteger = Alvedex.BigInteger;

// Economy: investments earn and are bought from their rows, staffers pay, offline time and
// time warps pay, through the game's own start and UI.
public class EconomyTests : GameTest
{
	private static BigInteger Points()
	{
		return ResourceManager.instance.GetResource("Points");
	}

	private static InvestmentGridItem Row(string investmentName)
	{
		// Single throws unless exactly one row in the scene shows that investment, so a missing
		// row or a listed-twice row fails the test here.
		return Object.FindObjectsOfType<InvestmentGridItem>().Single(row => row.investmentConfig.name == investmentName);
	}

	// The text of the announcement's label that starts with start.
	private static string Announced(string start)
	{
		// Collects the Text of every label in every announcement dialog. Single throws
		// InvalidOperationException when no label, or more than one, starts with start; the time
		// warp test relies on that throw.
		return Object.FindObjectsOfType<AnnouncementDialog>().SelectMany(dialog => dialog.GetComponentsInChildren<Text>()).Select(label => label.text).Single(text => text.StartsWith(start));
	}

	[Fact]
	public void FirstInvestmentBoughtInTheTutorialPaysPointsOverTime()
	{
		StartGame();
		Assert.False(FTUEManager.instance.isBasicFTUEFinished);
		// While the tutorial runs the buy amount button is hidden, so a tap buys exactly one.
		RunUntil(() => !PointsPanel.instance.buyAmountButton.gameObject.activeSelf, "the tutorial keeps the buy amount at 1");
		InvestmentGridItem row = Row("investment_default_1");
		// One costs $4, the starting Points, so the buy below leaves 0.
		Assert.Equal("Buy 1: $4", row.investmentCostLabel.text);
		Assert.True(row.buyButton.interactable);

		Tap(row.buyButton);
		Assert.Equal(new BigInteger(0), Points());
		Assert.Equal(1, InvestmentManager.instance.GetInvestmentAmount("investment_default_1"));

		// 5.5 seconds pay 5 Points, not 5.5. The same 5 has to show on the label and in the stat
		// of Points from investments.
		Run(5.5f);
		Assert.Equal(new BigInteger(5), Points());
		Assert.Equal("$5", PointsPanel.instance.pointsLabel.text);
		Assert.Equal(new BigInteger(5), UserManager.instance.GetSavedStatAllValue("resource_Points_from_investments"));
	}

	[Fact]
	public void StaffersPayPerSecond()
	{
		// A player who has won the first election and saved 25000 Points comes back to the game.
		StartGame();
		SkipTutorials();
		CandidateManager.instance.SelectCandidate(CandidateManager.instance.config.candidates[0]);
		CandidateManager.instance.SetCandidateLevel(1);
		ResourceManager.instance.ModifyResource("Points", 25000);
		// Saving now, and running half a second, stores the level and the 25000 Points before
		// Restart, so the new start loads them.
		SessionManager.instance.SaveUserImmediately();
		Run(0.5f);
		Restart();

		Tap(Object.FindObjectsOfType<UpgradeGridItem>().Single(item => item.upgradeConfig.name == "first_staffer"), "buyButton");
		Assert.Equal(new BigInteger(1), GameplayStatManager.instance.GetGameplayStatValue("staffers"));
		// Only 4 Points are left after the buy, so first_staffer takes the 25000 saved Points.
		Assert.Equal(new BigInteger(4), Points()); // the starting Points; no investment earns
		// staffers pay in whole server seconds: count from the first pay
		RunUntil(() => Points() > 4, "staffers start to pay");
		// Counting starts at the first paid second, so a part second before it does not skew the
		// sum.
		int start = TimeManager.instance.serverTime;
		BigInteger paid = UserManager.instance.GetSavedStatAllValue("resource_Points_from_staffers");
		BigInteger points = Points();

		Run(3.5f);
		// Run(3.5f) covers at least 3 whole server seconds. The expected sum uses the seconds
		// measured here, not 3.5: for example 3 seconds gives points + 6.
		int seconds = TimeManager.instance.serverTime - start;
		Assert.True(seconds >= 3);
		// a staffer pays the tap bonus (2 at the start) a second
		Assert.Equal(points + 2 * seconds, Points());
		Assert.Equal(paid + 2 * seconds, UserManager.instance.GetSavedStatAllValue("resource_Points_from_staffers"));
	}

	[Fact]
	public void BuyAmountsPayTheCostShownAndRankUp()
	{
		StartGame();
		SkipTutorials();
		// 100 million Points pay for every buy amount and then the MAX buy.
		ResourceManager.instance.ModifyResource("Points", 100000000);
		Assert.True(PointsPanel.instance.buyAmountButton.gameObject.activeInHierarchy);
		InvestmentGridItem row = Row("investment_default_1");
		int[] counts = { 1, 10, 25, 100 };
		int owned = 0;
		// Runs five times: x1, x10, x25, x100, then MAX. From the second pass on, one tap on the
		// buy amount button moves to the next amount.
		for (int i = 0; i <= counts.Length; i++)
		{
			if (i > 0)
			{
				Tap(PointsPanel.instance.buyAmountButton);
				Player.Step();
			}
			// At MAX the amount is read from the manager before the buy, because the label shows
			// no number.
			int amount = (i < counts.Length) ? counts[i] : InvestmentManager.instance.GetMaxPurchasableInvestmentAmount("investment_default_1");
			Assert.Equal((i < counts.Length) ? "x" + counts[i] : "MAX", PointsPanel.instance.buyAmountLabel.text);
			// The cost label is read before the buy and then compared with the Points actually
			// spent, abbreviated to 3 digits, so the shown price must be the charge. With one
			// already owned, x10 shows $52.
			string shown = row.investmentCostLabel.text;
			if (i == 1)
			{
				Assert.Equal("Buy 10: $52", shown);
			}
			BigInteger before = Points();
			int rank = InvestmentManager.instance.GetCurrentRank(row.investmentConfig);

			Tap(row.buyButton);
			owned += amount;
			Assert.Equal("Buy " + amount + ": $" + BigIntegerUtil.Abbreviate(before - Points(), 3), shown);
			Assert.Equal(owned, InvestmentManager.instance.GetInvestmentAmount("investment_default_1"));
			int newRank = InvestmentManager.instance.GetCurrentRank(row.investmentConfig);
			Assert.Equal("RANK " + newRank, row.investmentRankLabel.text);
			// A rank-up toast is expected only when this buy raised the rank.
			if (newRank > rank)
			{
				ToasterWindow toaster = Object.FindObjectOfType<ToasterWindow>();
				Assert.True(toaster.gameObject.activeInHierarchy);
				Assert.Equal("Lobby Rank Up!", toaster.titleLabel.text);
				Assert.Equal(InvestmentManager.instance.GetLocalizedRankUpDescription(row.investmentConfig), toaster.descriptionLabel.text);
			}
			Player.Step();
		}
		// 1 + 10 + 25 + 100 + the MAX amount leaves the first investment at rank 4.
		Assert.Equal(4, InvestmentManager.instance.GetCurrentRank(row.investmentConfig));

		BigInteger left = Points();
		// After the MAX buy no more is affordable. The button is off, and a tap anyway spends
		// nothing and buys nothing.
		Assert.False(row.buyButton.interactable);
		Tap(row.buyButton);
		Assert.Equal(left, Points());
		Assert.Equal(owned, InvestmentManager.instance.GetInvestmentAmount("investment_default_1"));

		// The MAX setting is kept across a restart, and one tap from MAX wraps round to a buy
		// amount of 1.
		Run(5.5f);
		Restart();
		Player.Step();
		Assert.Equal("MAX", PointsPanel.instance.buyAmountLabel.text);
		Tap(PointsPanel.instance.buyAmountButton);
		Assert.Equal(1, ResourceManager.instance.buyAmount);
	}

	[Fact]
	public void OfflineEarningsArePaidAndAnnouncedOnTheNextStart()
	{
		StartGame();
		SkipTutorials();
		Tap(Row("investment_default_1").buyButton);
		Run(0.5f);
		// The server clock jumps an hour ahead before the restart, so the new start sees 3600
		// seconds away. One investment pays about one Point a second, and the range allows for the
		// seconds run on either side.
		PlayFabServer.clockOffsetSeconds = 3600;
		Restart();
		RunUntil(() => Object.FindObjectOfType<AnnouncementDialog>() != null, "no welcome-back announcement");
		BigInteger paid = Points();
		Assert.InRange(BigInteger.ToInt32(paid), 3590, 3610);
		// The text opens with the time away, 1:00, and closes with the paid amount in its
		// abbreviated form.
		string text = Announced("Welcome back! While you were away for 1:00:");
		Assert.EndsWith(", your lobbies earned $" + BigIntegerUtil.Abbreviate(paid) + ".", text);
		// it offers the ad bonus, which a tap takes up
		AnnouncementDialog welcome = Object.FindObjectOfType<AnnouncementDialog>();
		// The ad offer turns on some time after the dialog opens. Tapping it opens the ad confirm
		// dialog.
		RunUntil(() => welcome.transform.Find("adMessageContainer").gameObject.activeSelf, "the welcome back offers the ad bonus");
		Assert.Equal("Watch a video for 2x lobby income!", Announced("Watch a video"));
		Tap(welcome, "adMessageContainer");
		Player.Step();
		Assert.NotNull(Object.FindObjectOfType<FancyConfirmAdDialog>());
	}

	[Fact]
	public void TimeWarpPaysItsPeriod()
	{
		StartGame();
		SkipTutorials();
		Tap(Row("investment_default_1").buyButton);
		// 20 Premium pays for the warp: Premium is 0 after the buy.
		ResourceManager.instance.ModifyResource("Premium", 20);
		ShopGridItem warp = Object.FindObjectsOfType<ShopGridItem>().Single(item => item.shopItemConfig.name == "time_warp_1h");
		RunUntil(() => warp.transform.Find("m_buyButton").GetComponent<Button>().interactable, "the time warp can be bought");
		BigInteger before = Points();

		Tap(warp, "m_buyButton");
		// The one-hour warp pays an hour of income at once. One investment gives 3600 Points,
		// which the message shows as $3.60K.
		Assert.Equal(before + 3600, Points());
		Assert.Equal(new BigInteger(0), ResourceManager.instance.GetResource("Premium"));
		Assert.Equal("Time warp! 1:00:00 passed in an instant, and your lobbies earned $3.60K.", Announced("Time warp!"));
		// no ad offer on screen here
		Run(2);
		// Announced throws because no label starts with "Watch a video", which proves no ad offer
		// is on screen.
		Assert.Throws<System.InvalidOperationException>(() => Announced("Watch a video"));
	}
}
