/*
 * String helpers for splitting camel case, searching with optional case sensitivity, truncating,
 * and replacing a single occurrence.
 */
using System;
using System.Text.RegularExpressions;

public static class StringExtensions
{
	public static string SplitCamelCase(this string str)
	{
		// The first pass splits an acronym from the word after it, so XMLFile becomes XML File.
		// The second pass splits after a lowercase letter, so fooBar becomes foo Bar.
		return Regex.Replace(Regex.Replace(str, @"(\P{Ll})(\P{Ll}\p{Ll})", "$1 $2"), @"(\p{Ll})(\P{Ll})", "$1 $2");
	}

	public static bool Contains (this String source, String toCheck, bool isCaseSensitive)
	{
		return source.IndexOf (toCheck, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0;
	}

	public static string Truncate(this string original, int length)
	{
		return original.Length <= length ? original : original.Substring(0, length);
	}

	// Like Python's string.replace(old, new, 1)
	public static string ReplaceFirstOccurrence(this string str, string find, string replace)
	{
		int pos = str.IndexOf(find);

		if (pos < 0)
			return str;

		string result = str
			.Remove(pos, find.Length)
			.Insert(pos, replace);

		return result;
	}
}
