using PrivoDex.Support;
using UnityEngine;

namespace PrivoDex.TextMesh
{
	/// <summary>
	/// Measurements of one line, kept in units of character size.
	/// </summary>
	internal sealed class LineInfo
	{
		/// <summary>
		/// One shared instance; fields set on it through PrecomputeSimple affect every list slot
		/// that holds it.
		/// </summary>
		public static LineInfo Empty = new LineInfo(Support.Substring.Empty); // Avoids further allocations...

		public LineInfo(Substring ss)
		{
			substring = ss;
			advance = 0;
			width = 0;
			numGraphic = 0;
		}

		public Substring substring { get; set; }

		// Total distance we'll step in the x-coordinate space of the mesh by printing the line...
		public float advance { get; set; }

		// The width of the visible mesh bounds... (computed in mesh coordinates).
		// Note: width >= advance...
		public float width { get; set; }

		// The number of non-empty characters to render to the mesh...
		public int numGraphic { get; set; }
	}
}
