/*
 * Turns lines of text into glyph geometry for a UI mesh. PrecomputeSimple measures a line's
 * advance in units of the character size, and line layout uses that for alignment. BuildToSimple,
 * BuildPackedUIVData and BuildDebugMesh walk the same characters again with the same case
 * transform, kerning against the previous printed character and per-character advance, but scaled
 * by the character size. BuildToSimple appends four UIVertex corners per visible glyph,
 * BuildPackedUIVData stores those corners in one struct per character slot, and BuildDebugMesh
 * emits plain boxes. Effect settings and gradient coordinates are packed into the float channels
 * of uv1 by PackEffects and PackGradientCoords.
 */
using System;
using PrivoDex.Font;
using PrivoDex.Support;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoDex.TextMesh
{
    internal static class Helper
    {
        /// <summary>
        /// Code unit of the horizontal tab; fonts give it no glyph info, so
        /// HandleNonPrintingCharacter supplies its advance.
        /// </summary>
        public const ushort k_TabCharacter = 0x09; // 9
        /// <summary>
        /// Tab advance in character-size units; the build methods scale it, so at size 20 a tab
        /// moves the pen 80 units.
        /// </summary>
        public const float k_TabSize = 4f;
        /// <summary>
        /// One quad per visible glyph: four corners, and six indices for its two triangles.
        /// </summary>
        public const int k_verticesPerCharacter = 4;
        public const int k_indicesPerCharacter = 6;

        // Returns the transformed character corresponding for the given transform info.
        private static ushort GetTransformedCharID(ETextTransform transform, char inputChar)
        {
            // Char.ToLower and Char.ToUpper use the current culture; the char result widens to
            // ushort, the key used for glyph and kerning lookups.
            switch (transform)
            {
                case ETextTransform.lowerCase:
                    return Char.ToLower(inputChar);
                case ETextTransform.upperCase:
                    return Char.ToUpper(inputChar);
                default:
                    return inputChar;
            }
        }

        // Handle non-printing characters. Returns the offset needed to advance from it.
        private static float HandleNonPrintingCharacter(ushort id)
        {
            // Only the tab takes space; any other character without glyph info advances by
            // nothing.
            switch (id)
            {
                case k_TabCharacter:
                    return k_TabSize;
                default:
                    return 0;
            }
        }

        #region Precomputations

        // Estimates the length of the line of text - helps in calculating the start position of the line.
        public static void PrecomputeSimple(FontInfo fontInfo, MelnoliaTextStyle fontStyle, LineInfo lineInfo)
        {
            // These stay zero when fontInfo or fontStyle is null, so such a line reports no width
            // and no graphics.
            int numGraphic = 0;
            float lineAdvance = 0f;
            float lineWidth = 0f;

            // Cache these values because they involve function calls below.

            int iLast = lineInfo.substring.realStartIndex + lineInfo.substring.length;
            // Indexes the underlying string from realStartIndex up to the exclusive end iLast,
            // skipping the Substring indexer's bounds check.
            string realString = lineInfo.substring.realString;
            // Zero stands for no previous character, so the first glyph is kerned against 0.
            ushort previousTransformedChar = 0;

            if (fontInfo != null && fontStyle != null)
            {
                for (int i = lineInfo.substring.realStartIndex; i < iLast; i++)
                {
                    var transformedChar = GetTransformedCharID(fontStyle.m_Transform, realString[i]);

                    var charInfo = fontInfo.GetCharInfo(transformedChar, null);

                    // Characters without glyph info leave previousTransformedChar unchanged, so
                    // kerning skips over them: in "A\tV" the V is kerned against A.
                    if (charInfo != null)
                    {
                        // Character rendered graphically if texture area within it is not empty...
                        if (charInfo.TextureTilingX != 0)
                        {
                            // Counts the quads the build methods will emit; zero-tiling glyphs
                            // still advance the pen but produce no geometry.
                            ++numGraphic;
                        }

                        lineAdvance += fontInfo.GetKerningAdjustment(previousTransformedChar, transformedChar);
                        // Values are in character-size units: advance 0.5 plus spacing 0.1 adds
                        // 0.6, which the build methods multiply by m_CharacterSize (12 units at
                        // size 20).
                        lineAdvance += charInfo.Advance + fontStyle.m_CharacterSpacing;

                        previousTransformedChar = transformedChar;
                    }
                    else
                    {
                        lineAdvance += HandleNonPrintingCharacter(transformedChar);
                    }
                }

                // Width equals the advance, so trailing spacing and tabs count toward it.
                lineWidth = lineAdvance;
            }

            lineInfo.numGraphic = numGraphic;
            lineInfo.advance = lineAdvance;
            lineInfo.width = lineWidth;
        }

        #endregion

        #region BuildMesh

        /// <summary>
        /// Packs four effect settings into one integer bit field carried as a float: thickness in
        /// bits 18 to 22 as (weight − 0.45)·100 clamped to 0..31, then outline, glow width and glow
        /// feather in six-bit fields capped at 63, so inputs from 0.63 up saturate. Example: weight
        /// 0.25, outline 0.5, glow width 0.25, feather 0 gives 0&lt;&lt;18 | 50&lt;&lt;12 |
        /// 25&lt;&lt;6 | 0 = 206400. The largest result, 8388607, is below 2^24, so the float holds
        /// it exactly.
        /// </summary>
        public static float PackEffects(float glowWidth, float glowFeather, float thickness, float outlineWidth)
        {
            return (Math.Max(0, Math.Min(31, Mathf.FloorToInt((thickness - 0.45f) * 100.0f)))) << 18
                   | (Math.Min(63, Mathf.FloorToInt(outlineWidth * 100.0f))) << 12
                   | (Math.Min(63, Mathf.FloorToInt(glowWidth * 100.0f))) << 6
                   | (Math.Min(63, Mathf.FloorToInt(glowFeather * 100.0f)));
        }

        /// <summary>
        /// Maps each coordinate from [-1, 3) to an integer 0..4095 in steps of 1/1024 and combines
        /// them as x + 4096·y. Example: u = 0, v = 1 gives 1024 + 4096·2048 = 8389632. The sum
        /// stays below 2^24, so it is exact in a float.
        /// </summary>
        private static float PackGradientCoords(float u, float v)
        {
            float x = Mathf.Floor((u + 1f) * 1024);
            float y = Mathf.Floor((v + 1f) * 1024);
            return x + 4096 * y;
        }

        /// <summary>
        /// yPos + m_CharacterSize is the top of the character cell, from which glyph OffsetY is
        /// measured downward. Each visible glyph appends four vertices in the order top-left,
        /// top-right, bottom-right, bottom-left; vbo is only appended to.
        /// </summary>
        public static void BuildToSimple(FontInfo fontInfo, Substring ss, MelnoliaTextStyle fontStyle, float xPos, float yPos,
            Rect rect, UnityEngine.Color32 textColor, ref System.Collections.Generic.List<UIVertex> vbo)
        {
            float height = fontStyle.m_CharacterSize;
            float dBaseLine = yPos + height;

            // Top corners shift right by this while bottom corners stay, slanting glyphs: skew
            // 0.25 at size 20 moves the top edge 5 units.
            float skewAmount = fontStyle.m_Skew * height; // Has effect only on non-italic fonts.
            // The same skew in character-size units, added to the top corners' horizontal gradient
            // coordinate so the gradient slants with the glyph.
            float invSkewResidual = fontStyle.m_Skew;

            float normalRectWidth = 1f / rect.width;
            float normalRectHeight;
            // Only the container vertical tiling reads normalRectHeight below, to map heights into
            // 0..1 across the rect.
            switch (fontStyle.m_VerticalGradientTiling)
            {
                case EVerticalGradientTiling.container:
                    normalRectHeight = 1f / rect.height;
                    break;
                case EVerticalGradientTiling.line:
                default:
                    normalRectHeight = 1f / height;
                    break;
            }

            float packedEffectData = PackEffects(
                fontStyle.m_GlowWidth, fontStyle.m_GlowFeather, fontStyle.m_Weight, fontStyle.m_OutlineWidth);

            UIVertex vertex = UIVertex.simpleVert;
            ushort previousTransformedChar = 0;

            for (int j = 0; j < ss.length; j++)
            {
                ushort transformedChar = GetTransformedCharID(fontStyle.m_Transform, ss[j]);

                var charInfo = fontInfo.GetCharInfo(transformedChar, null);
                // No geometry and no kerning update for these; only the tab moves the pen.
                if (charInfo == null)
                {
                    xPos += height * HandleNonPrintingCharacter(transformedChar);
                    continue;
                }

                xPos += height * fontInfo.GetKerningAdjustment(previousTransformedChar, transformedChar);

                if (charInfo.TextureTilingX != 0)
                {
                    // Starts at the pen plus the bearing, expanded left and up by Border·height; y
                    // grows upward, so y1 is the bottom edge below y0.
                    float x0 = xPos + (charInfo.BearingX * height) - (charInfo.Border * height);
                    float y0 = dBaseLine - (charInfo.OffsetY * height) + (charInfo.Border * height);
                    float x1 = x0 + (charInfo.Width * height);
                    float y1 = y0 - (charInfo.Height * height);
                    float tx0 = charInfo.TextureOffsetX;
                    float tx1 = charInfo.TextureOffsetX + charInfo.TextureTilingX;
                    float ty0 = charInfo.TextureOffsetY;
                    float ty1 = charInfo.TextureOffsetY + charInfo.TextureTilingY;

                    float uv1x0, uv1x1;
                    // Character tiling uses the glyph's own metric span, container maps x into
                    // 0..1 across the rect, and quad spans 0..1 over the quad with half the border
                    // added on each side.
                    switch (fontStyle.m_HorizontalGradientTiling)
                    {
                        case EHorizontalGradientTiling.character:
                            uv1x0 = charInfo.BearingX - charInfo.Border * 0.5f; // Note: We don't subtract the width because the width we're computing is already the real width.
                            uv1x1 = uv1x0 + charInfo.Width;
                            break;
                        case EHorizontalGradientTiling.container:
                            uv1x0 = (x0 - rect.xMin) * normalRectWidth;
                            uv1x1 = (x1 - rect.xMin) * normalRectWidth;
                            break;
                        case EHorizontalGradientTiling.quad:
                        default:
                            uv1x0 = -charInfo.Border * 0.5f;
                            uv1x1 = 1f + charInfo.Border * 0.5f;
                            break;
                    }

                    float uv1y0, uv1y1;
                    // Container maps the quad's bottom and top into 0..1 across the rect, quad
                    // spans 0..1 with half-border padding, and line measures from the character
                    // cell through OffsetY and Height.
                    switch (fontStyle.m_VerticalGradientTiling)
                    {
                        case EVerticalGradientTiling.container:
                            uv1y0 = (y1 - rect.yMin) * normalRectHeight;
                            uv1y1 = (y0 - rect.yMin) * normalRectHeight;
                            break;
                        case EVerticalGradientTiling.quad:
                            uv1y0 = -charInfo.Border * 0.5f;
                            uv1y1 = 1f + charInfo.Border * 0.5f;
                            break;
                        case EVerticalGradientTiling.line:
                        default:
                            uv1y0 = (1f - (charInfo.OffsetY + charInfo.Height)) + charInfo.Border;
                            uv1y1 = (1f - charInfo.OffsetY) + charInfo.Border;
                            break;
                    }

                    vertex.normal = Vector3.back;
                    vertex.color = textColor;

                    // Add the vertices.
                    vertex.position = new Vector3(x0 + skewAmount, y0, 0.0f);
                    vertex.uv0 = new Vector2(tx0, ty1);
                    vertex.uv1.x = packedEffectData;
                    // Top corners get the skew residual in their gradient x, matching the
                    // skewAmount shift of their positions.
                    vertex.uv1.y = PackGradientCoords(uv1x0 + invSkewResidual, uv1y1);
                    vbo.Add(vertex);

                    vertex.position = new Vector3(x1 + skewAmount, y0, 0.0f);
                    vertex.uv0 = new Vector2(tx1, ty1);
                    vertex.uv1.x = packedEffectData;
                    vertex.uv1.y = PackGradientCoords(uv1x1 + invSkewResidual, uv1y1);
                    vbo.Add(vertex);

                    vertex.position = new Vector3(x1, y1, 0.0f);
                    vertex.uv0 = new Vector2(tx1, ty0);
                    vertex.uv1.x = packedEffectData;
                    vertex.uv1.y = PackGradientCoords(uv1x1, uv1y0);
                    vbo.Add(vertex);

                    vertex.position = new Vector3(x0, y1, 0.0f);
                    vertex.uv0 = new Vector2(tx0, ty0);
                    vertex.uv1.x = packedEffectData;
                    vertex.uv1.y = PackGradientCoords(uv1x0, uv1y0);
                    vbo.Add(vertex);
                }

                // Set for every character with glyph info, zero-tiling ones such as spaces
                // included, so they take part in kerning.
                previousTransformedChar = transformedChar;

                // The pen moves after the quad is placed, so bearing and border shift only the
                // quad, not the next character.
                xPos += (charInfo.Advance + fontStyle.m_CharacterSpacing) * height;
            }
        }

        /// <summary>
        /// One character's quad in compact form: corner bounds, atlas bounds, the shared effect
        /// word, one packed gradient value per corner (y0 to y3 in top-left, top-right,
        /// bottom-right, bottom-left order), and the skew for offsetting the top corners.
        /// </summary>
        public struct PackedUIVData
        {
            public Vector2 m_PositionMin;
            public Vector2 m_PositionMax;
            public Vector2 m_UV0Min;
            public Vector2 m_UV0Max;
            public float m_UV1x;
            public float m_UV1y0;
            public float m_UV1y1;
            public float m_UV1y2;
            public float m_UV1y3;
            public float m_SkewAmount;
        }

        /// <summary>
        /// Same geometry as BuildToSimple, written to dataArray[j] by character position in the
        /// substring rather than by glyph count; slots for characters without a visible glyph keep
        /// their old contents. dataArray needs at least ss.length entries.
        /// </summary>
        public static void BuildPackedUIVData(FontInfo fontInfo, Substring ss, MelnoliaTextStyle fontStyle, float xPos, float yPos, Rect rect,
            ref PackedUIVData[] dataArray)
        {
            float height = fontStyle.m_CharacterSize;
            float dBaseLine = yPos + height;

            float skewAmount = fontStyle.m_Skew * height; // Has effect only on non-italic fonts.
            float invSkewResidual = fontStyle.m_Skew;

            float normalRectWidth = 1f / rect.width;
            float normalRectHeight;
            switch (fontStyle.m_VerticalGradientTiling)
            {
                case EVerticalGradientTiling.container:
                    normalRectHeight = 1f / rect.height;
                    break;
                case EVerticalGradientTiling.line:
                default:
                    normalRectHeight = 1f / height;
                    break;
            }

            float packedEffectData = PackEffects(
                fontStyle.m_GlowWidth, fontStyle.m_GlowFeather, fontStyle.m_Weight, fontStyle.m_OutlineWidth);

            ushort previousTransformedChar = 0;

            for (int j = 0; j < ss.length; j++)
            {
                ushort transformedChar = GetTransformedCharID(fontStyle.m_Transform, ss[j]);

                var charInfo = fontInfo.GetCharInfo(transformedChar, null);
                if (charInfo == null)
                {
                    xPos += height * HandleNonPrintingCharacter(transformedChar);
                    continue;
                }

                xPos += height * fontInfo.GetKerningAdjustment(previousTransformedChar, transformedChar);

                if (charInfo.TextureTilingX != 0)
                {
                    float x0 = xPos + charInfo.BearingX * height - charInfo.Border * height;
                    float y0 = dBaseLine - charInfo.OffsetY * height + charInfo.Border * height;
                    float x1 = x0 + charInfo.Width * height;
                    float y1 = y0 - charInfo.Height * height;

                    float uv1x0, uv1x1;
                    switch (fontStyle.m_HorizontalGradientTiling)
                    {
                        case EHorizontalGradientTiling.character:
                            uv1x0 = charInfo.BearingX - charInfo.Border * 0.5f; // Note: We don't subtract the width because the width we're computing is already the real width.
                            uv1x1 = uv1x0 + charInfo.Width;
                            break;
                        case EHorizontalGradientTiling.container:
                            uv1x0 = (x0 - rect.xMin) * normalRectWidth;
                            uv1x1 = (x1 - rect.xMin) * normalRectWidth;
                            break;
                        case EHorizontalGradientTiling.quad:
                        default:
                            uv1x0 = -charInfo.Border * 0.5f;
                            uv1x1 = 1f + charInfo.Border * 0.5f;
                            break;
                    }

                    float uv1y0, uv1y1;
                    switch (fontStyle.m_VerticalGradientTiling)
                    {
                        case EVerticalGradientTiling.container:
                            uv1y0 = (y1 - rect.yMin) * normalRectHeight;
                            uv1y1 = (y0 - rect.yMin) * normalRectHeight;
                            break;
                        case EVerticalGradientTiling.quad:
                            uv1y0 = -charInfo.Border * 0.5f;
                            uv1y1 = 1f + charInfo.Border * 0.5f;
                            break;
                        case EVerticalGradientTiling.line:
                        default:
                            uv1y0 = (1f - (charInfo.OffsetY + charInfo.Height)) + charInfo.Border;
                            uv1y1 = (1f - charInfo.OffsetY) + charInfo.Border;
                            break;
                    }

                    // Min.y takes the bottom edge y1 and Max.y the top edge y0.
                    dataArray[j].m_PositionMin.x = x0;
                    dataArray[j].m_PositionMax.x = x1;
                    dataArray[j].m_PositionMin.y = y1;
                    dataArray[j].m_PositionMax.y = y0;
                    dataArray[j].m_SkewAmount = skewAmount;

                    dataArray[j].m_UV0Min.x = charInfo.TextureOffsetX;
                    dataArray[j].m_UV0Min.y = charInfo.TextureOffsetY;
                    dataArray[j].m_UV0Max.x = charInfo.TextureOffsetX + charInfo.TextureTilingX;
                    dataArray[j].m_UV0Max.y = charInfo.TextureOffsetY + charInfo.TextureTilingY;

                    dataArray[j].m_UV1x = packedEffectData;
                    // Same per-corner encoding as BuildToSimple's vertices; only the two top
                    // corners carry the skew residual.
                    dataArray[j].m_UV1y0 = PackGradientCoords(uv1x0 + invSkewResidual, uv1y1);
                    dataArray[j].m_UV1y1 = PackGradientCoords(uv1x1 + invSkewResidual, uv1y1);
                    dataArray[j].m_UV1y2 = PackGradientCoords(uv1x1, uv1y0);
                    dataArray[j].m_UV1y3 = PackGradientCoords(uv1x0, uv1y0);
                }

                previousTransformedChar = transformedChar;
                xPos += (charInfo.Advance + fontStyle.m_CharacterSpacing) * height;
            }
        }

        #endregion

        #region Debugging

        /// <summary>
        /// Emits one box per visible glyph to inspect layout: the pen starts 1/16 of the character
        /// size to the right, boxes span advance plus spacing instead of glyph width, Border and
        /// skew are ignored, and only position is set, so other fields keep UIVertex.simpleVert's
        /// values.
        /// </summary>
        public static void BuildDebugMesh(FontInfo fontInfo, Substring ss, MelnoliaTextStyle fontStyle, float xPos, float yPos,
            ref System.Collections.Generic.List<UIVertex> vbo)
        {
            float height = fontStyle.m_CharacterSize;
            float dBaseLine = yPos + height;

            UIVertex vertex = UIVertex.simpleVert;
            ushort previousTransformedChar = 0;

            // This debug line will indicate where we are iterating (character mesh-wise).
            xPos += 0.0625f * fontStyle.m_CharacterSize;

            for (int j = 0; j < ss.length; j++)
            {
                var transformedChar = GetTransformedCharID(fontStyle.m_Transform, ss[j]);

                var charInfo = fontInfo.GetCharInfo(transformedChar, null);
                if (charInfo == null)
                {
                    xPos += height * HandleNonPrintingCharacter(transformedChar);
                    continue;
                }

                xPos += height * fontInfo.GetKerningAdjustment(previousTransformedChar, transformedChar);

                if (charInfo.TextureTilingX != 0)
                {
                    float x0 = xPos + charInfo.BearingX * height;
                    float y0 = dBaseLine - charInfo.OffsetY * height;
                    float x1 = x0 + (charInfo.Advance + fontStyle.m_CharacterSpacing) * height;
                    float y1 = y0 - charInfo.Height * height;

                    // Add the vertices.
                    vertex.position = new Vector3(x0, y0, 0.0f);
                    vbo.Add(vertex);
                    vertex.position = new Vector3(x1, y0, 0.0f);
                    vbo.Add(vertex);
                    vertex.position = new Vector3(x1, y1, 0.0f);
                    vbo.Add(vertex);
                    vertex.position = new Vector3(x0, y1, 0.0f);
                    vbo.Add(vertex);
                }

                previousTransformedChar = transformedChar;

                xPos += (charInfo.Advance + fontStyle.m_CharacterSpacing) * height;
            }
        }

        #endregion
    }
}
