using System;
using System.Globalization;
using Alvedex;

// Display helpers for BigInteger.
public static class BigIntegerUtil
{
	private static readonly string[] SUFFIXES = { "", "K", "M", "B", "T" };

	// Short text for a number: "999", "1.23K", "45.6M", "789B", "1.00T", then "aa", "ab", ... for
	// every further power of 1000. With the user's scientific notation setting: "1.23e6".
	// digits = significant digits shown; trimZeros drops trailing zeros after the point ("1.5M").
	public static string Abbreviate(BigInteger value, int digits = 3, bool trimZeros = false)
	{
		if (value == null)
		{
			return "0";
		}
		System.Numerics.BigInteger number = System.Numerics.BigInteger.Abs(value.value);
		string sign = value.IsNegative ? "-" : "";
		if (number < 1000)
		{
			return sign + number.ToString(CultureInfo.InvariantCulture);
		}
		digits = Math.Max(digits, 1);

		// Keep the leading digits, truncating (never rounding up past what was reached).
		string text = number.ToString(CultureInfo.InvariantCulture);
		int exponent = text.Length - 1;
		UserGameSettingsManager settings = UserGameSettingsManager.instance;
		if (settings != null && settings.scientificNotation)
		{
			return sign + Mantissa(text, 1, digits, trimZeros) + "e" + exponent;
		}

		int group = exponent / 3;
		int wholeDigits = exponent % 3 + 1;
		return sign + Mantissa(text, wholeDigits, Math.Max(digits, wholeDigits), trimZeros) + GetSuffix(group);
	}

	// The first 'digits' digits of text with a point after 'wholeDigits'.
	private static string Mantissa(string text, int wholeDigits, int digits, bool trimZeros)
	{
		string shown = text.Length >= digits ? text.Substring(0, digits) : text.PadRight(digits, '0');
		string whole = shown.Substring(0, wholeDigits);
		string fraction = shown.Substring(wholeDigits);
		if (trimZeros)
		{
			fraction = fraction.TrimEnd('0');
		}
		return fraction.Length > 0 ? whole + "." + fraction : whole;
	}

	// K, M, B, T for 10^3..10^12; then aa (10^15), ab, ..., az, ba, ...
	private static string GetSuffix(int group)
	{
		if (group < SUFFIXES.Length)
		{
			return SUFFIXES[group];
		}
		int index = group - SUFFIXES.Length;
		string suffix = "";
		int letters = 2;
		int count = 26 * 26;
		while (index >= count)
		{
			index -= count;
			letters++;
			count *= 26;
		}
		for (int i = 0; i < letters; i++)
		{
			suffix = (char)('a' + index % 26) + suffix;
			index /= 26;
		}
		return suffix;
	}

	// part as a percentage of whole (0-100 and beyond), truncated to 'decimals' decimal places.
	public static float CalculatePercent(BigInteger part, BigInteger whole, int decimals)
	{
		if (whole == null || whole.IsZero)
		{
			return 100f;
		}
		System.Numerics.BigInteger scale = System.Numerics.BigInteger.Pow(10, Math.Max(decimals, 0));
		System.Numerics.BigInteger scaled = (part == null ? System.Numerics.BigInteger.Zero : part.value) * 100 * scale / whole.value;
		return (float)((double)scaled / (double)scale);
	}
}
