namespace PrivoDex.Support
{
	/// <summary>
	/// A string reader that provides state for efficiently retrieving lines from a given string.
	/// </summary>
	internal class TextLineReader
	{
		/// <summary>
		/// Both carriage return and line feed end a line's contents.
		/// </summary>
		private const string k_lineSeparatorCharString = "\r\n";

		#region Line Information struct.

		private struct LineInfo
		{
			public int m_sourceLineNumber;
			public int m_startIndex;
			public int m_length;
		};

		#endregion

		private string							m_contents;
		private int								m_contentLength;
		private LineInfo							m_currentLine;
		private LineInfo							m_nextLine;

		private bool							m_skipBlankLines;
		private bool							m_trimLines;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextLineReader"/> class.
		/// </summary>
		/// <param name="contents">The string whose lines shall be read.</param>
		/// <param name="skipBlankLines">Pass <c>true</c> to ensure that the reader does not read blank source lines, <c>false</c> otherwise.</param>
		/// <param name="trimLines">Pass <c>true</c> to remove leading whitespace from source lines, <c>false</c> otherwise.</param>
		public TextLineReader(string contents, bool skipBlankLines, bool trimLines)
		{
			m_contents = contents;
			m_skipBlankLines = skipBlankLines;
			m_trimLines = trimLines;
			m_contentLength = contents.Length;
			m_currentLine.m_sourceLineNumber = 0;
			m_currentLine.m_startIndex = 0;
			m_currentLine.m_length = 0;

			m_nextLine.m_sourceLineNumber = 1;
			// The constructor already moves to the first line start.
			m_nextLine.m_startIndex = GetFirstStartIndex();
		}

		/// <summary>
		/// Computes how many lines the text should have when read with the same skipBlankLines and trimLines options.
		/// </summary>
		/// <returns>The number of lines.</returns>
		/// <remarks>
		/// Computing the number of lines avoids having to allocate extra arrays for storing line data.
		/// </remarks>
		/// <example>
		/// TextLineReader iter = new TextLineReader(m_text, false, false);
		/// int numLines = iter.ComputeNumLines();
		/// string[] lines = new string[numLines];
		/// for (int i = 0; i &lt; numLines; i++)
		/// {
		///		lines[i] = iter.GetNextLine();
		/// }
		/// </example>
		public int ComputeNumLines()
		{
			// Store the state of the iterator.
			LineInfo savedNextLine = m_nextLine;

			// Reset the iterator to the begining.
			m_nextLine.m_sourceLineNumber = 1;
			// GetNextStartIndex changes m_nextLine.m_sourceLineNumber as a side effect, which is
			// why the whole struct is saved and restored around the count.
			m_nextLine.m_startIndex = GetFirstStartIndex();

			LineInfo tempLine;
			tempLine.m_sourceLineNumber = 0;
			tempLine.m_startIndex = 0;
			tempLine.m_length = 0;
			int numLines = 0;
			// The loop ends when the next start reaches the end of the text, so text ending in a
			// newline does not count an empty trailing line.
			while (m_nextLine.m_startIndex != m_contentLength)
			{
				tempLine.m_startIndex = m_nextLine.m_startIndex;
				tempLine.m_sourceLineNumber = m_nextLine.m_sourceLineNumber;
				tempLine.m_length = m_contents.ContraSpanLength(k_lineSeparatorCharString, tempLine.m_startIndex);
				m_nextLine.m_startIndex = GetNextStartIndex(tempLine.m_startIndex + tempLine.m_length);

				numLines++;
			}

			// Restore previous state of iterator.
			m_nextLine = savedNextLine;

			return numLines;
		}

		/// <summary>
		/// Determines whether this last line has been read.
		/// </summary>
		/// <returns><c>true</c> if this instance is end reached; otherwise, <c>false</c>.</returns>
		public bool IsEndReached()
		{
			return (m_nextLine.m_startIndex == m_contentLength);
		}

		/// <summary>
		/// Gets the source line number.
		/// </summary>
		/// <returns>The source line number.</returns>
		public int GetSourceLineNumber()
		{
			return m_currentLine.m_sourceLineNumber;
		}

		/// <summary>
		/// Gets the next source line number.
		/// </summary>
		/// <returns>The next source line number.</returns>
		public int GetNextSourceLineNumber()
		{
			return m_nextLine.m_sourceLineNumber;
		}

		/// <summary>
		/// Gets the start index of the line being read.
		/// </summary>
		/// <returns>The start index.</returns>
		public int GetStartIndex()
		{
			return m_currentLine.m_startIndex;
		}

		/// <summary>
		/// Gets the length of the current line.
		/// </summary>
		/// <returns>The line length.</returns>
		public int GetLineLength()
		{
			return m_currentLine.m_length;
		}

		/// <summary>
		/// Reads the next line.
		/// </summary>
		public void ReadNextLine()
		{
			m_currentLine.m_startIndex = m_nextLine.m_startIndex;
			m_currentLine.m_sourceLineNumber = m_nextLine.m_sourceLineNumber;
			m_currentLine.m_length = m_contents.ContraSpanLength (k_lineSeparatorCharString, m_currentLine.m_startIndex);
			// Each read moves past the separators after the current line, so IsEndReached is true
			// right after the last line is read.
			m_nextLine.m_startIndex = GetNextStartIndex(m_currentLine.m_startIndex + m_currentLine.m_length);
		}

		/// <summary>
		/// Gets the current line as a string.
		/// </summary>
		/// <returns>The contents of the current line, or the empty string if the line is blank.</returns>
		public string GetLine()
		{
			return m_contents.Substring(m_currentLine.m_startIndex, m_currentLine.m_length);
		}

		/// <summary>
		/// Gets the line as char array.
		/// </summary>
		/// <returns>The line as char array.</returns>
		public char[] GetLineAsCharArray()
		{
			return m_contents.ToCharArray(m_currentLine.m_startIndex, m_currentLine.m_length);
		}

		/// <summary>
		/// Gets the current line as a Substring.
		/// </summary>
		/// <returns>The contents of the current line.</returns>
		public Substring GetLineAsSubstring()
		{
			return new Substring(m_contents, m_currentLine.m_startIndex, m_currentLine.m_length);
		}

		/// <summary>
		/// Reads and gets the next line as a string.
		/// </summary>
		/// <returns>The contents of the next line, or the empty string if the line is blank.</returns>
		public string GetNextLine()
		{
			ReadNextLine();
			return GetLine();
		}

		/// <summary>
		/// Reads and gets the next line as a char array.
		/// </summary>
		/// <returns>The contents of the next line.</returns>
		public char[] GetNextLineAsCharArray()
		{
			ReadNextLine();
			return GetLineAsCharArray();
		}

		/// <summary>
		/// Reads and gets the next line as a Substring.
		/// </summary>
		/// <returns>The contents of the next line.</returns>
		public Substring GetNextLineAsSubstring()
		{
			ReadNextLine();
			return GetLineAsSubstring();
		}

		/// <summary>
		/// Determines whether a character is horizontal white space.
		/// </summary>
		/// <returns><c>true</c>, if character is horizontal white space, <c>false</c> otherwise.</returns>
		/// <param name="ch">The character to test.</param>
		/// <remarks>
		/// This function does not treat newline characters as whitespace because these breaks lines.
		/// </remarks>
		private static bool IsHorizontalWhiteSpace(char ch)
		{
				return (ch == ' ') || (ch == '\t');
		}


		/// <summary>
		/// Gets the start index of the first line.
		/// </summary>
		/// <returns>The first start index.</returns>
		/// <remarks>
		/// Leading newlines are skipped only with blank-line skipping on; without it they end an empty first line.
		/// </remarks>
		private int GetFirstStartIndex()
		{
			return (m_skipBlankLines || (m_contents.ContraSpanLength(k_lineSeparatorCharString, 0) > 0)) ? GetNextStartIndex(0) : 0;
		}

		/// <summary>
		/// Gets the next start index.
		/// </summary>
		/// <returns>The next start index.</returns>
		/// <param name="startIndex">Start index.</param>
		private int GetNextStartIndex(int startIndex)
		{
			// The loop only repeats when both trimming and blank-line skipping are on and the
			// trimmed line turns out to be empty.
			do
			{
				startIndex = GetNextLineStartIndex(startIndex);
				if (m_trimLines)
				{
					// Skip whitespace at the begining of lines.
					for ( ; (startIndex < m_contentLength) && IsHorizontalWhiteSpace(m_contents[startIndex]); startIndex++)
					{
					}
				}
			}
			while (m_trimLines  && m_skipBlankLines && ((startIndex < m_contentLength) && ((m_contents[startIndex] == '\n') || (m_contents[startIndex] == '\r'))));

			return startIndex;
		}

		/// <summary>
		/// Skips the newline characters at the start index and counts them into the next source line number.
		/// </summary>
		/// <returns>The start index of the next line.</returns>
		/// <param name="startIndex">Start index.</param>
		/// <remarks>
		/// Sequences of newlines are compacted into just one line if the skipBlankLines option is on.
		/// </remarks>
		private int GetNextLineStartIndex(int startIndex)
		{
			// Count the number of contiguous newline characters.
			int numNewLines = 0;
			for ( ; startIndex < m_contentLength; startIndex++)
			{
				char ch = m_contents[startIndex];
				if (ch == '\n')
				{
					// Without blank-line skipping, bare carriage returns before a CRLF are left to
					// the rewind below, so each of them ends an empty line of its own.
					if (numNewLines > 1 && !m_skipBlankLines)
					{
						break;
					}
					// A CRLF counts as a single break; each earlier carriage return counts as one.
					m_nextLine.m_sourceLineNumber += (numNewLines > 1) ? numNewLines : 1;
					numNewLines = 0;
					if (m_skipBlankLines)
					{
						continue;
					}
					else
					{
						// Without blank-line skipping, the scan stops right after the first line
						// feed, so each later newline starts an empty line.
						startIndex++;
						break;
					}
				}
				else if(ch == '\r')
				{
					numNewLines++;
				}
				else
				{
					break;
				}
			}

			if (numNewLines > 1 && !m_skipBlankLines)
			{
				m_nextLine.m_sourceLineNumber++;
				// A run of bare carriage returns is rewound so that each one after the first
				// becomes an empty line of its own. For example, three in a row step back by two.
				startIndex -= numNewLines - 1;
			}
			else if (numNewLines > 0)
			{
				m_nextLine.m_sourceLineNumber += numNewLines;
			}

			return startIndex;
		}
	}
}
