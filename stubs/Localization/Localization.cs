// Stand-in for the UI kit's CSV localization (NGUI's Localization): the localized text table, read
// from a CSV text asset: the first line is "KEY,<language>,..." and each following line is
// "<key>,<text>,...". Text holding a comma, quote or newline is quoted with "...", a quote inside doubled.
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public static class Localization
{
	private static string[] m_languages = new string[0];
	private static Dictionary<string, string[]> m_table = new Dictionary<string, string[]>();
	private static string m_language = "English";

	public static string[] knownLanguages
	{
		get { return m_languages; }
	}

	// The language used by Get; a SystemLanguage name such as "English".
	public static string language
	{
		get { return m_language; }
		set { m_language = value; }
	}

	// Replaces the table with the asset's (every caller passes merge false).
	public static void LoadCSV(TextAsset asset, bool merge)
	{
		if (asset == null)
		{
			Debug.LogError("localization CSV is null.");
			return;
		}

		List<List<string>> rows = ParseCSV(asset.text.TrimStart('\uFEFF'));
		if (rows.Count == 0 || rows[0].Count < 2)
		{
			Debug.LogError("localization CSV has no language header.");
			return;
		}

		Dictionary<string, string[]> table = new Dictionary<string, string[]>();
		for (int i = 1; i < rows.Count; i++)
		{
			List<string> row = rows[i];
			if (row.Count == 0 || string.IsNullOrEmpty(row[0]))
			{
				continue;
			}
			table[row[0]] = row.GetRange(1, row.Count - 1).ToArray();
		}
		m_languages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
		m_table = table;
	}

	public static bool Exists(string key)
	{
		return key != null && m_table.ContainsKey(key);
	}

	// The text for key in the current language (the first language when that one has none), or
	// the key itself when unknown.
	public static string Get(string key)
	{
		string[] texts;
		if (key == null || !m_table.TryGetValue(key, out texts))
		{
			return key;
		}
		int index = System.Array.IndexOf(m_languages, m_language);
		if (index >= 0 && index < texts.Length && !string.IsNullOrEmpty(texts[index]))
		{
			return texts[index];
		}
		return texts.Length > 0 && texts[0] != null ? texts[0] : string.Empty;
	}

	private static List<List<string>> ParseCSV(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		bool lineHasData = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"')
					{
						field.Append('"');
						i++;
					}
					else
					{
						quoted = false;
					}
				}
				else
				{
					field.Append(c);
				}
			}
			else if (c == '"')
			{
				quoted = true;
				lineHasData = true;
			}
			else if (c == ',')
			{
				row.Add(field.ToString());
				field.Length = 0;
				lineHasData = true;
			}
			else if (c == '\n' || c == '\r')
			{
				if (lineHasData || field.Length > 0)
				{
					row.Add(field.ToString());
					rows.Add(row);
				}
				row = new List<string>();
				field.Length = 0;
				lineHasData = false;
			}
			else
			{
				field.Append(c);
				lineHasData = true;
			}
		}
		if (lineHasData || field.Length > 0)
		{
			row.Add(field.ToString());
			rows.Add(row);
		}
		return rows;
	}
}
