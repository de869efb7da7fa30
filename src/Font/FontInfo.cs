/*
 * Turns a parsed font descriptor into lookup tables used for text layout. The constructor converts
 * each glyph's pixel data into atlas UV fractions and into metrics divided by the line height. It
 * also flattens each glyph's slice of the shared kerning list into one dictionary keyed by the
 * packed glyph pair. After construction the object only answers lookups. GetCharInfo finds a glyph
 * by id, either throwing or falling back to a default, and GetKerningAdjustment yields 0 for pairs
 * with no entry.
 */
using System.Collections.Generic;

namespace PrivoDex.Font
{ 
    public sealed class FontInfo
    {
        /// <summary>
        /// Maps a glyph id to its converted metrics; the ids come from the raw dictionary, so each
        /// id appears once.
        /// </summary>
        private Dictionary<ushort, ICharInfo> m_charInfoDictionary;
        /// <summary>
        /// Maps a packed (first, second) glyph pair from MakeKerningKey to an amount already
        /// multiplied by Scale.
        /// </summary>
        private Dictionary<uint, float> m_kerningDictionary;

        /// <summary>
        /// Needs m_commonInfo and m_charInfoDictionary to be filled. m_kerningList may be null,
        /// which happens when kerning was skipped or absent, and then no kerning pairs are stored.
        /// </summary>
        internal FontInfo(RawFontInfo rawFontInfo)
        {
            RawFontInfo.CommonInfo commonInfo = rawFontInfo.m_commonInfo;
            // Fraction of the line height that lies below the baseline: with base 40 and
            // lineHeight 50 this is 1 - 0.8 = 0.2. The cast makes the division floating point.
            this.BaseRatio = 1f - (float) commonInfo.m_base / commonInfo.m_lineHeight;
            // Factor from pixels to line-height units: lineHeight 50 gives 0.02, so a 25 pixel
            // advance becomes 0.5.
            this.Scale = 1f / commonInfo.m_lineHeight;
            int numKernings = rawFontInfo.m_kerningList != null ? rawFontInfo.m_kerningList.Count : 0;
            this.m_kerningDictionary = new Dictionary<uint, float>(numKernings);
            float atlasWidth = commonInfo.m_atlasWidth;
            float atlasHeight = commonInfo.m_atlasHeight;
            this.m_charInfoDictionary = new Dictionary<ushort, ICharInfo>(rawFontInfo.m_charInfoDictionary.Count);
            foreach (KeyValuePair<ushort, RawFontInfo.CharInfo> keyValuePair in rawFontInfo.m_charInfoDictionary)
            {
                RawFontInfo.CharInfo charInfo = keyValuePair.Value;
                MutableCharTextureInfo charTextureInfo = new MutableCharTextureInfo();
                charTextureInfo.m_textureTilingX = charInfo.m_atlasRectWidth / atlasWidth;
                charTextureInfo.m_textureTilingY = charInfo.m_atlasRectHeight / atlasHeight;
                charTextureInfo.m_textureOffsetX = charInfo.m_atlasRectX / atlasWidth;
                // Flips Y so the offset counts from the bottom of the atlas: with atlas height
                // 512, rect Y 100 and height 20 this gives 1 - 120/512 = 0.765625.
                charTextureInfo.m_textureOffsetY = 1f - ((float) charInfo.m_atlasRectY + charInfo.m_atlasRectHeight) / atlasHeight;
                charTextureInfo.m_id = charInfo.m_id;
                MutableCharObjectInfo charObjectInfo = new MutableCharObjectInfo();
                // Every metric below is in line-height units, that is pixels times Scale.
                charObjectInfo.m_border = this.Scale * charInfo.m_border;
                charObjectInfo.m_borderOffset = this.Scale * charInfo.m_borderOffset;
                charObjectInfo.m_offsetX = this.Scale * charInfo.m_xOffset;
                charObjectInfo.m_offsetY = this.Scale * charInfo.m_yOffset;
                charObjectInfo.m_advance = this.Scale * charInfo.m_xAdvance;
                charObjectInfo.m_height = this.Scale * charInfo.m_atlasRectHeight;
                charObjectInfo.m_width = this.Scale * charInfo.m_atlasRectWidth;
                MutableCharInfo mutableCharInfo = new MutableCharInfo(charTextureInfo, charObjectInfo);
                // Add throws ArgumentException on a duplicate id; the keys come from iterating a
                // dictionary, so they are distinct.
                this.m_charInfoDictionary.Add(charInfo.m_id, mutableCharInfo);
                // With no kerning list, the glyph's kerning range fields are not read.
                if (numKernings > 0)
                {
                    // End of this glyph's range in the shared kerning list (exclusive).
                    int endKerningIndex = charInfo.m_firstKerningIndex + charInfo.m_numKernings;
                    // Each glyph owns the contiguous range of m_numKernings entries that starts at
                    // m_firstKerningIndex, and the glyph itself is the first member of every pair
                    // in that range.
                    for (int index = charInfo.m_firstKerningIndex; index < endKerningIndex; ++index)
                    {
                        float amount = rawFontInfo.m_kerningList[index].Amount * this.Scale;
                        uint key = this.MakeKerningKey(charInfo.m_id, rawFontInfo.m_kerningList[index].Second);
                        // Add throws if the same (first, second) pair is produced twice across the
                        // list.
                        this.m_kerningDictionary.Add(key, amount);
                    }
                }
            }
        }

        public float BaseRatio { get; private set; }

        public float Scale { get; private set; }

        /// <summary>
        /// Throws KeyNotFoundException when the font has no glyph for c.
        /// </summary>
        public ICharInfo GetCharInfo(ushort c)
        {
            return this.m_charInfoDictionary[c];
        }

        /// <summary>
        /// Returns defaultCharInfo, which may be null, when c is missing.
        /// </summary>
        public ICharInfo GetCharInfo(ushort c, ICharInfo defaultCharInfo)
        {
            ICharInfo melnoliaCharInfo;
            if (!this.m_charInfoDictionary.TryGetValue(c, out melnoliaCharInfo))
                melnoliaCharInfo = defaultCharInfo;
            return melnoliaCharInfo;
        }

        public float GetKerningAdjustment(ushort first, ushort second)
        {
            float adjustment;
            // On a miss TryGetValue leaves the default 0, so pairs without an entry get no
            // adjustment.
            this.m_kerningDictionary.TryGetValue(this.MakeKerningKey(first, second), out adjustment);
            return adjustment;
        }

        private uint MakeKerningKey(ushort first, ushort second)
        {
            // Puts the first id in the high 16 bits and the second in the low 16 bits: first 65
            // and second 86 give 0x00410056, so (a, b) and (b, a) are distinct keys.
            return (uint) first << 16 | (uint) second;
        }

        /// <summary>
        /// Read-only ICharInfo view over the two structs filled by the constructor. The structs are
        /// value types and are copied in, so later changes to the constructor's locals do not reach
        /// it.
        /// </summary>
        private class MutableCharInfo : ICharInfo
        {
            private MutableCharTextureInfo m_textureInfo;
            private MutableCharObjectInfo m_objectInfo;

            public MutableCharInfo(
              MutableCharTextureInfo textureInfo,
              MutableCharObjectInfo objectInfo)
            {
                this.m_textureInfo = textureInfo;
                this.m_objectInfo = objectInfo;
            }

            public float TextureTilingX
            {
                get
                {
                    return this.m_textureInfo.m_textureTilingX;
                }
            }

            public float TextureTilingY
            {
                get
                {
                    return this.m_textureInfo.m_textureTilingY;
                }
            }

            public float TextureOffsetX
            {
                get
                {
                    return this.m_textureInfo.m_textureOffsetX;
                }
            }

            public float TextureOffsetY
            {
                get
                {
                    return this.m_textureInfo.m_textureOffsetY;
                }
            }

            public ushort ID
            {
                get
                {
                    return this.m_textureInfo.m_id;
                }
            }

            public float Border
            {
                get
                {
                    return this.m_objectInfo.m_border;
                }
            }

            public float BorderOffset
            {
                get
                {
                    return this.m_objectInfo.m_borderOffset;
                }
            }

            public float BearingX
            {
                get
                {
                    return this.m_objectInfo.m_offsetX;
                }
            }

            public float OffsetY
            {
                get
                {
                    return this.m_objectInfo.m_offsetY;
                }
            }

            public float Advance
            {
                get
                {
                    return this.m_objectInfo.m_advance;
                }
            }

            public float Width
            {
                get
                {
                    return this.m_objectInfo.m_width;
                }
            }

            public float Height
            {
                get
                {
                    return this.m_objectInfo.m_height;
                }
            }

        }

        /// <summary>
        /// Layout metrics in line-height units.
        /// </summary>
        private struct MutableCharObjectInfo
        {
            public float m_border;
            public float m_borderOffset;
            public float m_offsetX;
            public float m_offsetY;
            public float m_advance;
            public float m_width;
            public float m_height;
        }

        /// <summary>
        /// Atlas rectangle as fractions of the atlas width and height, with Y measured from the
        /// bottom.
        /// </summary>
        private struct MutableCharTextureInfo
        {
            public float m_textureTilingX;
            public float m_textureTilingY;
            public float m_textureOffsetX;
            public float m_textureOffsetY;
            public ushort m_id;
        }
    }
}
