// Stand-in for NGUI's Localization: reads the text asset "Localization" (CSV: KEY then one column per
// language) and answers the text of a key in the selected language; a key with no text answers itself.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> mDictionary;
	static string[] mLanguages;
	static string mLanguage;
	static int mColumn = -1;

	public static Dictionary<string, string[]> dictionary { get { Load(); return mDictionary; } }

	/// <summary>
	/// Here the chosen language is neither saved to nor read from PlayerPrefs, and no OnLocalize
	/// message reaches the labels when it changes, unlike NGUI, which remembers the choice and
	/// tells its localized widgets to refresh.
	/// </summary>
	public static string language
	{
		get { Load(); return mLanguage; }
		set { Load(); mLanguage = value; mColumn = Array.IndexOf(mLanguages, value); }
	}

	public static string Get(string key) { return Get(key, false); }

	public static string Get(string key, bool warnIfMissing)
	{
		Load();
		string[] vals;
		if (key != null && mColumn >= 0 && mDictionary.TryGetValue(key, out vals) && mColumn < vals.Length && !string.IsNullOrEmpty(vals[mColumn]))
			return vals[mColumn];
		if (warnIfMissing) Debug.LogWarning("Localization key not found: '" + key + "' for language " + mLanguage);
		return key;
	}

	static void Load()
	{
		if (mDictionary != null) return;
		mDictionary = new Dictionary<string, string[]>();
		mLanguages = new string[0];
		TextAsset asset = Resources.Load("Localization") as TextAsset;
		List<List<string>> rows = asset != null ? ReadCsv(asset.text.TrimStart((char)0xFEFF)) : new List<List<string>>();
		if (rows.Count > 0)
		{
			mLanguages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
			for (int i = 1; i < rows.Count; i++)
			{
				List<string> row = rows[i];
				if (string.IsNullOrEmpty(row[0])) continue;
				string[] vals = new string[mLanguages.Length];
				for (int c = 0; c < vals.Length && c + 1 < row.Count; c++) vals[c] = row[c + 1];
				mDictionary[row[0]] = vals;
			}
		}
		mLanguage = mLanguages.Length > 0 ? mLanguages[0] : "";
		mColumn = mLanguages.Length > 0 ? 0 : -1;
	}

	// Rows of fields; a quoted field may hold commas, newlines and doubled quotes.
	static List<List<string>> ReadCsv(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; i++)
		{
			char ch = text[i];
			if (quoted)
			{
				if (ch != '"') field.Append(ch);
				else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
				else quoted = false;
			}
			else if (ch == '"') quoted = true;
			else if (ch == ',') { row.Add(field.ToString()); field.Length = 0; }
			else if (ch == '\n' || ch == '\r')
			{
				if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
				row.Add(field.ToString()); field.Length = 0;
				if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
				row = new List<string>();
			}
			else field.Append(ch);
		}
		row.Add(field.ToString());
		if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
		return rows;
	}
}
