/*
 * Parses the binary font descriptor into a RawFontInfo. The data is a tree of sections, each with
 * an 8-byte head made of a 32-bit magic and a 32-bit body length, followed by a body padded to a
 * 4-byte boundary. Read expects the outermost section to be the raw-font section, whose body is
 * read as nested sections until its length is consumed. Nested sections are dispatched by magic,
 * and unknown ones are skipped by seeking past them. The target and the stream are held in fields
 * set by Read, so the section methods work only during a Read call.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;

namespace PrivoDex.Font
{
    class RawFontInfoReader
    {
        /// <summary>
        /// Section identifiers matched against the magic in each head; ReadSectionBody dispatches
        /// on them.
        /// </summary>
        private const uint s_RawFontSectionMagic = 1180123474u;
        private const uint s_CommonSectionMagic = 1296912195u;
        private const uint s_KerningSectionMagic = 1314014539u;
        private const uint s_CharInfoSectionMagic = 1380010051u;
        private const uint s_PageInfoSectionMagic = 1162297680u;

        private RawFontInfo m_rawFontInfo;
        private BinaryReader m_reader;
        /// <summary>
        /// When set, the kerning section is skipped and m_kerningList stays null.
        /// </summary>
        private bool m_ignoreKerning;

        public RawFontInfoReader(bool ignoreKerning)
        {
            m_rawFontInfo = null;
            m_reader = null;
            m_ignoreKerning = ignoreKerning;
        }

        /// <summary>
        /// Returns false if the outermost head fails validation or does not carry the raw-font
        /// magic; truncated data throws EndOfStreamException instead.
        /// </summary>
        public bool Read(RawFontInfo rawFontInfo, BinaryReader reader)
        {
            m_rawFontInfo = rawFontInfo;
            m_reader = reader;
            return ReadSection(s_RawFontSectionMagic);
        }

        private bool IsValidMagic(uint magic)
        {
            // Accepts a magic only if no byte has its top bit set and each of the four bytes has
            // bit 5 or bit 6 set.
            return (magic & 0x80808080) == 0
                && (magic & 0x60000000) != 0
                && (magic & 0x600000) != 0
                && (magic & 0x6000) != 0
                && (magic & 0x60) != 0;
        }

        private bool IsValidSectionLength(uint sectionLength)
        {
            // The length must be a multiple of 4 and below 0x80000: 96 passes, while 98 (low bits
            // set) and 0x80000 both fail.
            return (sectionLength & 0xfff80003) == 0;
        }

        private bool ReadSectionHead(out uint magic, out uint sectionLength)
        {
            magic = m_reader.ReadUInt32();
            sectionLength = m_reader.ReadUInt32();
            // Both fields are read before validation, so a head that fails still consumes 8 bytes.
            return IsValidMagic(magic) && IsValidSectionLength(sectionLength);
        }

        private const int k_sectionLengthGranularity = 0x4;

        /// <summary>
        /// soughtMagic 0 accepts any valid section.
        /// </summary>
        private bool ReadSection(uint soughtMagic = 0)
        {
            uint magic;
            uint sectionLength;

            if (!ReadSectionHead(out magic, out sectionLength))
                return false;
            if (soughtMagic != 0 && magic != soughtMagic)
                return false;

            ReadSectionBody(magic, sectionLength);

            return true;
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless VERBOSE_OUTPUT is defined.
        /// </summary>
        [Conditional("VERBOSE_OUTPUT")]
        static void Log(object message)
        {
        }

        private void ReadSectionBody(uint magic, uint sectionLength)
        {
            switch (magic)
            {
                case s_RawFontSectionMagic:
                    ReadRawFont(sectionLength);
                    break;
                case s_CommonSectionMagic:
                    ReadCommonSection();
                    break;
                case s_KerningSectionMagic:
                    if (!m_ignoreKerning)
                        ReadKerningSection();
                    else
                        m_reader.BaseStream.Seek(sectionLength, SeekOrigin.Current);
                    break;
                case s_CharInfoSectionMagic:
                    ReadCharInfoSection();
                    break;
                case s_PageInfoSectionMagic:
                    ReadPageInfoSection();
                    break;
                default:
                    {
                        m_reader.BaseStream.Seek(sectionLength, SeekOrigin.Current);
                        break;
                    }
            }
            // Consumes padding until the position is a multiple of 4: position 45 reads 3 bytes to
            // reach 48, and an aligned position reads none.
            for (long position = m_reader.BaseStream.Seek(0, SeekOrigin.Current);
                (position & (k_sectionLengthGranularity - 1)) != 0;
                ++position)
                m_reader.ReadByte();
        }

        private void ReadRawFont(uint sectionLength)
        {
            // Positions are taken as uint to compare with sectionLength.
            uint startPosition = (uint) m_reader.BaseStream.Seek(0, SeekOrigin.Current);
            uint endPosition = startPosition;
            // At least one nested section is read even when sectionLength is 0. The result of a
            // nested ReadSection is not checked, and the loop ends once the bytes consumed since
            // startPosition reach sectionLength.
            do
            {
                ReadSection();
                endPosition = (uint) m_reader.BaseStream.Seek(0, SeekOrigin.Current);
            }
            while(endPosition - startPosition < sectionLength);
        }

        private void ReadCommonSection()
        {
            // Seven 4-byte fields, 28 bytes, read in this order.
            m_rawFontInfo.m_commonInfo = new RawFontInfo.CommonInfo();
            m_rawFontInfo.m_commonInfo.m_scaleWidth = m_reader.ReadInt32();
            m_rawFontInfo.m_commonInfo.m_scaleHeight = m_reader.ReadInt32();
            m_rawFontInfo.m_commonInfo.m_atlasWidth = m_reader.ReadUInt32();
            m_rawFontInfo.m_commonInfo.m_atlasHeight = m_reader.ReadUInt32();
            m_rawFontInfo.m_commonInfo.m_lineHeight = m_reader.ReadInt32();
            m_rawFontInfo.m_commonInfo.m_base = m_reader.ReadInt32();
            m_rawFontInfo.m_commonInfo.m_numPages = m_reader.ReadInt32();
        }

        private void ReadKerningSection()
        {
            // A count followed by 4-byte records, each a uint16 second glyph and an int16 amount.
            // They are stored in file order so that the glyphs' index ranges refer to them.
            int n = m_reader.ReadInt32();
            m_rawFontInfo.m_kerningList = new System.Collections.Generic.List<RawFontInfo.KerningData>(n);
            while (n-- > 0)
            {
                ushort second = m_reader.ReadUInt16();
                short amount = m_reader.ReadInt16();
                m_rawFontInfo.m_kerningList.Add(new RawFontInfo.KerningData(second, amount));
            }
        }

        /// <summary>
        /// The common section must be read first, because m_commonInfo is dereferenced here. Each
        /// record is 48 bytes: two uint16 fields followed by eleven int32 fields.
        /// </summary>
        private void ReadCharInfoSection()
        {
            int n = m_reader.ReadInt32();
            int minYOffset = m_rawFontInfo.m_commonInfo.m_lineHeight;
            int maxYOffsetHeight = 0;
            m_rawFontInfo.m_charInfoDictionary = new System.Collections.Generic.Dictionary<ushort, RawFontInfo.CharInfo>(n);
            while (n-- > 0)
            {
                var charInfo = new RawFontInfo.CharInfo();
                charInfo.m_id = m_reader.ReadUInt16();
                charInfo.m_page = m_reader.ReadUInt16();
                charInfo.m_atlasRectX = m_reader.ReadInt32();
                charInfo.m_atlasRectY = m_reader.ReadInt32();
                charInfo.m_atlasRectWidth = m_reader.ReadInt32();
                charInfo.m_atlasRectHeight = m_reader.ReadInt32();
                charInfo.m_border = m_reader.ReadInt32();
                charInfo.m_borderOffset = m_reader.ReadInt32();
                charInfo.m_xOffset = m_reader.ReadInt32();
                charInfo.m_yOffset = m_reader.ReadInt32();
                charInfo.m_xAdvance = m_reader.ReadInt32();
                charInfo.m_numKernings = m_reader.ReadInt32();
                charInfo.m_firstKerningIndex = m_reader.ReadInt32();
                // A repeated id overwrites the earlier record.
                m_rawFontInfo.m_charInfoDictionary[charInfo.m_id] = charInfo;
                if (charInfo.m_id >= 32 && charInfo.m_id < 127)
                {
                    minYOffset = Math.Min(minYOffset, charInfo.m_yOffset);
                    maxYOffsetHeight = Math.Max(maxYOffsetHeight, charInfo.m_yOffset + charInfo.m_atlasRectHeight);
                }
            }
        }

        private void ReadPageInfoSection()
        {
            int n = m_reader.ReadInt32();
            m_rawFontInfo.m_pageInfoDictionary = new System.Collections.Generic.Dictionary<int, RawFontInfo.PageInfo>(n);
            for (int i = 0; i < n; ++i)
            {
                var pageInfo = new RawFontInfo.PageInfo();
                pageInfo.m_id = i;
                // Each name is length-prefixed ASCII, and page ids come from the order in the file
                // rather than from the data. ReadBytes returns fewer bytes rather than throwing if
                // the stream ends.
                var size = m_reader.ReadUInt32();
                var buffer = m_reader.ReadBytes((int) size);
                pageInfo.m_fileName = Encoding.ASCII.GetString(buffer);
                m_rawFontInfo.m_pageInfoDictionary[i] = pageInfo;
            }
        }
    }
}
