using System;

namespace PrivoDex.Support
{
	/// <summary>
	/// Defines a immutable substring of a string.
	/// </summary>
	internal struct SubstringParameters : System.IEquatable<SubstringParameters>
	{
		private int m_startIndex;
		private int m_length;

		/// <summary>
		/// Initializes a new instance of the <see cref="SubstringParameters"/> struct.
		/// </summary>
		/// <param name="startIndex">The starting index.</param>
		/// <param name="length">The number of characters in the substring.</param>
		public SubstringParameters(int startIndex, int length)
		{
			m_startIndex = startIndex;
			m_length = length;
		}

		/// <summary>
		/// Gets the index that starts this substring.
		/// </summary>
		public int startIndex
		{
			get
			{
				return m_startIndex;
			}
		}
		
		/// <summary>
		/// Gets the length of this substring.
		/// </summary>
		public int length
		{
			get
			{
				return m_length;
			}
		}

		/// <summary>
		/// Indicates whether the current object is equal to another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with this object.</param>
		public bool Equals(SubstringParameters other)
		{
			return (m_startIndex == other.m_startIndex) && (m_length == other.m_length);
		}

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="SubstringParameters"/>.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="SubstringParameters"/>.</param>
		/// <returns><c>true</c> if the specified <see cref="System.Object"/> is equal to the current
		/// <see cref="SubstringParameters"/>; otherwise, <c>false</c>.</returns>
		public override bool Equals(System.Object obj)
		{
			if ((obj == null) || (GetType() != obj.GetType()))
			{
				return false;
			}
			
			// If parameter cannot be cast to SubstringParameters object, return false.
			SubstringParameters p = (SubstringParameters)obj;
			return (m_startIndex == p.m_startIndex) && (m_length == p.m_length);
		}

		/// <summary>
		/// A hash function suitable for use in hashtables and dictionaries.
		/// </summary>
		/// <returns>A hash code for the current <see cref="SubstringParameters"/>.</returns>
		public override int GetHashCode()
		{
			// Both fields are multiplied by the same constant before XOR, so swapping start and
			// length gives the same hash. The multiplication wraps silently under default
			// unchecked arithmetic.
			return (m_startIndex * -1640531535) ^ (m_length * -1640531535);
		}

	}
}
