using System.Collections.Generic;

namespace PrivoDex.Support
{
	/// <summary>
	/// Extensions to Generic List type.
	/// </summary>
	internal static class ListExtensions
	{
		/// <summary>
		/// Inflates a string list to have a defined capacity.
		/// </summary>
		/// <param name="list">The string list to inflate.</param>
		/// <param name="minCapacity">The minimum capacity.</param>
		public static void EnsureCapacity(this List<string> list, int minCapacity)
		{
			// Only grows the capacity and never shrinks it, which avoids reallocating when the
			// list is reused with fewer items.
			if (list.Capacity < minCapacity)
			{
				list.Capacity = minCapacity;
			}
		}

		/// <summary>
		/// Inflates a substring list to have a defined capacity.
		/// </summary>
		/// <param name="list">The substring list to inflate.</param>
		/// <param name="minCapacity">The minimum capacity.</param>
		public static void EnsureCapacity(this List<Substring> list, int minCapacity)
		{
			if (list.Capacity < minCapacity)
			{
				list.Capacity = minCapacity;
			}
		}
	}
}
