using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using PrivoDex.TextMesh;
using PrivoDex.Font;
using PrivoDex.Support;

namespace PrivoDex
{
	/// <summary>
	/// Abstract base class for PrivoDex text components (Text and TextMesh).
	/// </summary>
	public abstract class MelnoliaTextBase : MaskableGraphic
	{
		/// <summary>
		/// Contructor.
		/// </summary>
		protected MelnoliaTextBase()
		{
		}

		#region Inspector attributes.

		/// <summary>
		/// Text to display.
		/// </summary>
		[SerializeField][Multiline] protected string m_rawText = string.Empty;

		/// <summary>
		/// Font Spec Name
		/// </summary>
		[SerializeField] protected PrivoDexSpec m_FontSpec = null;

		/// <summary>
		/// Font style properties.
		/// </summary>
		[SerializeField] protected MelnoliaTextStyle m_FontStyle = null;

		/// <summary>
		/// Enables debug display.
		/// </summary>
		[SerializeField] protected bool m_DebugDraw = false;

		#endregion


		#region RectTransform attributes.

		/// <summary>
		/// RectTransform last updated rectangle: true bounding rectangle of the text to display.
		/// </summary>
		protected Rect m_CachedRect = Rect.MinMaxRect(0, 0, 0, 0);

		#endregion

		#region Material/Texture attributes.

		/// <summary>
		/// Cached UI Graphic color to multiply into the tint color of the vertices.
		/// </summary>
		protected Color32 m_CachedColor = Color.white;

		/// <summary>
		/// Cached vertices of the text mesh.
		/// </summary>
		protected List<UIVertex> m_CachedVbo = null;
				
		/// <summary>
		/// Texture used in the vertices.
		/// </summary>
		public override Texture mainTexture
		{
			// Falls back to the shared white texture so the graphic still renders with no font or
			// no font texture assigned.
			get
			{
				// If there is no font source, return white.
				if ((m_FontSpec == null) || (m_FontSpec.texture == null))
					return Graphic.s_WhiteTexture;
				// return the current texture.
				return m_FontSpec.texture;
			}
		}

		#endregion

		#region Inspector shadow variables.

		/// <summary>
		/// Copies of the last applied inspector values; each Update method compares the live values
		/// against these to decide whether anything changed since the previous pass.
		/// </summary>
		protected struct EditorShadowProperties
		{
			public string m_rawText;
			public PrivoDexSpec m_FontSpec;
			public MelnoliaTextStyle.LayoutProperties m_Layout;
			public MelnoliaTextStyle.EffectProperties m_Effect;
			public MelnoliaTextStyle.GradientTilingProperties m_GradientTiling;
		}

		protected EditorShadowProperties m_EditorShadow;

		#endregion

		#region Fields that cause a rebuild of the entire text mesh (excluding effects, gradient, and coloring).

		#endregion

		#region Fields that cause a rebuild of just the effects or a recoloring.

		private Multiline m_multi = null;
		private MultilineMeshProvider m_meshProvider = null;

		/* MonoBehaviour interaction related variables. */
		protected bool m_needRecolor = false;
		protected bool m_needEffectRebuild = false;
		protected bool m_needRebuild = false;

		#endregion

		#region Pre-wrapping text data


		private List<Substring> m_textLineList = null;

		private List<Substring> m_wrappedLineList = null;

		#endregion

		#region Application life-cycle functions that are overridden.

		/// <summary>
		/// Whether the private data has been initialized.
		/// </summary>
		protected bool m_IsInitialized = false;

		/// <summary>
		/// Drops all cached text and mesh state and clears the initialized flag, so the next fill
		/// rebuilds everything from scratch.
		/// </summary>
		protected override void OnDisable()
		{
			base.OnDisable();

			m_CachedVbo = null;
			m_meshProvider = null;
			m_multi = null;
			m_textLineList = null;
			m_wrappedLineList = null;

			m_IsInitialized = false;
		}


		/// <summary>
		/// Fills the vertex helper with the quads of the text mesh.
		/// </summary>
		/// <param name="vh">The vertex helper to fill.</param>
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			// The cached vertex list holds four vertices per glyph quad, so it is walked in steps
			// of four.
			List<UIVertex> vertices = new List<UIVertex>();
			_OnFillVBO(vertices);
			vh.Clear();
			UIVertex[] quad = new UIVertex[4];
			for (int i = 0; i < vertices.Count; i += 4)
			{
				vertices.CopyTo(i, quad, 0, 4);
				vh.AddUIVertexQuad(quad);
			}
		}


		/// <summary>
		/// Fills the Vertex Buffer Object (VBO) with the current text information.
		/// </summary>
		/// <param name="vbo">The VBO to fill.</param>
		protected void _OnFillVBO(List<UIVertex> vbo)
		{
			// Lazily allocates the line lists and multiline structure, because the vertex fill can
			// run before any setter has done so.
			if (!m_IsInitialized)
			{
				InitPrivateData();
			}

			Refresh();

			// The checks run in decreasing cost order: a full rebuild also redoes the effects and
			// the color, but an effect rebuild leaves the color, so a recolor may follow it.
			if (m_needRebuild)
			{
				RebuildMesh();
			}
			else if (m_needEffectRebuild)
			{
				RebuildEffects();
			}
			if (m_needRecolor)
			{
				RecolorMesh();
			}

			// The mesh provider is only used here after initialization above has created it.
			if ((m_FontSpec != null) && m_DebugDraw)
			{
				Matrix4x4 worldMatrix = this.transform.localToWorldMatrix;
				m_meshProvider.DrawDebugMesh(worldMatrix, m_CachedVbo);
				DrawBoundingBox(worldMatrix);
			}

			if (m_CachedVbo != null)
				vbo.AddRange(m_CachedVbo);

		}


		/// <summary>
		/// Refreshes the internal VBO with the most recent text settings.
		/// </summary>
		/// <returns><c>true</c>, if mesh was rebuilt, <c>false</c> otherwise.</returns>
		protected bool Refresh()
		{
			// This part must be called from the top, because it changes the geometry properties of this object.
			// That means that the database update functions need to be called as the geometry updates are made.
			bool needUpdateFont = UpdateFontInfo();

			// The text lines have to be split before the rectangle and layout checks, because
			// wrapping works on these lines.
			bool needUpdateText = UpdateTextLinesFromInspector();
			bool needUpdateRectTransform = UpdateRectTransform();
			bool needUpdateLayout = UpdateLayout(false);
			bool needUpdateGradientTiling = UpdateGradientTiling();

			// These are not likely to change.
			bool needEffects = UpdateEffects(false);
			bool needRecolor = UpdateMeshColor();

			// The flag is ORed rather than assigned, so a rebuild requested earlier by a setter is
			// not lost when nothing changed during this pass.
			m_needRebuild = m_needRebuild || needUpdateFont || needUpdateText
				|| needUpdateRectTransform || needUpdateLayout;

			// Rebuilding geometry may have been initiated, so update all dependents.
			if (m_needRebuild)
			{
				// After any geometry change the wrapped lines are recomputed first, and only then
				// is the multiline structure refilled from them.
				MakeWrappedTextLines(true);
				UpdateMultilineText();
			}

			// Add gradient to the needed rebuild condition since this does modify the geometry.
			if (needUpdateGradientTiling)
			{
				// The gradient tiling is applied during the rebuild, but it does not alter the
				// line wrapping, so it is checked after the wrap step.
				m_needRebuild = true;
			}

			m_needEffectRebuild = m_needEffectRebuild || needEffects;
			m_needRecolor = m_needRecolor || needRecolor;

			return (m_needRebuild || m_needEffectRebuild || m_needRecolor);
		}


		#endregion

		/// <summary>
		/// Returns true if the component has been initialized.
		/// </summary>
		/// <returns></returns>
		protected bool IsInitialized()
		{
			// This checks the multiline object, not m_IsInitialized, and so can still report true
			// after the object is rebuilt lazily.
			return m_multi != null;
		}

		/// <summary>
		/// Gets or sets the font specification.
		/// </summary>
		/// <value>The font spec.</value>
		public PrivoDexSpec FontSpec
		{
			get
			{
				return m_FontSpec;
			}
			set
			{
				if (!m_IsInitialized)
				{
					InitPrivateData();
				}

				m_FontSpec = value;
				// The shadow copy is updated together with the field, so the compare in
				// UpdateFontInfo stays in step with it.
				m_EditorShadow.m_FontSpec = value;

				// Only rebuild if we really have to.
				if (UpdateFontInfo())
				{
					MakeWrappedTextLines(false);

					// Update the multi-line structure!
					UpdateMultilineText();

					m_needRebuild = true;
					SetVerticesDirty();
					SetMaterialDirty();
				}
			}
		}

		/// <summary>
		/// Gets or sets the font style.
		/// </summary>
		/// <value>The font style.</value>
		public MelnoliaTextStyle FontStyle
		{
			get
			{
				return m_FontStyle;
			}
			set
			{
				if (!m_IsInitialized)
				{
					InitPrivateData();
				}

				m_FontStyle = value;

				// All three checks run before any branch, so the shadow copies of every property
				// group are refreshed even when only one group changed.
				bool needUpdateLayout = UpdateLayout(false);
				bool needUpdateGradientTiling = UpdateGradientTiling();
				bool needUpdateEffects = UpdateEffects (false);

				if (needUpdateLayout)
				{
					MakeWrappedTextLines (true);

					// Update the multi-line structure!
					UpdateMultilineText();
				}

				// Add gradient to the need rebuild condition since gradient does modify geometry.
				if (needUpdateLayout || needUpdateGradientTiling)
				{
					m_needRebuild = true;
					this.SetVerticesDirty();
				}

				if (needUpdateEffects)
				{
					m_needEffectRebuild = true;
					this.SetVerticesDirty();
				}
			}
		}

		/// <summary>
		/// Gets the text rectangle.
		/// </summary>
		public Rect ComputeLocalBoundingRectangle()
		{
			// Throws if called before InitPrivateData, because m_multi is only created there.
			return m_multi.ComputeMeshBoundingRect(m_FontStyle, m_CachedRect, float.NaN);
		}

		/// <summary>
		/// Automatically calles SetDirty on the mesh when text is updated.
		/// </summary>
		public string text
		{
			set
			{
				SetRawText(value);
			}
			get
			{
				return m_rawText;
			}
		}

		#region Fields that cause a rebuild of the entire text mesh (excluding effects, gradient, and coloring).

		/// <summary>
		/// Call to change the raw text.
		/// NOTE: This function always generates a rebuild so should not be spammed too much.
		/// </summary>
		/// <param name="s">The string to set.</param>
		private void SetRawText(string s)
		{
			if (!m_IsInitialized)
			{
				InitPrivateData();
			}

			// Strings are compared by reference, not by value, so an equal but separate string
			// still triggers a rebuild.
			if ((object)m_rawText != (object)s)
			{
				m_rawText = s;
				m_EditorShadow.m_rawText = s;
				MakeTextLines();
				MakeWrappedTextLines(true);
				UpdateMultilineText();
				m_needRebuild = true;
				SetVerticesDirty();
			}
		}

		#endregion

		#region Pre-wrapping text handling


		/// <summary>
		/// Precompute text lines etc.
		/// </summary>
		/// <remarks>
		/// This function makes the text lines, and then computes how many wrapped lines there should be. After this method, the wrapped lines are sized and waiting to be filled.
		/// </remarks>
		protected void MakeTextLines()
		{
			// Blank lines are kept and leading whitespace is left as is, so the lines map one to
			// one onto the source text.
			TextLineReader iter = new TextLineReader(m_rawText, false, false);

			int numLines = iter.ComputeNumLines();

			// The line count is known in advance, so capacity is reserved once before filling.
			m_textLineList.EnsureCapacity(numLines);
			m_textLineList.Clear();
			for (int i = 0; i < numLines; i++)
			{
				m_textLineList.Add(iter.GetNextLineAsSubstring());
			}
		}


		/// <summary>
		/// Precompute the wrapped lines of text.
		/// </summary>
		/// <remarks>
		/// This function must be called when any of these occur: the layout of the text mesh is changed, the text lines are changed, or any rebuild of the multi-line structure occurs.
		/// </remarks>
		/// <returns><c>true</c>, if text lines were made, <c>false</c> otherwise.</returns>
		/// <param name="assumeChanged">If set to <c>true</c> assumes text lines have changed.</param>
		protected bool MakeWrappedTextLines(bool assumeChanged = false)
		{
			bool textLinesChanged = assumeChanged;
			if (m_FontStyle != null)
			{
				if (m_FontStyle.m_WrapMode != HorizontalWrapMode.Wrap)
				{
					// No wrapping. Just use the lines as is.

					textLinesChanged = textLinesChanged || (m_textLineList.Count != m_wrappedLineList.Count);
					if (textLinesChanged)
					{
						m_wrappedLineList.Clear();
						m_wrappedLineList.AddRange(m_textLineList);
					}
					else
					{
						// Start at the back to catch as many bugs as possible.
						int i = m_textLineList.Count;
						// Scans from the last line down and stops at the first difference; i is
						// left at that index.
						for ( ; (!textLinesChanged && (--i >= 0)); )
						{
							textLinesChanged = !m_wrappedLineList[i].IsIdentical(m_textLineList[i]);
						}

						// Fill up the rest if a change is detected.
						for ( ; i >= 0; i--)
						{
							m_wrappedLineList[i] = m_textLineList[i];
						}
					}
				}
				else
				{
					// Do proper wrapping.
					WordBreaker wb = new WordBreaker(new TextWidthTextMesh(m_multi.FontInfo, m_FontStyle));
					// The rectangle width is divided by the character size, so wrapping is
					// measured in unscaled font units. For example, a 200 wide rect at size 2
					// gives 100.
					float width = m_CachedRect.width;
					if (m_FontStyle != null)
						width /= m_FontStyle.m_CharacterSize;

					List<Substring> localLineList = new List<Substring>(Math.Max(m_wrappedLineList.Count + 1, m_textLineList.Count));
					foreach (Substring ss in m_textLineList)
					{
						localLineList.AddRange(wb.BreakIntoLines(ss, width));
					}

					textLinesChanged = textLinesChanged || (m_wrappedLineList.Count != localLineList.Count);

					// Start at the back to catch as many bugs as possible.
					for (int i = localLineList.Count; (!textLinesChanged && (--i >= 0)); )
					{
						textLinesChanged = !m_wrappedLineList[i].IsIdentical(localLineList[i]);
					}

					// Overwrite the wrapped lines if a change was detected.
					if (textLinesChanged)
					{
						// The freshly built list replaces the old one instead of being copied into
						// it.
						m_wrappedLineList = localLineList;
					}
				}
			}
			else
			{
				m_wrappedLineList.Clear();
			}

			return textLinesChanged;
		}


		#endregion

		#region Refresh interface methods.

		/// <summary>
		/// This function allocates the member variables of the class.
		/// </summary>
		protected void InitPrivateData()
		{
			// Both objects are recreated together when either is missing, which keeps the font
			// style of the multiline in step with the mesh provider.
			if (m_multi == null || m_meshProvider == null)
			{
				m_multi = new Multiline(null, m_FontStyle);
				m_meshProvider = new MultilineMeshProvider(Application.isEditor);
			}

			// Clearing the shadow font and text makes the next Refresh treat both as changed.
			m_EditorShadow.m_rawText = null;
			m_EditorShadow.m_FontSpec = null;

			// Wrapping text lines.
			if (m_textLineList == null)
			{
				m_textLineList = new List<Substring>();
				m_wrappedLineList = new List<Substring>();
			}

			// A full rebuild is forced once, since no cached vertices exist yet.
			m_needRebuild = true;
			m_needRecolor = false;
			m_IsInitialized = true;
		}

		/// <summary>
		/// Ensure any change in pixel adjustment is followed.
		/// </summary>
		/// <returns><c>true</c> if there was a change, <c>false</c> otherwise.</returns>
		protected bool UpdateRectTransform()
		{
			Rect rp = GetPixelAdjustedRect();
			// An exact Rect comparison is used, so any pixel-snapping change to the rectangle
			// causes a rebuild.
			bool needUpdate = m_CachedRect != rp;
			if (needUpdate)
			{
				m_CachedRect = rp;
			}

			return needUpdate;
		}

		/// <summary>
		/// Ensures the font info is up to date.
		/// </summary>
		/// <returns><c>true</c> if the font info changed, <c>false</c> otherwise.</returns>
		protected bool UpdateFontInfo()
		{
			if (m_EditorShadow.m_FontSpec != m_FontSpec)
			{
				m_EditorShadow.m_FontSpec = m_FontSpec;
			}

			FontInfo newFont = (m_FontSpec != null ? m_FontSpec.GetFontInfo() : null);
			// The font info is compared by reference.
			bool updated = (m_multi.FontInfo != newFont);
			if (updated)
			{
				m_multi.FontInfo = newFont;
			}

			return updated;
		}


		protected bool UpdateTextLinesFromInspector()
		{
			bool updated = false;
			if (m_rawText != m_EditorShadow.m_rawText)
			{
				MakeTextLines();
				m_EditorShadow.m_rawText = m_rawText;
				updated = true;
			}
			return updated;
		}


		/// <summary>
		/// Updates the layout settings, which includes wrapping, the line height, and manual wrapping of lines.
		/// </summary>
		/// <returns><c>true</c>, if layout was updated, <c>false</c> otherwise.</returns>
		/// <param name="assumeChanged">If set to <c>true</c> assumes changed.</param>
		protected bool UpdateLayout(bool assumeChanged)
		{
			// A null style always counts as changed, so the layout path runs on every pass while
			// no style is set.
			bool updated = assumeChanged || m_FontStyle == null || !m_EditorShadow.m_Layout.EqualsLayoutOf(m_FontStyle);
			if (updated)
			{
				if (m_FontStyle == null)
				{
					m_wrappedLineList.Clear();
				}
				else
				{
					bool linesUpdated = false;
					// First wrap the text to fit it to the rectangle.
					if (!m_EditorShadow.m_Layout.EqualsWrappingOf(m_FontStyle))
					{
						linesUpdated = MakeWrappedTextLines(assumeChanged);
					}

					// Then expand or contract the lines to wrap within the rectangle, where multiline/overflow matters. Clamp the wrapped lines to the bounds of the rectangle.
					if (linesUpdated || !m_EditorShadow.m_Layout.EqualsLineHeightOf(m_FontStyle))
					{
						UpdateMultilineText();
					}

					// Record the settings for efficiency.
					m_EditorShadow.m_Layout = new MelnoliaTextStyle.LayoutProperties(m_FontStyle);
				}

				m_multi.FontStyle = m_FontStyle;
			}

			return updated;
		}

		/// <summary>
		/// Updates the effects settings: this includes, but is not limited to, shadow, bevel, reflection, pulse, border, animation.
		/// </summary>
		/// <param name="assumeChanged">If set to <c>true</c> assumes changed.</param>
		protected bool UpdateEffects(bool assumeChanged)
		{
			bool updated = assumeChanged || m_FontStyle == null || !m_EditorShadow.m_Effect.EqualsEffectOf(m_FontStyle);
			if (updated && (m_FontStyle != null))
			{
				m_EditorShadow.m_Effect = new MelnoliaTextStyle.EffectProperties(m_FontStyle);
				m_multi.FontStyle = m_FontStyle;
			}

			return updated;
		}

		/// <summary>
		/// Updates only the multiline part of the text. Changes in layout, rect transform dimensions, and if the wrapped lines have changed requires this update method to be called.
		/// </summary>
		protected void UpdateMultilineText()
		{
			float height = m_CachedRect.height;
			if (m_FontStyle != null)
			{
				height /= m_FontStyle.m_CharacterSize * m_FontStyle.m_LineSpacing;
			}
			// The number of whole lines that fit the rectangle height. For example, height 100,
			// size 10 and spacing 1.2 give 8.33, so 8 lines. Negative values clamp to 0.
			int maxLines = Mathf.Max(0, Mathf.FloorToInt(height));

			// Wrapped lines past what fits in the rectangle are dropped rather than overflowing
			// it.
			int numLines = Mathf.Min(m_wrappedLineList.Count, maxLines);
			m_multi.SetNumberOfLines(numLines);
			for (int i = 0; i < numLines; i++)
			{
				m_multi.ReplaceLine(i, m_wrappedLineList[i]);
			}
		}

		/// <summary>
		/// Updates the gradient tiling amount. This only affects the gradient colors limited to a single glyph. The scissor/mask/cut geometry is unaffected by the gradient tiling amount.
		/// </summary>
		/// <returns><c>true</c> if the gradient is updated, <c>false</c> otherwise.</returns>
		protected bool UpdateGradientTiling()
		{
			// With no style this returns true every time, but the shadow copy is left untouched.
			bool updated = m_FontStyle == null || !m_EditorShadow.m_GradientTiling.EqualsGradientTilingOf(m_FontStyle);
			if (updated && (m_FontStyle != null))
			{
				m_EditorShadow.m_GradientTiling = new MelnoliaTextStyle.GradientTilingProperties(m_FontStyle);
				m_multi.FontStyle = m_FontStyle;
			}

			return updated;
		}

		/// <summary>
		/// Tests if two 32-bit colors are the same (faster than Unity's version, which checks 4 floats).
		/// </summary>
		/// <returns><c>true</c>, if equals was colorsed, <c>false</c> otherwise.</returns>
		/// <param name="a">The first color.</param>
		/// <param name="b">The second color.</param>
		protected bool ColorsEqual(Color32 a, Color32 b)
		{
			return (a.r == b.r) && (a.g == b.g) && (a.b == b.b) && (a.a == b.a);
		}

		/// <summary>
		/// Updates the mesh vertex color.
		/// </summary>
		/// <remarks>
		/// The mesh vertex color is computed as: this.color * (Color)m_Param.Color.
		/// </remarks>
		/// <returns><c>true</c>, if mesh color has been updated, <c>false</c> otherwise.</returns>
		protected bool UpdateMeshColor()
		{
			if (m_FontStyle != null)
			{
				// The Graphic color tints the style color channel by channel.
				Color newColor = this.color * m_FontStyle.m_Color;
				if ((Color)m_CachedColor != newColor)
				{
					m_CachedColor = newColor;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Make the mesh representation to fit the current text state.
		/// </summary>
		protected void RebuildMesh()
		{
			m_CachedVbo = null;
			if (m_FontStyle != null)
			{
				// Flags are cleared only when a build happened, so a missing style keeps the
				// rebuild pending.
				m_meshProvider.Build(m_multi, m_FontStyle, m_CachedRect, m_CachedColor, out m_CachedVbo);

				// This is not ideal, but at least (for now) effects are calculated in MeshProvider.
				m_EditorShadow.m_Layout = new MelnoliaTextStyle.LayoutProperties(m_FontStyle);
				m_EditorShadow.m_Effect = new MelnoliaTextStyle.EffectProperties(m_FontStyle);

				m_needRebuild = false;
				m_needEffectRebuild = false;
				m_needRecolor = false;
			}
		}

		/// <summary>
		/// Rebuilds the mesh effects.
		/// </summary>
		protected void RebuildEffects()
		{
			if ((m_CachedVbo != null) && (m_FontStyle != null))
			{
				// Effects are rebuilt in place on the cached vertices and need an existing mesh;
				// without one the flag stays set.
				m_meshProvider.RebuildEffects(m_FontStyle, ref m_CachedVbo);
				m_needEffectRebuild = false;
			}
		}

		/// <summary>
		/// Recolors the mesh.
		/// </summary>
		protected void RecolorMesh()
		{
			if (m_CachedVbo != null)
			{
				m_meshProvider.Recolor(m_CachedColor, ref m_CachedVbo);
			}
			// Cleared even when there is no mesh, because the next full build bakes the cached
			// color in anyway.
			m_needRecolor = false;
		}
		#endregion

		#region Debug interface methods.

		/// <summary>
		/// Draws a debug bounding box.
		/// </summary>
		/// <param name="worldMatrix">The matrix that transforms from local to world coordinates.</param>
		protected void DrawBoundingBox(Matrix4x4 worldMatrix)
		{
			DrawWorldBoundingRect(ComputeLocalBoundingRectangle(), worldMatrix, 0xFF00FFFF);
			// The cached rectangle is passed in with y minus height as its max, and the debug
			// drawer then measures downward from y.
			DrawWorldBoundingRect(Rect.MinMaxRect(m_CachedRect.x, m_CachedRect.y, m_CachedRect.xMax, 
					m_CachedRect.y - m_CachedRect.height), worldMatrix, 0xFF0000FF);
		}

		/// <summary>
		/// Draws the world bounding rect.
		/// </summary>
		/// <param name="boundingRect">Local rectangle.</param>
		/// <param name="worldMatrix">World matrix.</param>
		/// <param name="argb">Color.</param>
		protected void DrawWorldBoundingRect(Rect boundingRect, Matrix4x4 worldMatrix, uint argb)
		{
			Vector3[] rectPoints = new Vector3[4];
			// The box is drawn from yMin downward by its height, which treats yMin as the top
			// edge.
			rectPoints[0] = new Vector3(boundingRect.xMin, boundingRect.yMin - boundingRect.height);
			rectPoints[1] = new Vector3(boundingRect.xMin, boundingRect.yMin);
			rectPoints[2] = new Vector3(boundingRect.xMax, boundingRect.yMin - boundingRect.height);
			rectPoints[3] = new Vector3(boundingRect.xMax, boundingRect.yMin);
			rectPoints[0] = worldMatrix.MultiplyPoint3x4(rectPoints[0]);
			rectPoints[1] = worldMatrix.MultiplyPoint3x4(rectPoints[1]);
			rectPoints[2] = worldMatrix.MultiplyPoint3x4(rectPoints[2]);
			rectPoints[3] = worldMatrix.MultiplyPoint3x4(rectPoints[3]);

			DebugLine debug = new DebugLine(argb);
			debug.DrawBox(rectPoints[0], rectPoints[1], rectPoints[2], rectPoints[3]);
		}

		#endregion
		#region Editor interface methods.

		/// <summary>
		/// Called by MelnoliaTextPropertiesInspector when properties change so that the text updates properly.
		/// </summary>
		public void OnMelnoliaTextStyleInspectorChange()
		{
			// Runs the same checks as the FontStyle setter, but without the rewrap step.
			bool needUpdateLayout = UpdateLayout(false);
			bool needUpdateGradientTiling = UpdateGradientTiling();
			bool needUpdateEffects = UpdateEffects(false);
			m_needRebuild = m_needRebuild || needUpdateLayout || needUpdateGradientTiling;
			m_needEffectRebuild = m_needEffectRebuild || needUpdateEffects;
			SetVerticesDirty();
		}

		#endregion
	}
}
