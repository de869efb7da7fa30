/*
 * Editable style asset holding the settings used by layout and mesh building: size, spacing, skew,
 * weight, alignment, wrap mode, case transform, outline, glow and gradient tiling. The nested
 * structs each copy one group of these fields from a style and later compare that copy with a live
 * style field by field, so a caller can tell which group changed.
 */
using UnityEngine;

namespace PrivoDex.TextMesh
{
    public class MelnoliaTextStyle : ScriptableObject
    {
        public const int MaxCharacterSize = 255;

        public Color32 m_Color = Color.white;

        /* Layout Data */
        [Range(8, 72)] public int m_CharacterSize = 8;
        /// <summary>
        /// Character-size units added after each glyph's advance: 0.1 at size 20 adds 2 units per
        /// character.
        /// </summary>
        [Range(-0.9f, 4)] public float m_CharacterSpacing = 0.0f;
        /// <summary>
        /// Multiplies the character size to give lineHeight, the distance between successive lines.
        /// </summary>
        [Range(0.25f, 4)] public float m_LineSpacing = 1.0f;
        /// <summary>
        /// Fraction of the character size by which each glyph's top edge shifts right; negative
        /// values lean left.
        /// </summary>
        [Range(-1, 1), Tooltip("Use to simulate italics. The default value is 0.5.\nNOTE: This is not real italics, this is a cheap imitation.")]
		public float m_Skew = 0.0f;

        /// <summary>
        /// Packed as the thickness field: (weight − 0.45)·100, clamped to 0..31.
        /// </summary>
        [Range(0.25f, 1), Tooltip("Weight or boldness of the character. The default value is 0.5")]
		public float m_Weight = 0.5f;

        /// <summary>
        /// Horizontal part places each line left, centered or right; vertical part starts lines at
        /// the top, centers them, or fits them to the bottom of the rect.
        /// </summary>
        public TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public HorizontalWrapMode m_WrapMode = HorizontalWrapMode.Wrap;

        public ETextTransform m_Transform;

        /// <summary>
        /// Outline, glow width and glow feather are packed in 0.01 steps capped at 63, so values
        /// from 0.63 up pack the same.
        /// </summary>
        [Range(0, 1)] public float m_OutlineWidth = 0.0f;

        [Range(0, 1)] public float m_GlowFeather = 0.0f;
        [Range(0, 1)] public float m_GlowWidth = 0.0f;
        [Range(0, 2)] public float m_GlowDistance = 0.0f;
        [Range(0, 360)] public float m_GlowAngle = 0.0f;

        public EHorizontalGradientTiling m_HorizontalGradientTiling = EHorizontalGradientTiling.character;
        public EVerticalGradientTiling m_VerticalGradientTiling = EVerticalGradientTiling.line;

        /* Methods */

        public float lineHeight { get { return m_LineSpacing * m_CharacterSize; } }

        /* Style Attribute Grouping */
		// ReSharper disable MemberCanBePrivate.Global
		// ReSharper disable UnusedMember.Global
		// ReSharper disable NotAccessedField.Global

		public struct LayoutProperties
        {
            private int m_CharacterSize;
            private float m_CharacterSpacing;
            private float m_LineSpacing;
            private TextAnchor m_Alignment;
            private HorizontalWrapMode m_WrapMode;
            private ETextTransform m_TextTransform;
            private float m_Skew;

            /// <summary>
            /// Copies every layout field; EqualsLayoutOf compares all seven.
            /// </summary>
            public LayoutProperties(MelnoliaTextStyle source)
            {
                m_CharacterSize = source.m_CharacterSize;
                m_CharacterSpacing = source.m_CharacterSpacing;
                m_LineSpacing = source.m_LineSpacing;
                m_Alignment = source.m_Alignment;
                m_WrapMode = source.m_WrapMode;
                m_TextTransform = source.m_Transform;
                m_Skew = source.m_Skew;
            }

            public bool EqualsLayoutOf(MelnoliaTextStyle style)
            {
                return m_CharacterSize == style.m_CharacterSize &&
                       m_CharacterSpacing == style.m_CharacterSpacing &&
                       m_LineSpacing == style.m_LineSpacing &&
                       m_Alignment == style.m_Alignment &&
                       m_WrapMode == style.m_WrapMode &&
                       m_TextTransform == style.m_Transform &&
                       m_Skew == style.m_Skew;
            }

            /// <summary>
            /// Compares only size, spacing, wrap mode, transform and skew, leaving out line spacing
            /// and alignment.
            /// </summary>
            public bool EqualsWrappingOf(MelnoliaTextStyle style)
            {
                return m_CharacterSize == style.m_CharacterSize &&
                       m_CharacterSpacing == style.m_CharacterSpacing &&
                       m_WrapMode == style.m_WrapMode &&
                       m_TextTransform == style.m_Transform &&
                       m_Skew == style.m_Skew;
            }

            /// <summary>
            /// Size and line spacing are the two inputs of lineHeight.
            /// </summary>
            public bool EqualsLineHeightOf(MelnoliaTextStyle style)
            {
                return m_CharacterSize == style.m_CharacterSize &&
                       m_LineSpacing == style.m_LineSpacing;
            }
        }

        public struct GradientTilingProperties
        {
            private EHorizontalGradientTiling m_HorizontalGradientTiling;
            private EVerticalGradientTiling m_VerticalGradientTiling;

            public GradientTilingProperties(MelnoliaTextStyle source)
            {
                m_HorizontalGradientTiling = source.m_HorizontalGradientTiling;
                m_VerticalGradientTiling = source.m_VerticalGradientTiling;
            }

            public bool EqualsGradientTilingOf(MelnoliaTextStyle style)
            {
                return m_HorizontalGradientTiling == style.m_HorizontalGradientTiling &&
                       m_VerticalGradientTiling == style.m_VerticalGradientTiling;
            }
        }

        public struct EffectProperties
        {
            private float m_Weight;
            private float m_OutlineWidth;
            private float m_GlowWidth;
            private float m_GlowFeather;

            /// <summary>
            /// Copies the four inputs of PackEffects, so a match means the packed effect word would
            /// come out the same.
            /// </summary>
            public EffectProperties(MelnoliaTextStyle source)
            {
                m_Weight = source.m_Weight;
                m_OutlineWidth = source.m_OutlineWidth;
                m_GlowWidth = source.m_GlowWidth;
                m_GlowFeather = source.m_GlowFeather;
            }

            public bool EqualsEffectOf(MelnoliaTextStyle style)
            {
                return m_Weight == style.m_Weight &&
                       m_OutlineWidth == style.m_OutlineWidth &&
                       m_GlowWidth == style.m_GlowWidth &&
                       m_GlowFeather == style.m_GlowFeather;
            }
        }

        public struct ColorProperties
        {
            private Color32 m_color;

            public ColorProperties(MelnoliaTextStyle source)
            {
                m_color = source.m_Color;
            }

            /// <summary>
            /// True only when all four channels match, alpha included.
            /// </summary>
            public bool EqualsColorOf(MelnoliaTextStyle style)
            {
                return m_color.r == style.m_Color.r &&
                       m_color.g == style.m_Color.g &&
                       m_color.b == style.m_Color.b &&
                       m_color.a == style.m_Color.a;
            }
        }
    }
    // ReSharper restore NotAccessedField.Global
    // ReSharper restore MemberCanBePrivate.Global
    // ReSharper restore UnusedMember.Global
}
