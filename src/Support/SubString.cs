using System;

namespace PrivoDex.Support
{
	// IMPORTANT: This (re)defines a type.
	// NEVER send an instance of this struct across an asynchronous barrier (e.g. co-routine).
	// In particular the stored string m_realString will change over time!
	internal struct Substring
	{
		/// <summary>
		/// Shared instance over an empty string with zero length, so a line holding it precomputes
		/// to zero width and no graphics.
		/// </summary>
		public static Substring Empty = new Substring(string.Empty, 0, 0);

		private string m_realString;
		private SubstringParameters m_substringParameters;

		public string realString { get { return m_realString; } }
		public int realStartIndex { get { return m_substringParameters.startIndex; } }
		public int length { get { return m_substringParameters.length; } }

		public static explicit operator Substring(string s)
		{
			return new Substring(s);
		}

		public Substring(string s)
		{
			m_realString = s;
			// Throws on a null string because the length is read here.
			m_substringParameters = new SubstringParameters(0, m_realString.Length);
		}

		public Substring(string s, int startIndex, int length)
		{
			m_realString = s;
			m_substringParameters = new SubstringParameters(startIndex, length);
		}

		public Substring(string s, SubstringParameters ssp)
		{
			m_realString = s;
			m_substringParameters = ssp;
		}

		// Making a substring of a substring will reference the original string with adjusted positions/lengths...
		public Substring(Substring ss, int startIndex, int length)
		{
			m_realString = ss.m_realString;
			// Offsets add to the parent's start, so the result still indexes the backing string
			// directly; the length is not checked against the parent's bounds.
			m_substringParameters = new SubstringParameters(ss.realStartIndex + startIndex, length);
		}

		public Substring(Substring ss, SubstringParameters ssp)
		{
			m_realString = ss.m_realString;
			m_substringParameters = new SubstringParameters(ss.realStartIndex + ssp.startIndex, ssp.length);
		}

		public char this[int index]
		{
			get
			{
				// The uint casts reject negative and too-large indices in one comparison, so only
				// positions inside this window reach the backing string.
				if (((uint)index) < ((uint)m_substringParameters.length))
				{
					return m_realString[m_substringParameters.startIndex + index];
				}
				throw new ArgumentOutOfRangeException("index");
			}
		}

		// Allocates and returns a new string.
		public string CreateString()
		{
			return m_realString.Substring(realStartIndex, length);
		}

		public override string ToString()
		{
			return string.Format("[Substring: \"{0}\"]", this.CreateString());
		}

		// Will never check if the characters are identical.
		// If the two substring IDENTICALLY point to the same memory location, returns true.
		public bool IsIdentical(Substring other)
		{
			// Reference comparison of the strings plus equal start and length; two equal texts in
			// different string objects are not identical.
			return (object)m_realString == (object)other.m_realString && m_substringParameters.Equals(other.m_substringParameters);
		}
	}
}
