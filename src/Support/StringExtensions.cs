using System;

namespace PrivoDex.Support
{
	/// <summary>
	/// Extensions to the string class type.
	/// </summary>
	internal static class StringExtensions
	{
		/// <summary>
		/// A function to test whether a character at an index should be considered part of a class.
		/// </summary>
		/// <returns><c>true</c>, if character is considered part of the class, <c>false</c> otherwise.</returns>
		/// <param name="s">The string.</param>
		/// <param name="index">The character index.</param>
		public delegate bool CharClassification(string s, int index);

		/// <summary>
		/// Counts the number of characters a string has that are part of a specified character class.
		/// </summary>
		/// <returns>The character length of the character class.</returns>
		/// <param name="s">The string to test.</param>
		/// <param name="charSet">The character set that defines the class.</param>
		/// <param name="startIndex">The index that begins the range to test.</param>
		/// <param name="maxLength">The maximum number of characters to count.</param>
		public static int SpanLength(this string s, string charSet, int startIndex, int maxLength = int.MaxValue)
		{
			// The length is clamped to the rest of the string. For example, a length 10 string,
			// start 7 and the default max count at most 3 characters. A start past the end gives a
			// negative max, and the count is then 0.
			maxLength = Math.Min(maxLength, s.Length - startIndex);
			int maxIndex = startIndex + maxLength;
			int index = startIndex;
			for ( ; (index < maxIndex) && (charSet.IndexOf(s[index]) != -1); index++)
			{
			}
			return index - startIndex;
		}

		/// <summary>
		/// Counts the number of characters a string has that are not part of a specified character class.
		/// </summary>
		/// <returns>The character length on the non-character class.</returns>
		/// <param name="s">The string to test.</param>
		/// <param name="charSet">The character set that defines the class.</param>
		/// <param name="startIndex">The index that begins the range to test.</param>
		/// <param name="maxLength">The maximum number of characters to count.</param>
		public static int ContraSpanLength(this string s, string charSet, int startIndex, int maxLength = int.MaxValue)
		{
			// Mirrors SpanLength but stops at the first character that is in the set, such as the
			// first line separator.
			maxLength = Math.Min(maxLength, s.Length - startIndex);
			int maxIndex = startIndex + maxLength;
			int index = startIndex;
			for ( ; (index < maxIndex) && (charSet.IndexOf(s[index]) == -1); index++)
			{
			}
			return index - startIndex;
		}
	}
}
