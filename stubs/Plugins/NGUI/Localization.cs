// Stand-in for NGUI 3.7 (Localization): the key/value table read from NGUI's CSV format, one column per language.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
	static string[] mLanguages = new string[0];
	static string mLanguage;
	static int mIndex = -1;

	public static string[] knownLanguages { get { LoadDefault(); return mLanguages; } }

	// As NGUI does, an empty table is first filled from the "Localization" text asset in Resources.
	static void LoadDefault()
	{
		if (mLanguages.Length == 0) LoadCSV(Resources.Load("Localization") as TextAsset);
	}

	// Setting an empty name forgets the table and the saved choice; a name the table lacks selects its first language.
	public static string language
	{
		get { return mLanguage; }
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				mLanguage = null;
				mIndex = -1;
				mDictionary.Clear();
				mLanguages = new string[0];
				PlayerPrefs.DeleteKey("Language");
				return;
			}
			mLanguage = value;
			LoadDefault();
			Select();
		}
	}

	static void Select()
	{
		if (mLanguages.Length == 0) return;
		mIndex = Math.Max(0, Array.IndexOf(mLanguages, mLanguage));
		mLanguage = mLanguages[mIndex];
		PlayerPrefs.SetString("Language", mLanguage);
	}

	public static bool LoadCSV(TextAsset asset)
	{
		if (asset == null) return false;
		List<List<string>> rows = ReadCSV(asset.text);
		if (rows.Count == 0 || rows[0].Count < 2) return false;
		mDictionary.Clear();
		mLanguages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
		for (int r = 1; r < rows.Count; r++)
		{
			List<string> row = rows[r];
			if (row.Count < 2 || string.IsNullOrEmpty(row[0])) continue;
			string[] vals = new string[mLanguages.Length];
			for (int i = 0; i < vals.Length && i + 1 < row.Count; i++) vals[i] = row[i + 1];
			mDictionary[row[0]] = vals;
		}
		if (string.IsNullOrEmpty(mLanguage)) mLanguage = PlayerPrefs.GetString("Language", mLanguages[0]);
		Select();
		return true;
	}

	// The value in the current language (the first language's when that cell is empty), else the key itself.
	public static string Get(string key)
	{
		string[] vals;
		LoadDefault();
		if (key == null || mIndex < 0 || !mDictionary.TryGetValue(key, out vals)) return key;
		string s = mIndex < vals.Length ? vals[mIndex] : null;
		if (string.IsNullOrEmpty(s)) s = vals[0];
		return s ?? key;
	}

	// Rows of comma-separated fields; a quoted field may hold commas, doubled quotes and line breaks; "\n" means a line break.
	static List<List<string>> ReadCSV(string text)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var field = new StringBuilder();
		bool quoted = false, any = false;
		text = (text ?? "").TrimStart('\uFEFF');
		void EndField() { row.Add(field.ToString().Replace("\\n", "\n")); field.Length = 0; }
		void EndRow()
		{
			EndField();
			if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
			row = new List<string>();
		}
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
					else quoted = false;
				}
				else if (c != '\r') field.Append(c);
				continue;
			}
			any = true;
			if (c == '"') quoted = true;
			else if (c == ',') EndField();
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
				EndRow();
				any = false;
			}
			else field.Append(c);
		}
		if (any || field.Length > 0 || row.Count > 0) EndRow();
		return rows;
	}
}
