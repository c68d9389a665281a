using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;
using Alvedex;

// Reads the fields of a prerequisite/objective entry (a JSON object read as Dictionary<string, object>).
// Keys: "type"; "id" (string); "amount" (int or BigInteger, as a number or a string); "value" (bool,
// default true: the flag target, "at least" for counters/timers, "is disabled" for disabled);
// "date" (Unix seconds, or a UTC date text such as "2017-01-31T00:00:00Z"); "values" (list, e.g. platforms);
// "statType" ("gameplay" or a saved-stat scope); "statName"; "investment" (investment name).
public static class DictParserUtil
{
	public const string KEY_TYPE = "type";
	public const string KEY_ID = "id";
	public const string KEY_AMOUNT = "amount";
	public const string KEY_VALUE = "value";
	public const string KEY_DATE = "date";
	public const string KEY_VALUES = "values";
	public const string KEY_STAT_TYPE = "statType";
	public const string KEY_STAT_NAME = "statName";
	public const string KEY_INVESTMENT = "investment";

	public static string ParseType(Dictionary<string, object> dict)
	{
		return GetString(dict, KEY_TYPE);
	}

	public static string ParseString(Dictionary<string, object> dict)
	{
		return GetString(dict, KEY_ID);
	}

	public static string ParseStatType(Dictionary<string, object> dict)
	{
		return GetString(dict, KEY_STAT_TYPE);
	}

	public static string ParseStatName(Dictionary<string, object> dict)
	{
		return GetString(dict, KEY_STAT_NAME);
	}

	public static string ParseInvestment(Dictionary<string, object> dict)
	{
		return GetString(dict, KEY_INVESTMENT);
	}

	public static int ParseInt(Dictionary<string, object> dict)
	{
		object value = Get(dict, KEY_AMOUNT);
		return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
	}

	// Never null: 0 when the amount is absent.
	public static BigInteger ParseBigInt(Dictionary<string, object> dict)
	{
		return new BigInteger(GetString(dict, KEY_AMOUNT));
	}

	public static bool ParseBool(Dictionary<string, object> dict)
	{
		object value = Get(dict, KEY_VALUE);
		return value == null ? true : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
	}

	public static int ParseDate(Dictionary<string, object> dict)
	{
		object value = Get(dict, KEY_DATE);
		if (value is DateTime)
		{
			return (int)(((DateTime)value).ToUniversalTime() - TimeUtil.GetUnixDateTime()).TotalSeconds;
		}
		return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
	}

	public static List<T> ParseList<T>(Dictionary<string, object> dict)
	{
		object value = Get(dict, KEY_VALUES);
		if (value == null)
		{
			return null;
		}
		List<T> list = new List<T>();
		IEnumerable items = (value is string) ? null : value as IEnumerable;
		if (items == null)
		{
			items = new object[] { value };
		}
		foreach (object item in items)
		{
			object plain = item is JValue ? ((JValue)item).Value : item;
			list.Add(plain is T ? (T)plain : (T)Convert.ChangeType(plain, typeof(T), CultureInfo.InvariantCulture));
		}
		return list;
	}

	// The value under key (a JSON value unwrapped), or null; effects read their options with it too.
	public static object Get(Dictionary<string, object> dict, string key)
	{
		object value;
		if (dict == null || !dict.TryGetValue(key, out value))
		{
			return null;
		}
		JValue jvalue = value as JValue;
		return jvalue != null ? jvalue.Value : value;
	}

	public static string GetString(Dictionary<string, object> dict, string key)
	{
		object value = Get(dict, key);
		return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
	}
}
