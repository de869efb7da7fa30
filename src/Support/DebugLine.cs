using System.Diagnostics;
using UnityEngine;

namespace PrivoDex.Support
{
	/// <summary>
	/// Debug line.
	/// </summary>
	internal class DebugLine
	{
		public static Color32 UInt32ToColor32(uint argb)
		{
			// The packed value is read as ARGB, with alpha in the top byte. For example,
			// 0xFF0000FF is opaque blue.
			return new Color32(
				(byte)((argb >> 16) & 0xFF), 
				(byte)((argb >> 8) & 0xFF),
				(byte)((argb >> 0) & 0xFF),
				(byte)((argb >> 24) & 0xFF));
		}

		private Color32 m_color;
		private float m_duration;

		/// <summary>
		/// Initializes a new instance of the <see cref="DebugLine"/> class.
		/// </summary>
		public DebugLine()
		{
			m_color = Color.green;
			m_duration = 0.0f;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DebugLine"/> class.
		/// </summary>
		public DebugLine(uint color = 0xFF00FF00, float duration = 0.0f)
		{
			
			m_color = UInt32ToColor32(color);
			m_duration = duration;
		}

		/// <summary>
		/// Draws a debug line.
		/// </summary>
		/// <param name="start">Start.</param>
		/// <param name="end">End.</param>
		public void Draw(Vector3 start, Vector3 end)
		{
			UnityEngine.Debug.DrawLine(start, end, m_color, m_duration, false);
		}

		/// <summary>
		/// Draws a box with the given vertices.
		/// </summary>
		/// <param name="v0">Vertex 0.</param>
		/// <param name="v1">Vertex 1.</param>
		/// <param name="v2">Vertex 2.</param>
		/// <param name="v3">Vertex 3.</param>
		public void DrawBox(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
		{
			// Draws the two triangles of the quad, including the diagonal from v2 to v0, instead
			// of just the outline.
			Draw(v0, v1);
			Draw(v1, v2);
			Draw(v2, v0);
			Draw(v1, v3);
			Draw(v3, v2);
		}

		/// <summary>
		/// Draws a planar rectangle box with the given dimensions.
		/// </summary>
		/// <param name="left">Left.</param>
		/// <param name="top">Top.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		public void DrawBox2D(float left, float top, float width, float height)
		{
			// Here top is the larger y, and the box extends down by height.
			Vector3 vv0 = new Vector3(left, top - height);
			Vector3 vv1 = new Vector3(left, top);
			Vector3 vv2 = new Vector3(left + width, top - height);
			Vector3 vv3 = new Vector3(left + width, top);

			DrawBox(vv0, vv1, vv2, vv3);
		}
	}
}
