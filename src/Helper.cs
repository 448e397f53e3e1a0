using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public class Helper
{
	// A language escape is a localization key in braces, e.g. "{Building_In_Complete}"; format
	// slots such as "{0}" do not start with a letter and stay as they are.
	static readonly Regex mLngEscape = new Regex(@"\{([A-Za-z_][A-Za-z0-9_.]*)\}");

	/// <summary>
	/// Replaces each language escape in text by Localization.Get of its key. Null stays null.
	/// </summary>
	public static string EscapLng(string text)
	{
		if (string.IsNullOrEmpty(text)) return text;
		return mLngEscape.Replace(text, m => Localization.Get(m.Groups[1].Value));
	}

	/// <summary>
	/// Remaining time as at most maxNum units from the largest non-zero one, e.g. 3725 s and 2
	/// give "1h 2m", 59 s gives "59s".
	/// </summary>
	public static string GetRemainTimeStr(long seconds, int maxNum)
	{
		long[] values = { seconds / 86400, seconds / 3600 % 24, seconds / 60 % 60, seconds % 60 };
		string[] units = { "d", "h", "m", "s" };
		int i = 0;
		while (i < 3 && values[i] == 0) i++;
		string text = string.Empty;
		for (int n = 0; i < 4 && n < maxNum; i++, n++) {
			text += (text.Length > 0 ? " " : string.Empty) + values[i] + units[i];
		}
		return text;
	}

	/// <summary>
	/// RFC 1123 time text ("Thu, 01 Jan 1970 00:00:00 GMT") to seconds since 1970 UTC. Throws on
	/// other text.
	/// </summary>
	public static double GMTTimetoUNIX(string gmt)
	{
		return DateTimeOffset.ParseExact(gmt, "r", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal).ToUnixTimeSeconds();
	}

	/// <summary>
	/// Depth-first search of parent's descendants (not parent itself); null when none has that name.
	/// </summary>
	public static Transform FindChildRecursivelyByName(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; ++i) {
			Transform child = parent.GetChild(i);
			if (child.name == name) return child;
			child = FindChildRecursivelyByName(child, name);
			if (child != null) return child;
		}
		return null;
	}
}
