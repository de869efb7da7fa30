/*
 * Keeps the measured lines of a text block and lays them out in a rect. Each line is measured by
 * Helper.PrecomputeSimple when set, and the widest width is cached in m_maxLineWidth; changing the
 * font or style re-measures every line. BuildTo and BuildToDebug set each line's start by
 * alignment, get the first line's vertical position from ComputeBottomOfTopLine, then step down by
 * lineHeight while handing each line to Helper. Widths are kept in character-size units and
 * multiplied by m_CharacterSize when placed.
 */
using System;
using System.Collections.Generic;
using PrivoDex.Font;
using PrivoDex.Support;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoDex.TextMesh
{
	internal class Multiline
	{
		private FontInfo m_fontInfo;
		private MelnoliaTextStyle m_fontStyle;
		private List<LineInfo> m_lineInfoList;

		// We want to make our lives easier by caching this value... Maintaining it will take a bit of fussing...
		private float m_maxLineWidth;

		public Multiline(FontInfo fontInfo, MelnoliaTextStyle fontStyle)
		{
			m_fontInfo = fontInfo;
			m_fontStyle = fontStyle;
			m_lineInfoList = new List<LineInfo>();
			m_maxLineWidth = 0;
		}

		public FontInfo FontInfo
		{
			get { return m_fontInfo; }
			set
			{
				// Re-measures only when the assigned value differs from the current one.
				if (value != m_fontInfo)
				{
					m_fontInfo = value;
					foreach (LineInfo lineInfo in m_lineInfoList)
					{
						Helper.PrecomputeSimple(m_fontInfo, m_fontStyle, lineInfo);
					}
					this.RecomputeMaxLineWidth();
				}
			}
		}

        public MelnoliaTextStyle FontStyle
		{
			get { return m_fontStyle; }
			set
			{
				if (value != m_fontStyle)
				{
					m_fontStyle = value;
					foreach (LineInfo lineInfo in m_lineInfoList)
					{
						Helper.PrecomputeSimple(m_fontInfo, m_fontStyle, lineInfo);
					}
					this.RecomputeMaxLineWidth();
				}
			}
		}

		public void SetNumberOfLines(int numLines)
		{
			int origNumLines = m_lineInfoList.Count;

			// If new number of line is less than original...
			if (numLines < origNumLines)
			{
				m_lineInfoList.RemoveRange(numLines, origNumLines - numLines);
				RecomputeMaxLineWidth();
			}
			else // if new number of lines is more than or equal to original..
			{
				for (int i = numLines - origNumLines; i > 0; --i)
				{
					// Pads with the shared LineInfo.Empty instance; its width is 0, so the cached
					// maximum needs no update.
					m_lineInfoList.Add(LineInfo.Empty);
				}
			}
		}

		public void AddLine(Substring ss)
		{
			// The null slot reserves the index; SetNewLine fills it at once.
			m_lineInfoList.Add(null);
			this.SetNewLine(m_lineInfoList.Count - 1, ss);
		}

		/// <summary>
		/// Replaces the line at position 'index' in the list with the new substring.
		/// The length of the list CAN NOT be altered with this operation.
		/// </summary>
		public void ReplaceLine(int index, Substring ss)
		{
			var oldLineInfo = m_lineInfoList[index];
			this.SetNewLine(index, ss);

			// SetNewLine already raised the maximum if the new line is wider; the maximum can only
			// have dropped when the replaced line was the widest, so only then are all lines
			// scanned.
			if (m_maxLineWidth == oldLineInfo.width)
			{
				this.RecomputeMaxLineWidth();
			}
		}

		// Assumption: The count of the list will never change...
		private void RecomputeMaxLineWidth()
		{
			m_maxLineWidth = 0f;
			for (int i = m_lineInfoList.Count - 1; i >= 0; --i)
			{
				m_maxLineWidth = Mathf.Max(m_maxLineWidth, m_lineInfoList[i].width);
			}
		}

		// Assumption: m_fontInfo is initialized.
		private void SetNewLine(int index, Substring ss)
		{
			var li = new LineInfo(ss);
			Helper.PrecomputeSimple(m_fontInfo, m_fontStyle, li);
			// Can only raise the cached maximum; lowering it is left to RecomputeMaxLineWidth.
			m_maxLineWidth = Math.Max(m_maxLineWidth, li.width);
			m_lineInfoList[index] = li;
		}

		public int GetNumLines()
		{
			// Reports at least one line even when the list is empty.
			return Math.Max(1, m_lineInfoList.Count);
		}

		public int GetTotalNumGraphic()
		{
			int totalGraphic = 0;
			for (int i = 0; i < m_lineInfoList.Count; ++i)
			{
				totalGraphic += m_lineInfoList[i].numGraphic;
			}
			return totalGraphic;
		}

		public float GetWidth()
		{
			return m_maxLineWidth;
		}

		public float GetLineWidth(int lineNum)
		{
			return m_lineInfoList[lineNum].width;
		}

		public Rect ComputeMeshBoundingRect(MelnoliaTextStyle fontStyle, Rect rect, float forcedWidth = float.NaN)
		{
			float maxLineWidthRem = m_maxLineWidth;
			// The default NaN fails this test, so only a positive forcedWidth applies; it is
			// converted to character-size units and the cached width is restored right after.
			// Example: forcedWidth 200 at size 20 gives 10 units, so x1 = x0 + 200.
			if (forcedWidth > 0)
			{
				m_maxLineWidth = forcedWidth / fontStyle.m_CharacterSize;
			}

			float x0 = rect.x;
			float y0 = ComputeBottomOfTopLine(fontStyle, rect);
			float x1 = x0 + (fontStyle.m_CharacterSize * m_maxLineWidth);
			float y1 = y0;
			m_maxLineWidth = maxLineWidthRem;

			// The box reaches from the top of the first line, m_CharacterSize above its bottom,
			// down to the last line, (count − 1)·lineHeight below the first.
			if (m_lineInfoList.Count > 0)
			{
				y0 -= fontStyle.m_LineSpacing * fontStyle.m_CharacterSize * (m_lineInfoList.Count - 1);
				y1 += fontStyle.m_CharacterSize;
			}

			return new Rect(x0, y1, x1 - x0, y1 - y0);
		}

		internal void BuildTo(MelnoliaTextStyle fontStyle, Rect rect, Color32 textColor, ref List<UIVertex> vbo)
		{
			if (m_fontInfo == null)
			{
				return;
			}

			float xBegin = rect.x, xMax = rect.xMax;
			float xPos = xBegin;

			float yPos = ComputeBottomOfTopLine(fontStyle, rect);

			for (int i = 0; i < m_lineInfoList.Count; ++i)
			{
				float lineWidth = GetLineWidth(i);

				// Left alignments keep xPos at rect.x; right ends the line at xMax; center puts
				// the line's midpoint at xMax − width/2, the rect's horizontal center.
				switch (fontStyle.m_Alignment)
				{
					case TextAnchor.UpperRight:
					case TextAnchor.MiddleRight:
					case TextAnchor.LowerRight:
						xPos = xMax - lineWidth * fontStyle.m_CharacterSize;
						break;
					case TextAnchor.UpperCenter:
					case TextAnchor.MiddleCenter:
					case TextAnchor.LowerCenter:
						xPos = xMax - lineWidth * fontStyle.m_CharacterSize * 0.5f - rect.width * 0.5f;
						break;
				}

				Helper.BuildToSimple(m_fontInfo, m_lineInfoList[i].substring, fontStyle, xPos, yPos, rect, textColor, ref vbo);

				// Each later line sits lineHeight lower, whether or not it still falls inside the
				// rect.
				yPos -= fontStyle.lineHeight;
			} // for num lines...
		}

		internal void BuildToDebug(MelnoliaTextStyle fontStyle, Rect rect, ref List<UIVertex> vbo)
		{
			if (m_fontInfo == null)
			{
				return;
			}

			float xBegin = rect.x, xMax = rect.xMax;
			float xPos = xBegin;

			float yPos = ComputeBottomOfTopLine(fontStyle, rect);

			for (int i = 0; i < m_lineInfoList.Count; ++i)
			{
				float lineWidth = GetLineWidth(i);

				switch (fontStyle.m_Alignment)
				{
					case TextAnchor.UpperRight:
					case TextAnchor.MiddleRight:
					case TextAnchor.LowerRight:
						xPos = xMax - lineWidth * fontStyle.m_CharacterSize;
						break;
					case TextAnchor.UpperCenter:
					case TextAnchor.MiddleCenter:
					case TextAnchor.LowerCenter:
						xPos = xMax - lineWidth * fontStyle.m_CharacterSize * 0.5f - rect.width * 0.5f;
						break;
				}

				// Same placement as BuildTo, producing debug boxes instead of glyph quads.
				Helper.BuildDebugMesh(m_fontInfo, m_lineInfoList[i].substring, fontStyle, xPos, yPos, ref vbo);

				yPos -= fontStyle.lineHeight;
			} // for num lines...
		}

		private float ComputeBottomOfTopLine(MelnoliaTextStyle fontStyle, Rect rect)
		{
			float yPos;
			// Returns the bottom of the first line's cell; its glyphs occupy up to m_CharacterSize
			// above it.
			switch (fontStyle.m_Alignment)
			{
				case TextAnchor.LowerLeft:
				case TextAnchor.LowerCenter:
				case TextAnchor.LowerRight:
				{
					yPos = rect.yMin;
					int numAffordableLines = 0;
					// The first line needs m_CharacterSize and each further one lineHeight, capped
					// at the line count. Example: height 100, size 20, lineHeight 30 gives 1 +
					// floor(80 / 30) = 3; with 5 lines the first sits 60 above yMin, the third
					// lands on the bottom and later ones run below.
					if (rect.height - fontStyle.m_CharacterSize >= 0)
					{
						numAffordableLines = 1 + Mathf.FloorToInt(
							(rect.height - fontStyle.m_CharacterSize) / Mathf.Max(fontStyle.lineHeight, 0.001f));
					}

					numAffordableLines = Math.Min(numAffordableLines, m_lineInfoList.Count);
					if (numAffordableLines > 1)
						yPos += (numAffordableLines - 1) * fontStyle.lineHeight;
					break;
				}
				case TextAnchor.MiddleLeft:
				case TextAnchor.MiddleCenter:
				case TextAnchor.MiddleRight:
				{
					// Counts lines beyond the first that fit, capped at count − 1, and centers
					// that block; the 0.001 floor avoids dividing by zero. Example: height 100,
					// size 20, lineHeight 30, 2 lines: min(floor(80 / 30), 1) = 1, textHeight 50,
					// yPos = yMin + 50 + 25 − 20 = yMin + 55.
					int numAffordableLines = Mathf.FloorToInt(
						(rect.height - fontStyle.m_CharacterSize) / Mathf.Max(fontStyle.lineHeight, 0.001f));
					numAffordableLines = Mathf.Min(numAffordableLines, Mathf.Max(m_lineInfoList.Count - 1, 0));

					float textHeight = fontStyle.m_CharacterSize + numAffordableLines * fontStyle.lineHeight;
					yPos = rect.yMin + rect.height / 2f + textHeight / 2f - fontStyle.m_CharacterSize;
					break;
				}
				default:
					// Upper alignments put the first line's cell flush with the top of the rect.
					yPos = rect.yMax - fontStyle.m_CharacterSize;
					break;
			}

			return yPos;
		}
	}
}
