/*
 * Checks WordBreaker with a width of one unit per character, and TextLineReader's handling of CR,
 * LF and CRLF.
 */
using PrivoDex.Support;
using Xunit;

namespace PrivoDex.Tests
{
	public class SupportTests
	{
		/// <summary>
		/// One unit of width per character.
		/// </summary>
		private class CharacterCount : ITextWidth
		{
			public float GetStringWidth(Substring ss)
			{
				return ss.length;
			}
		}

		/// <summary>
		/// The lines as MelnoliaTextBase reads them: blank lines kept, nothing trimmed.
		/// </summary>
		private static string[] Lines(string text)
		{
			TextLineReader reader = new TextLineReader(text, false, false);
			string[] lines = new string[reader.ComputeNumLines()];
			for (int i = 0; i < lines.Length; i++)
				lines[i] = reader.GetNextLine();
			return lines;
		}

		[Fact]
		public void WordBreakerSplitsTooLongAWordAndLineReaderEndsLinesAtEveryNewline()
		{
			// At width 3, AB fits. CDEFGH is 6 wide and has no space to break at, so it is cut
			// into 3-character pieces.
			Assert.Equal(new[] { "AB", "CDE", "FGH" },
				new WordBreaker(new CharacterCount()).BreakIntoLines(new Substring("AB CDEFGH"), 3f).ConvertAll(line => line.CreateString()));

			Assert.Equal(new[] { "A", "B" }, Lines("A\rB"));
			Assert.Equal(new[] { "A", "B" }, Lines("A\nB"));
			Assert.Equal(new[] { "A", "B" }, Lines("A\r\nB"));
			// Each CR, LF or CRLF ends one line, so repeated CRs give blank lines, while a final
			// newline adds no empty line.
			Assert.Equal(new[] { "A", "", "", "B" }, Lines("A\r\r\rB"));
			Assert.Equal(new[] { "A", "", "B" }, Lines("A\n\nB"));
			Assert.Equal(new[] { "A" }, Lines("A\n"));
		}
	}
}
