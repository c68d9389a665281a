using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using BigInteger = Alvedex.BigInteger;

// Core library rules: BigInteger, abbreviation, config loading, localization.
public class CoreTests : IDisposable
{
	public void Dispose()
	{
		Player.Shutdown();
	}

	[Fact]
	public void BigIntegerArithmeticAndComparison()
	{
		BigInteger big = new BigInteger("123456789012345678901234567890");
		Assert.Equal("246913578024691357802469135781", (2 * big + 1).ToString());
		Assert.Equal("123456789012345678901234567889", (big - 1).ToString());
		Assert.Equal("61728394506172839450617283945", (big / 2).ToString());
		Assert.True((-big).IsNegative);
		Assert.True(new BigInteger().IsZero);
		Assert.True(big > 0 && 0 < big && big >= big.Clone() && big <= big.Clone());
		Assert.True(new BigInteger(5) == 5 && (BigInteger)5 != new BigInteger(6L));
		Assert.Equal(12345, BigInteger.ToInt32(new BigInteger(12345)));
		BigInteger sum = new BigInteger(1);
		sum += 2;
		Assert.Equal(new BigInteger(3), sum);
	}

	[Fact]
	public void BigIntegerNull()
	{
		BigInteger none = null;
		Assert.True(none == null);
		Assert.False(new BigInteger(0) == null);
		Assert.True(null != new BigInteger(0));
		Assert.Equal("0", BigIntegerUtil.Abbreviate(none));
	}

	[Fact]
	public void BigIntegerJsonRoundTrip()
	{
		List<BigInteger> list = JsonConvert.DeserializeObject<List<BigInteger>>("[7, \"90000000000000000000000\", null]");
		Assert.Equal(new BigInteger(7), list[0]);
		Assert.Equal("90000000000000000000000", list[1].ToString());
		Assert.Null(list[2]);
		Assert.Equal("[\"7\",\"90000000000000000000000\",null]", JsonConvert.SerializeObject(list));
	}

	[Fact]
	public void MathPowAndSqrt()
	{
		Assert.Equal(new BigInteger(7), MathBigInteger.Sqrt(49));
		Assert.Equal(new BigInteger(6), MathBigInteger.Sqrt(48));
		Assert.Equal(new BigInteger(1000000000000L), MathBigInteger.Sqrt(MathBigInteger.Pow(new BigInteger(1000000000000L), 2)));
		Assert.Equal(new BigInteger(1024), MathBigInteger.Pow(2f, 10));
	}

	[Fact]
	public void AbbreviateNormal()
	{
		Assert.Equal("999", BigIntegerUtil.Abbreviate(999));
		Assert.Equal("1.23K", BigIntegerUtil.Abbreviate(1234));
		Assert.Equal("12.3M", BigIntegerUtil.Abbreviate(12345678, 3, true));
		Assert.Equal("1.5B", BigIntegerUtil.Abbreviate(1500000000, 3, true));
		Assert.Equal("1.50B", BigIntegerUtil.Abbreviate(1500000000, 3));
		Assert.Equal("-1.00T", BigIntegerUtil.Abbreviate(-1000000000000L));
		Assert.Equal("1.00aa", BigIntegerUtil.Abbreviate(new BigInteger("1000000000000000")));
		Assert.Equal("1.00ab", BigIntegerUtil.Abbreviate(new BigInteger("1000000000000000000")));
	}

	[Fact]
	public void AbbreviateScientific()
	{
		UserGameSettingsManager.instance.scientificNotation = true;
		Assert.Equal("1.23e6", BigIntegerUtil.Abbreviate(1234567));
		Assert.Equal("999", BigIntegerUtil.Abbreviate(999));
	}

	[Fact]
	public void CalculatePercent()
	{
		Assert.Equal(25f, BigIntegerUtil.CalculatePercent(1000, 4000, 5));
		Assert.Equal(33.33f, BigIntegerUtil.CalculatePercent(1, 3, 2), 3);
		Assert.True(BigIntegerUtil.CalculatePercent(5000, 4000, 2) >= 100f);
	}

	[Fact]
	public void ConfigLoadsAndMissingConfigIsNull()
	{
		Assert.NotNull(ConfigManager.instance.GetConfig<Dictionary<string, object>>("config", "game"));
		Assert.Null(ConfigManager.instance.GetConfig<Dictionary<string, object>>("config", "no_such_config"));
	}

	[Fact]
	public void EnvironmentValues()
	{
		EnvironmentManager.instance.Initialize();
		Assert.True(EnvironmentManager.instance.initialized);
		Assert.False(EnvironmentManager.instance.GetConfigValue("EnableAssetBundles").AsBool);
		Assert.False(EnvironmentManager.instance.GetConfigValue("playfab")["titleId"] == null);
		Assert.True(EnvironmentManager.instance.GetConfigValue("no_such_key") == null);
	}

	[Fact]
	public void LocalizationWithReplacements()
	{
		LocalizationManager manager = LocalizationManager.instance;
		IEnumerator init = manager.Initialize();
		while (init.MoveNext())
		{
		}
		Assert.Equal("Liberal", manager.GetText("alignment_name_liberal"));
		Assert.Equal("<no_such_key>", manager.GetText("no_such_key"));

		Localization.LoadCSV(new TextAsset("KEY,English,French\ngreet,\"Hello, {{name}}\",\"Bonjour, {{name}}\"\nquote,\"Say \"\"hi\"\"\"\n"), false);
		Localization.LoadCSV(new TextAsset("KEY,English\nextra,Extra\n"), true);
		Assert.Equal(new[] { "English", "French" }, Localization.knownLanguages);
		Assert.True(Localization.Exists("extra") && !Localization.Exists("alignment_name_liberal"));
		Assert.Equal("Say \"hi\"", Localization.Get("quote"));
		Dictionary<string, string> replacements = new Dictionary<string, string> { { "name", "Sam" } };
		Assert.Equal("Hello, Sam", manager.GetText("greet", replacements));
		Localization.language = "French";
		Assert.Equal("Bonjour, Sam", manager.GetText("greet", replacements));
		Assert.Equal("Extra", manager.GetText("extra"));
		Localization.language = "English";
	}

	[Fact]
	public void LeanTweenRunsAndCompletes()
	{
		Player.Boot();
		GameObject target = new GameObject("TweenTarget");
		UnityEngine.Object.DontDestroyOnLoad(target);
		float last = -1f;
		bool done = false;
		LeanTween.value(target, v => last = v, 0f, 1f, 0.5f).setOnComplete(() => done = true);
		Assert.True(Player.RunUntil(() => done, 100));
		Assert.Equal(1f, last);

		bool cancelledDone = false;
		LeanTween.scale(target, Vector3.one * 2f, 0.5f).setOnComplete(() => cancelledDone = true);
		Player.Step(2);
		LeanTween.cancel(target);
		Player.Step(30);
		Assert.False(cancelledDone);
	}
}
