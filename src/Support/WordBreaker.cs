using System;
using System.Collections.Generic;
using System.Text;

namespace PrivoDex.Support
{
	/// <summary>
	/// Word-breaker algorithm.
	/// </summary>
	/// <remarks>
	/// Word-breaker algorithm that splits given text into lines of maximum width.
	/// </remarks>
	internal class WordBreaker
	{
		/// <summary>
		/// Only space and tab are break points; newlines are expected to be split out before
		/// wrapping.
		/// </summary>
		private static string k_whitespaceString = " \t";
		private ITextWidth m_textWidth;

		/// <summary>
		/// Initializes a new instance of the <see cref="WordBreaker"/> class.
		/// </summary>
		public WordBreaker(ITextWidth textWidth)
		{
			m_textWidth = textWidth;
		}

		/// <summary>
		/// Breaks the string into lines that fit maxWidth wide.
		/// </summary>
		/// <returns>The lines of text as a list of substring parameters.</returns>
		/// <param name="s">The given string.</param>
		/// <param name="maxWidth">The given maximum width.</param>
		public List<SubstringParameters> BreakIntoLines(string s, float maxWidth)
		{
			int resultLength;
			return InternalBreakIntoSubstringParameters(s, maxWidth, out resultLength);
		}

		/// <summary>
		/// Breaks the string into lines that fit maxWidth wide.
		/// </summary>
		/// <returns>The lines of text as a list of substrings.</returns>
		/// <param name="ss">The given substring.</param>
		/// <param name="maxWidth">The given maximum width.</param>
		public List<Substring> BreakIntoLines(Substring ss, float maxWidth)
		{
			int resultLength;
			return InternalBreakIntoSubstring(ss, maxWidth, out resultLength);
		}

		/// <summary>
		/// Builds a text string with newlines inserted so that it fits maxWidth wide.
		/// </summary>
		/// <returns>The wrapped string.</returns>
		/// <param name="s">The given string.</param>
		/// <param name="maxWidth">The given maximum width.</param>
		public string CreateWrappedString(string s, float maxWidth)
		{
			int resultLength;
			List<string> lines = InternalBreakIntoLines(s, maxWidth, out resultLength);

			if (lines.Count > 1)
			{
				// Add newlines also.
				StringBuilder builder = new StringBuilder(resultLength + lines.Count - 1);
				for (int i = 0; i < lines.Count - 1; i++)
				{
					builder.AppendLine(lines[i]);
				}
				builder.Append(lines[lines.Count - 1]);
				return builder.ToString();
			}
			return lines[0];
		}

		/// <summary>
		/// Breaks the string into lines that fit maxWidth wide.
		/// </summary>
		/// <returns>The lines of text as a list of substring parameters.</returns>
		/// <param name="s">The given string.</param>
		/// <param name="maxWidth">The given maximum width.</param>
		/// <param name="resultLength">The character length of the the result string.</param>
		/// <remarks>
		/// Newlines are not processed by this function, and must be broken before this function.
		/// </remarks>
		private List<SubstringParameters> InternalBreakIntoSubstringParameters(string s, float maxWidth, out int resultLength)
		{
			List<SubstringParameters> lines = new List<SubstringParameters>();

			int startIndex = 0;
			int numChars = s.Length;
			resultLength = 0;
			do
			{
				Substring substr = new Substring(s, startIndex, numChars);
				// A single character is accepted even when wider than maxWidth, so the loop always
				// advances.
				if ((m_textWidth.GetStringWidth(substr) <= maxWidth) || (numChars <= 1))
				{
					lines.Add(new SubstringParameters(substr.realStartIndex, substr.length));

					resultLength = resultLength + numChars;

					// Skip over whitespace.
					startIndex = startIndex + numChars;
					// Whitespace at a break is dropped and never starts the next line.
					for ( ; (startIndex < s.Length) && (k_whitespaceString.IndexOf(s[startIndex]) != -1); startIndex++)
					{
					}

					numChars = s.Length - startIndex;
				}
				else
				{
					// Skip over non-whitespace (consecutive non-whitespace is a single word).
					int lastLength = numChars;
					// Trims the trailing word from the candidate so the break lands on whitespace.
					for ( ; numChars > 1 && k_whitespaceString.IndexOf(s[startIndex + numChars - 1]) == -1; numChars--)
					{
					}

					if (numChars == 1)
					{
						// No whitespace was found, so the word is too long to break; it is
						// shortened by one character and retried, splitting mid-word.
						numChars = lastLength - 1;
						continue;
					}

					// Back up to last whitespace (non-whitespace begets whitespace begets the next non-white space).
					for ( ; numChars > 1 && k_whitespaceString.IndexOf(s[startIndex + numChars - 1]) != -1;)
					{
						numChars--;
					}
				}
			} while (startIndex < s.Length);

			return lines;
		}

		/// <summary>
		/// Breaks the string into lines that fit maxWidth wide.
		/// </summary>
		/// <returns>The lines of text as a list of substrings.</returns>
		/// <param name="ss">The given string.</param>
		/// <param name="maxWidth">The given maximum width.</param>
		/// <param name="resultLength">The character length of the the result string.</param>
		/// <remarks>
		/// Newlines are not processed by this function, and must be broken before this function.
		/// </remarks>
		private List<Substring> InternalBreakIntoSubstring(Substring ss, float maxWidth, out int resultLength)
		{
			List<Substring> lines = new List<Substring>();

			int startIndex = 0;
			int numChars = ss.length;
			resultLength = 0;
			do
			{
				Substring substr = new Substring(ss, startIndex, numChars);
				// Same algorithm as the string overload, but the result lines point into the
				// source substring without copying.
				if ((m_textWidth.GetStringWidth(substr) <= maxWidth) || (numChars <= 1))
				{
					lines.Add(substr);

					resultLength = resultLength + numChars;

					// Skip over whitespace.
					startIndex = startIndex + numChars;
					for ( ; (startIndex < ss.length) && (k_whitespaceString.IndexOf(ss[startIndex]) != -1); startIndex++)
					{
					}

					numChars = ss.length - startIndex;
				}
				else
				{
					// Skip over non-whitespace (consecutive non-whitespace is a single word).
					int lastLength = numChars;
					for ( ; numChars > 1 && k_whitespaceString.IndexOf(ss[startIndex + numChars - 1]) == -1; numChars--)
					{
					}

					if (numChars == 1)
					{
						numChars = lastLength - 1;
						continue;
					}

					// Back up to last whitespace (non-whitespace begets whitespace begets the next non-white space).
					for ( ; numChars > 1 && k_whitespaceString.IndexOf(ss[startIndex + numChars - 1]) != -1;)
					{
						numChars--;
					}
				}
			} while (startIndex < ss.length);

			return lines;
		}

		/// <summary>
		/// Breaks the string into lines that fit maxWidth wide.
		/// </summary>
		/// <returns>The lines of text as a list of strings.</returns>
		/// <param name="s">The given string.</param>
		/// <param name="maxWidth">The given maximum width.</param>
		/// <param name="resultLength">The character length of the the result string.</param>
		/// <remarks>
		/// Newlines are not processed by this function, and must be broken before this function.
		/// It also does not count the length of whitespace.
		/// </remarks>
		private List<string> InternalBreakIntoLines(string s, float maxWidth, out int resultLength)
		{
			List<string> lines = new List<string>();

			int startIndex = 0;
			int numChars = s.Length;
			resultLength = 0;
			do
			{
				Substring substr = new Substring(s, startIndex, numChars);
				// Same algorithm again, but each line is copied out as a new string.
				if ((m_textWidth.GetStringWidth(substr) <= maxWidth) || (numChars <= 1))
				{
					lines.Add(s.Substring(startIndex, numChars));

					resultLength = resultLength + numChars;

					// Skip over whitespace.
					startIndex = startIndex + numChars;
					for ( ; (startIndex < s.Length) && (k_whitespaceString.IndexOf(s[startIndex]) != -1); startIndex++)
					{
					}

					numChars = s.Length - startIndex;
				}
				else
				{
					// Skip over non-whitespace (consecutive non-whitespace is a single word).
					int lastLength = numChars;
					for ( ; numChars > 1 && k_whitespaceString.IndexOf(s[startIndex + numChars - 1]) == -1; numChars--)
					{
					}

					if (numChars == 1)
					{
						numChars = lastLength - 1;
						continue;
					}

					// Back up to last whitespace (non-whitespace begets whitespace begets the next non-white space).
					for ( ; numChars > 1 && k_whitespaceString.IndexOf(s[startIndex + numChars - 1]) != -1;)
					{
						numChars--;
					}
				}
			} while (startIndex < s.Length);

			return lines;
		}
	}
}
