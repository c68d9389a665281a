/*
 * Xunit facts in two groups. The first group checks the core library directly, without starting
 * the game: BigInteger maths and JSON, abbreviation, config lookup and localization. The second
 * group first calls GameTest's StartGame, then reads or changes the live managers, and some facts
 * call Restart to see what is kept. Every prerequisite check goes through Met, which turns a
 * single-quoted JSON list into the dictionaries PrerequisiteHelper.CheckPrerequisites reads.
 * Refused input is checked by the exact text of the entry it leaves in Debug.messages.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alvedex;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using BigInteger = Alvedex.BigInteger;

// Core library rules: BigInteger, abbreviation, config loading, localization; and, in the running game,
// LocalStorage, PrerequisiteHelper and RewardHelper (TimeScaleManager: UITests' announcement test).
public class CoreTests : GameTest
{

	// Arithmetic and order on numbers past 64 bits; null is "no value", not zero, to ==; roots are floored.
	[Fact]
	public void BigIntegerArithmeticComparisonAndRoots()
	{
		// A 30-digit value, far past the range of long, so every operation below has to use
		// BigInteger's own arithmetic.
		BigInteger big = new BigInteger("123456789012345678901234567890");
		// 2 * big gives ...780, and + 1 gives ...781. Both steps put an int on one side of the
		// operator, so int operands have to convert on either side.
		Assert.Equal("246913578024691357802469135781", (2 * big + 1).ToString());
		Assert.Equal("123456789012345678901234567889", (big - 1).ToString());
		// The value ends in 0 and is even, so halving it is exact: ...890 / 2 = ...945.
		Assert.Equal("61728394506172839450617283945", (big / 2).ToString());
		Assert.True((-big).IsNegative);
		// Clone gives a second number of equal value, so >= and <= have to hold both ways for
		// equal values, and the int 0 can stand on either side of > and <.
		Assert.True(big > 0 && 0 < big && big >= big.Clone() && big <= big.Clone());
		Assert.True(new BigInteger(5) == 5 && (BigInteger)5 != new BigInteger(6L));

		// An unset variable equals null, but a zero value never does, with null on either side of
		// the operator.
		BigInteger none = null;
		Assert.True(none == null);
		Assert.False(new BigInteger(0) == null);
		Assert.True(null != new BigInteger(0));

		// Sqrt(48) is about 6.93 and comes back as 6. The second check squares 10^12 into 10^24,
		// past long, and expects the exact root back.
		Assert.Equal(new BigInteger(6), MathBigInteger.Sqrt(48));
		Assert.Equal(new BigInteger(1000000000000L), MathBigInteger.Sqrt(MathBigInteger.Pow(new BigInteger(1000000000000L), 2)));
		// The float base 2 raised to 10 has to come back as the whole BigInteger 1024.
		Assert.Equal(new BigInteger(1024), MathBigInteger.Pow(2f, 10));
	}

	[Fact]
	public void BigIntegerJsonRoundTrip()
	{
		// JSON numbers and JSON strings both read into BigInteger, and JSON null gives a null
		// element.
		List<BigInteger> list = JsonConvert.DeserializeObject<List<BigInteger>>("[7, \"90000000000000000000000\", null]");
		Assert.Equal(new BigInteger(7), list[0]);
		Assert.Equal("90000000000000000000000", list[1].ToString());
		Assert.Null(list[2]);
		// Writing puts every value out as a quoted string (7 becomes "7"), and a null element
		// stays null.
		Assert.Equal("[\"7\",\"90000000000000000000000\",null]", JsonConvert.SerializeObject(list));
	}

	// (Scientific notation is the settings dialog's test in UITests.)
	[Fact]
	public void AbbreviateAndPercent()
	{
		// Values below 1000 print in full. 1,500,000,000 prints as 1.50B, with two decimals by
		// default.
		Assert.Equal("999", BigIntegerUtil.Abbreviate(999));
		Assert.Equal("1.50B", BigIntegerUtil.Abbreviate(1500000000));
		// With the extra arguments 3 and true, the trailing zero goes: 1.50B becomes 1.5B.
		Assert.Equal("1.5B", BigIntegerUtil.Abbreviate(1500000000, 3, true));
		// The minus sign stays in front of the abbreviated value.
		Assert.Equal("-1.00T", BigIntegerUtil.Abbreviate(new BigInteger(-1000000000000L)));
		// 10^18 takes the two-letter suffix ab, and null prints as "0" instead of failing.
		Assert.Equal("1.00ab", BigIntegerUtil.Abbreviate(new BigInteger("1000000000000000000")));
		Assert.Equal("0", BigIntegerUtil.Abbreviate(null));
		// The assert rounds both sides to three places. The result must therefore be 33.33
		// exactly: 33.333 would not match.
		Assert.Equal(33.33f, BigIntegerUtil.CalculatePercent(1, 3, 2), 3);
	}

	[Fact]
	public void ConfigLoadsAndMissingConfigIsNull()
	{
		// prestigeGainRate is read from config/game and is 1,000,000 in the game's data.
		Assert.Equal(new BigInteger(1000000), ConfigManager.instance.GetConfig<GameConfig>("config", "game").prestigeGainRate);
		// An unknown name gives null and logs an error; the test relies on it not throwing.
		Assert.Null(ConfigManager.instance.GetConfig<GameConfig>("config", "no_such_config"));
		Assert.Contains("Error: config config/no_such_config not found.", Debug.messages);
	}

	[Fact]
	public void LocalizationWithReplacements()
	{
		LocalizationManager manager = LocalizationManager.instance;
		// Initialize is an enumerator. The empty loop steps it to the end by hand, so the text is
		// loaded before the first GetText.
		IEnumerator init = manager.Initialize();
		while (init.MoveNext())
		{
		}
		Assert.Equal("Liberal", manager.GetText("alignment_name_liberal"));
		// A key with no text comes back wrapped in angle brackets, not null or empty.
		Assert.Equal("<no_such_key>", manager.GetText("no_such_key"));

		// After LoadCSV the known languages are the header's columns and the earlier key is gone,
		// so the call replaces the loaded table. Quoted fields keep their commas, and a doubled
		// quote reads as one quote mark.
		Localization.LoadCSV(new TextAsset("KEY,English,French\ngreet,\"Hello, {{name}}\",\"Bonjour, {{name}}\"\nquote,\"Say \"\"hi\"\"\"\n"), false);
		Assert.Equal(new[] { "English", "French" }, Localization.knownLanguages);
		Assert.False(Localization.Exists("alignment_name_liberal"));
		Assert.Equal("Say \"hi\"", Localization.Get("quote"));
		Dictionary<string, string> replacements = new Dictionary<string, string> { { "name", "Sam" } };
		// {{name}} in the text is filled from the replacements dictionary by its key.
		Assert.Equal("Hello, Sam", manager.GetText("greet", replacements));
		// The language is static state. Switching it makes GetText read the French column, and the
		// last line sets English back so later tests start from English.
		Localization.language = "French";
		Assert.Equal("Bonjour, Sam", manager.GetText("greet", replacements));
		Localization.language = "English";
	}

	// Settings kept with LocalStorage survive closing the game: the FPS counter setting GameManager reads at start.
	[Fact]
	public void LocalStorageIsKeptAcrossARestart()
	{
		StartGame();
		// On a first start GameManager has no FPSCounter.
		Assert.Null(GameManager.instance.GetComponent<Alvedex.FPSCounter>());
		LocalStorage.Set(LocalStorageConstants.FPS_COUNTER, true);
		// The key is written as the int 2 and later read with Get and a false default. The test
		// expects true, so a stored nonzero int reads back as true.
		LocalStorage.SetInt("count", 2);

		Restart();
		Assert.NotNull(GameManager.instance.GetComponent<Alvedex.FPSCounter>());
		Assert.True(LocalStorage.Get("count", false));
		// A key that was never set returns the default the caller passes.
		Assert.True(LocalStorage.Get("missing", true));

		// DeleteAll also clears the FPS setting, so the counter is gone again after the next
		// restart.
		LocalStorage.DeleteAll();
		Restart();
		Assert.Null(GameManager.instance.GetComponent<Alvedex.FPSCounter>());
	}

	private static bool Met(string prereqsJson)
	{
		// Single quotes are turned into double quotes so the tests can write JSON inside C#
		// strings without escaping. The whole list is checked in one CheckPrerequisites call.
		return PrerequisiteHelper.CheckPrerequisites(JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(prereqsJson.Replace('\'', '"')));
	}

	// Each prerequisite type the configs use, against the running game's state as the player changes it.
	[Fact]
	public void PrerequisitesFollowTheGame()
	{
		StartGame();
		SkipTutorials();
		// A disabled prerequisite fails when its value is true and passes when it is false.
		Assert.False(Met("[{'type':'disabled','value':true}]"));
		Assert.True(Met("[{'type':'disabled','value':false}]"));

		// 100000 Points pay for ten of the first investment. Before the buy, an amount of 10
		// fails.
		ResourceManager.instance.ModifyResource("Points", new BigInteger(100000));
		Assert.False(Met("[{'type':'investmentAmount','investment':'investment_default_1','amount':10}]"));
		Assert.True(InvestmentManager.instance.PurchaseInvestment("investment_default_1", 10));
		// With ten owned, amount 10 passes and amount 11 fails.
		Assert.True(Met("[{'type':'investmentAmount','investment':'investment_default_1','amount':10}]"));
		Assert.False(Met("[{'type':'investmentAmount','investment':'investment_default_1','amount':11}]"));

		Assert.False(Met("[{'type':'hasUpgrade','id':'campaign_buttons'}]"));
		Assert.True(UpgradeManager.instance.PurchaseUpgrade("campaign_buttons"));
		Assert.True(Met("[{'type':'hasUpgrade','id':'campaign_buttons'}]"));

		// 'any' alignment fails while no candidate is chosen.
		Assert.False(Met("[{'type':'hasAlignment','id':'any'}]"));
		CandidateManager.instance.SelectCandidate(CandidateManager.instance.config.candidates.First(c => c.name == "liberal_female"));
		// After liberal_female is picked, the alignment checks 'any' and 'liberal' pass together
		// with the gender check 'female' in one list.
		Assert.True(Met("[{'type':'hasAlignment','id':'any'},{'type':'hasAlignment','id':'liberal'},{'type':'candidateGender','id':'female'}]"));
		Assert.False(Met("[{'type':'hasAlignment','id':'conservative'}]"));
		Assert.False(Met("[{'type':'candidateGender','id':'male'}]"));
		// The level is read from the game, so this pair checks "at the current level" and "one
		// above" whatever level the start leaves.
		int level = CandidateManager.instance.GetCandidateLevel();
		Assert.True(Met("[{'type':'candidateLevel','amount':" + level + "}]"));
		Assert.False(Met("[{'type':'candidateLevel','amount':" + (level + 1) + "}]"));

		// The 10 Prestige only count for endorsements after ComputeTotalPoints. Raising the first
		// labor_unions skill then puts its amount at 1.
		ResourceManager.instance.ModifyResource("Prestige", new BigInteger(10));
		EndorsementManager.instance.ComputeTotalPoints();
		Assert.False(Met("[{'type':'endorsementAmount','id':'labor_unions','amount':1}]"));
		Assert.True(EndorsementManager.instance.SkillUpEndorsementSkill(EndorsementManager.instance.GetEndorsementItemConfig("labor_unions").skills[0]));
		Assert.True(Met("[{'type':'endorsementAmount','id':'labor_unions','amount':1}]"));
		Assert.False(Met("[{'type':'endorsementAmount','id':'labor_unions','amount':2}]"));

		// An unknown type fails the check and logs an error naming the type.
		Assert.False(Met("[{'type':'no_such_type'}]"));
		Assert.Contains("Error: Unknown prerequisite type no_such_type", Debug.messages);
	}

	// Rewards without a valid amount are refused; an item reward without a count gives one. (The valid rewards
	// of each type are paid in the trophy, shop, time warp and banked Prestige tests.)
	[Fact]
	public void InvalidRewardsAreRefused()
	{
		StartGame();
		SkipTutorials();
		// The rewards are, in order: a negative resource amount, an item count of 0, a time warp
		// with no period, and an item with no count. Only the last one pays.
		RewardHelper.ApplyRewards(JsonConvert.DeserializeObject<List<RewardConfig>>(@"[
			{ 'type': 'Resource', 'parameters': { 'resourceType': 'Premium', 'resourceAmount': '-5' } },
			{ 'type': 'Item', 'parameters': { 'name': 'megaphone', 'count': 0 } },
			{ 'type': 'TimeWarp', 'parameters': {} },
			{ 'type': 'Item', 'parameters': { 'name': 'campaign_bus' } }]"));
		// The -5 Premium was refused, so Premium stays at 0 rather than going negative.
		Assert.Equal(new BigInteger(0), ResourceManager.instance.GetResource("Premium"));
		Assert.Contains("Warning: Invalid Item count 0", Debug.messages);
		Assert.Equal(1, ItemManager.instance.GetItemCount("campaign_bus"));
		Assert.Contains("Warning: Invalid TimeWarp period 0", Debug.messages);
	}

	// Resource rewards of one type are summed (a purchase's analytics), and a summary shows each item reward's count.
	[Fact]
	public void RewardsOfOneResourceAreSummedAndSummariesShowItemCounts()
	{
		List<RewardConfig> rewards = JsonConvert.DeserializeObject<List<RewardConfig>>(@"[
			{ 'type': 'Resource', 'parameters': { 'resourceType': 'Premium', 'resourceAmount': '100' } },
			{ 'type': 'Resource', 'parameters': { 'resourceType': 'Premium', 'resourceAmount': '50' } },
			{ 'type': 'Item', 'parameters': { 'name': 'megaphone', 'count': 3 } }]");
		// The two Premium rewards add up to 100 + 50 = 150 under one key. SummarizeRewards instead
		// keeps each reward as its own "+amount name" part, in list order, joined with ", ".
		Assert.Equal(new BigInteger(150), RewardHelper.GetAllResourceRewardAmounts(rewards)["Premium"]);
		Assert.Equal("+100 Premium, +50 Premium, +3 megaphone", RewardHelper.SummarizeRewards(rewards));
	}
}
