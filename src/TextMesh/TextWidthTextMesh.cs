/*
 * Measures substring width for a given font and style by running the shared simple line
 * precomputation on one reused LineInfo and reading back its width.
 */
using PrivoDex.Font;
using PrivoDex.Support;

using UnityEngine;

namespace PrivoDex.TextMesh
{
    internal class TextWidthTextMesh : ITextWidth
    {
        private FontInfo m_fontInfo;
        private MelnoliaTextStyle m_fontStyle;
        private LineInfo m_lineInfo;

        public TextWidthTextMesh(
          FontInfo fontInfo,
          MelnoliaTextStyle fontStyle)
        {
            m_fontInfo = fontInfo;
            m_fontStyle = fontStyle;
            m_lineInfo = new LineInfo(Substring.Empty);
        }

        public float GetStringWidth(Substring ss)
        {
            // The same LineInfo is overwritten on every call, so concurrent calls on one instance
            // would share it.
            m_lineInfo.substring = ss;
            Helper.PrecomputeSimple(m_fontInfo, m_fontStyle, m_lineInfo);
            return m_lineInfo.width;
        }
    }
}
