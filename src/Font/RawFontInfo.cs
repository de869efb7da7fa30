/*
 * Plain data that RawFontInfoReader fills as it reads each section and that the FontInfo
 * constructor then consumes. Each top-level field stays null until its section has been read.
 */
using System.Collections.Generic;

namespace PrivoDex.Font
{
    class RawFontInfo
    {
        public Dictionary<ushort, CharInfo> m_charInfoDictionary = null;
        /// <summary>
        /// Shared by all glyphs; each CharInfo names its own slice of it.
        /// </summary>
        public List<KerningData> m_kerningList = null;
        /// <summary>
        /// Keyed by the order in which pages appear.
        /// </summary>
        public Dictionary<int, PageInfo> m_pageInfoDictionary = null;
        public CommonInfo m_commonInfo = null;

        /// <summary>
        /// Pixel values; FontInfo divides by m_lineHeight and uses m_base and the atlas size.
        /// </summary>
        public class CommonInfo
        {
            public int m_scaleWidth;
            public int m_scaleHeight;
            public uint m_atlasWidth;
            public uint m_atlasHeight;
            public int m_lineHeight;
            public int m_base;
            public int m_numPages;
        }

        public class PageInfo
        {
            public int m_id;
            public string m_fileName;
        }

        /// <summary>
        /// One glyph in atlas pixels. m_firstKerningIndex and m_numKernings select a contiguous
        /// range of m_kerningList whose pairs all start with this glyph.
        /// </summary>
        public class CharInfo
        {
            public ushort m_id;
            public ushort m_page;
            public int m_atlasRectX;
            public int m_atlasRectY;
            public int m_atlasRectWidth;
            public int m_atlasRectHeight;
            public int m_border;
            public int m_borderOffset;
            public int m_xOffset;
            public int m_yOffset;
            public int m_xAdvance;
            public int m_numKernings;
            public int m_firstKerningIndex;
        }

        /// <summary>
        /// Second glyph of a pair and its pixel adjustment; the first glyph is implied by the range
        /// of the CharInfo that owns it.
        /// </summary>
        public struct KerningData
        {
            public KerningData(ushort second, short amount)
            {
                this.m_second = second;
                this.m_amount = amount;
            }

            public ushort Second
            {
                get
                {
                    return m_second;
                }
            }

            public short Amount
            {
                get
                {
                    return m_amount;
                }
            }

            private ushort m_second;
            private short m_amount;
        }
    }
}
