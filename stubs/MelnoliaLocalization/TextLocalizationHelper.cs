// Replacement for the maker's MelnoliaLocalization library, which cannot be had: only what the
// scripts call, written from its callers, plus the registration that fills its string table.
using System;
using System.Collections.Generic;
using System.Text;

namespace MelnoliaLocalization
{
	public static class TextLocalizationHelper
	{
		private static readonly Dictionary<string, string> s_Strings = new Dictionary<string, string>();

		/// <summary>
		/// Registers, or replaces, the localized string of a key.
		/// </summary>
		public static void RegisterString(string key, string text)
		{
			s_Strings[key] = text;
		}

		/// <summary>
		/// Returns the text of the range, clamped to the end of the text, with every {KEY} replaced
		/// by the string registered for KEY; an unknown key stays as written.
		/// </summary>
		public static string ExpandLocPlaceholders(string text, int startIndex, int maxLength)
		{
			int length = Math.Max(0, Math.Min(maxLength, text.Length - startIndex));
			string range = text.Substring(startIndex, length);
			StringBuilder result = new StringBuilder(range.Length);
			int index = 0;
			while (index < range.Length)
			{
				int open = range.IndexOf('{', index);
				int close = open < 0 ? -1 : range.IndexOf('}', open + 1);
				if (close < 0)
					break;
				string key = range.Substring(open + 1, close - open - 1);
				string value;
				result.Append(range, index, open - index);
				result.Append(s_Strings.TryGetValue(key, out value) ? value : range.Substring(open, close - open + 1));
				index = close + 1;
			}
			return result.Append(range, index, range.Length - index).ToString();
		}
	}
}
