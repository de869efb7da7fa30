/*
 * Draws many short strings as one UI mesh on a CanvasRenderer, each placed, scaled and tinted by
 * its particle. Init sizes the buffers and binds the font texture. Each SetParticles call copies
 * the particles, lays out any string not yet cached (optionally centred on its bounds), drops
 * layouts no particle used, and calls RenderVertices. RenderVertices turns each cached glyph box
 * into four transformed vertices and rebuilds the mesh through a VertexHelper. Layouts are keyed
 * by the string, so identical texts are laid out once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelnoliaCore;

[RequireComponent(typeof(CanvasRenderer))]
public class CanvasStringParticleRenderer : MonoBehaviour, IStringParticleRenderer
{
	[SerializeField]
	protected PrivoDex.Font.PrivoDexSpec		m_FontSpec;
	[SerializeField]
	protected PrivoDex.TextMesh.MelnoliaTextStyle	m_FontStyle;
	[SerializeField]
	protected bool							m_CenterText;
	[SerializeField]
	protected Material						m_Material;
	
	/// <summary>
	/// Holds the particles from the last SetParticles call; its length, fixed by Init, is this
	/// renderer's particle limit.
	/// </summary>
	private StringParticle[]				m_Particles;
	private int								m_ParticleCount;

	/// <summary>
	/// Sized for four vertices per character of every particle at the maximum string length.
	/// </summary>
	private UIVertex[]						m_OutputVertices;
	/// <summary>
	/// Sum of four vertices per character over all current particles; RenderVertices only tests it
	/// for zero.
	/// </summary>
	private int								m_NumVertices;

	private Mesh							m_Mesh;
	
	/// <summary>
	/// Keyed by the text itself, so two different strings never share one layout.
	/// </summary>
	private Dictionary<string, StringParticleVertexData>	m_UIVertexCache;
	/// <summary>
	/// Collects unused cache keys so they can be removed after enumeration, since removing from a
	/// Dictionary while enumerating it throws.
	/// </summary>
	private List<string>								m_ExpiredKeys;

	void OnDestroy()
	{
		// The mesh is created with HideAndDontSave in Init, so it has to be released explicitly
		// here.
		UnityHelper.SmartDestroy<Mesh>( ref m_Mesh );
	}

	/// <summary>
	/// Must run before SetParticles, which indexes m_Particles and the cache; calling it again
	/// reallocates the buffers and drops every cached layout.
	/// </summary>
	public void Init( int maxParticles, int maxStringLength )
	{
		m_Particles			= new StringParticle[ maxParticles ];
		m_ParticleCount		= 0;

		m_OutputVertices	= new UIVertex[ maxParticles * maxStringLength * 4 ];
		m_NumVertices		= 0;
		
		if ( m_Mesh == null )
		{
			m_Mesh			= new Mesh() { name = "CanvasStringParticleRenderer", hideFlags = HideFlags.HideAndDontSave };
		}
		
		if ( m_UIVertexCache == null )
		{
			m_UIVertexCache		= new Dictionary<string, StringParticleVertexData>();
			m_ExpiredKeys		= new List<string>();
		}
		else
		{
			m_UIVertexCache.Clear();
			m_ExpiredKeys.Clear();
		}
		
		// The material is bound only when a font texture exists; otherwise the CanvasRenderer
		// keeps its current material.
		if ( m_FontSpec != null && m_FontSpec.texture != null )
		{
			GetComponent<CanvasRenderer>().SetMaterial( m_Material, m_FontSpec.texture );
		}
	}

	public void SetParticles( StringParticle[] particles, int numParticles )
	{
		// The count is checked against the caller's array first, then against the capacity set by
		// Init, so a bad count never reaches Array.Copy.
		if ( numParticles < 0 || numParticles > particles.Length )
		{
			throw new ArgumentOutOfRangeException( "numParticles", "numParticles cannot be negative or greater than the length of the supplied array.");
		}

		if ( numParticles > m_Particles.Length )
		{
			throw new ArgumentException( "Max particles exceeded. The maximum number of particles for this renderer is set to " + m_Particles.Length );
		}

		Array.Copy( particles, m_Particles, numParticles );
		m_ParticleCount			= numParticles;
		
		Rect myRect				= GetComponent<RectTransform>().rect;
		var fontInfo			= m_FontSpec.GetFontInfo();
		
		m_NumVertices			= 0;

		// Zeroing every reference count lets the loop below count uses for this call only; this
		// changes the value object, not the dictionary, so it is allowed during enumeration.
		foreach ( var keyValuePair in m_UIVertexCache )
		{
			m_UIVertexCache[ keyValuePair.Key ].m_NumRefs = 0;
		}
		
		for ( int i = 0; i < m_ParticleCount; i++ )
		{
			var particle		= m_Particles[i];

			StringParticleVertexData vertexData = null;
			if ( m_UIVertexCache.TryGetValue( particle.m_Text, out vertexData ) )
			{
				// A cached layout is reused as is, so a string keeps the centring computed when it
				// was first seen.
				m_NumVertices	+= vertexData.m_PackedVertices.Length * 4;
				vertexData.m_NumRefs++;
			}
			else
			{
				// One packed glyph entry per character, laid out from the rect with zero offsets.
				var packedVerts	= new PrivoDex.TextMesh.Helper.PackedUIVData[particle.m_Text.Length];
				PrivoDex.TextMesh.Helper.BuildPackedUIVData( fontInfo, new PrivoDex.Support.Substring(particle.m_Text), m_FontStyle, 0.0f, 0.0f, myRect, ref packedVerts );

				if ( m_CenterText && packedVerts.Length > 0 )
				{
					float minX	= packedVerts[0].m_PositionMin.x;
					float maxX	= packedVerts[0].m_PositionMax.x;
					float minY	= packedVerts[0].m_PositionMin.y;
					float maxY	= packedVerts[0].m_PositionMax.y;

					for ( int j = 1; j < packedVerts.Length; j++ )
					{
						minX	= Math.Min( minX, packedVerts[j].m_PositionMin.x );
						maxX	= Math.Max( maxX, packedVerts[j].m_PositionMax.x );
						minY	= Math.Min( minY, packedVerts[j].m_PositionMin.y );
						maxY	= Math.Max( maxY, packedVerts[j].m_PositionMax.y );
					}

					// The midpoint of the glyph bounds becomes the new origin: glyphs spanning x 0
					// to 40 and y -4 to 12 give an offset of (20, 4), leaving spans of -20 to 20
					// and -8 to 8.
					float xOffset = (minX + maxX) * 0.5f;
					float yOffset = (minY + maxY) * 0.5f;

					for ( int j = 0; j < packedVerts.Length; j++ )
					{
						packedVerts[j].m_PositionMin.x	-= xOffset;
						packedVerts[j].m_PositionMax.x	-= xOffset;
						packedVerts[j].m_PositionMin.y	-= yOffset;
						packedVerts[j].m_PositionMax.y	-= yOffset;
					}
				}

				m_NumVertices	+= packedVerts.Length * 4;
				// New entries start at one reference, counting the particle that created them, so
				// the purge below keeps them.
				m_UIVertexCache[ particle.m_Text ] = new StringParticleVertexData(packedVerts);
			}
		}
			
		// Layouts that no current particle used are removed, so the cache holds only strings
		// present in this call.
		m_ExpiredKeys.Clear();
		foreach ( var keyValuePair in m_UIVertexCache )
		{
			if ( m_UIVertexCache[ keyValuePair.Key ].m_NumRefs == 0 )
			{
				m_ExpiredKeys.Add( keyValuePair.Key );
			}
		}
		
		foreach ( var key in m_ExpiredKeys )
		{
			m_UIVertexCache.Remove( key );
		}
		
		RenderVertices();
	}

	private void RenderVertices()
	{
		// Null until Init has run.
		if ( m_OutputVertices == null )
		{
			return;
		}
		
		// With nothing to draw the mesh is still cleared and reassigned, so text from the previous
		// call disappears.
		if ( m_ParticleCount == 0 || m_NumVertices == 0 )
		{
			m_Mesh.Clear();
			GetComponent<CanvasRenderer>().SetMesh(m_Mesh);
			return;
		}

		// Counts vertices written, four per glyph, not particles.
		int particleIndex	= 0;

		StringParticle particle;
		StringParticleVertexData vertexData;
		Color32 color;
		Vector2 scale;
		Vector2 offset;
		
		for ( int i = 0; i < m_ParticleCount; i++ )
		{
			particle		= m_Particles[i];
			color			= particle.m_Color;
			scale			= particle.m_Scale;
			offset			= particle.m_Position;

			if ( m_UIVertexCache.TryGetValue( particle.m_Text, out vertexData ) )
			{
				// Each glyph becomes four vertices: top-left, top-right, bottom-right,
				// bottom-left. Only the two top vertices get the skew, which slants the glyph.
				// Each position is scaled, then offset by the particle position: min x -5, skew 2,
				// scale 2 and position x 100 give (-5 + 2) * 2 + 100 = 94.
				for ( int j = 0; j < vertexData.m_PackedVertices.Length; j++ )
				{
					m_OutputVertices[particleIndex].color			= color;
					m_OutputVertices[particleIndex].position.x		= vertexData.m_PackedVertices[j].m_PositionMin.x + vertexData.m_PackedVertices[j].m_SkewAmount;
					m_OutputVertices[particleIndex].position.y		= vertexData.m_PackedVertices[j].m_PositionMax.y;
					m_OutputVertices[particleIndex].position.x		*= scale.x;
					m_OutputVertices[particleIndex].position.y		*= scale.y;
					m_OutputVertices[particleIndex].position.x		+= offset.x;
					m_OutputVertices[particleIndex].position.y		+= offset.y;
					m_OutputVertices[particleIndex].uv0.x			= vertexData.m_PackedVertices[j].m_UV0Min.x;
					m_OutputVertices[particleIndex].uv0.y			= vertexData.m_PackedVertices[j].m_UV0Max.y;
					// uv1 carries the glyph's single x value and a separate y value per corner, in
					// the same corner order.
					m_OutputVertices[particleIndex].uv1.x			= vertexData.m_PackedVertices[j].m_UV1x;
					m_OutputVertices[particleIndex].uv1.y			= vertexData.m_PackedVertices[j].m_UV1y0;

					particleIndex++;
					
					m_OutputVertices[particleIndex].color			= color;
					m_OutputVertices[particleIndex].position.x		= vertexData.m_PackedVertices[j].m_PositionMax.x + vertexData.m_PackedVertices[j].m_SkewAmount;
					m_OutputVertices[particleIndex].position.y		= vertexData.m_PackedVertices[j].m_PositionMax.y;
					m_OutputVertices[particleIndex].position.x		*= scale.x;
					m_OutputVertices[particleIndex].position.y		*= scale.y;
					m_OutputVertices[particleIndex].position.x		+= offset.x;
					m_OutputVertices[particleIndex].position.y		+= offset.y;
					m_OutputVertices[particleIndex].uv0.x			= vertexData.m_PackedVertices[j].m_UV0Max.x;
					m_OutputVertices[particleIndex].uv0.y			= vertexData.m_PackedVertices[j].m_UV0Max.y;
					m_OutputVertices[particleIndex].uv1.x			= vertexData.m_PackedVertices[j].m_UV1x;
					m_OutputVertices[particleIndex].uv1.y			= vertexData.m_PackedVertices[j].m_UV1y1;

					particleIndex++;
					
					m_OutputVertices[particleIndex].color			= color;
					m_OutputVertices[particleIndex].position.x		= vertexData.m_PackedVertices[j].m_PositionMax.x;
					m_OutputVertices[particleIndex].position.y		= vertexData.m_PackedVertices[j].m_PositionMin.y;
					m_OutputVertices[particleIndex].position.x		*= scale.x;
					m_OutputVertices[particleIndex].position.y		*= scale.y;
					m_OutputVertices[particleIndex].position.x		+= offset.x;
					m_OutputVertices[particleIndex].position.y		+= offset.y;
					m_OutputVertices[particleIndex].uv0.x			= vertexData.m_PackedVertices[j].m_UV0Max.x;
					m_OutputVertices[particleIndex].uv0.y			= vertexData.m_PackedVertices[j].m_UV0Min.y;
					m_OutputVertices[particleIndex].uv1.x			= vertexData.m_PackedVertices[j].m_UV1x;
					m_OutputVertices[particleIndex].uv1.y			= vertexData.m_PackedVertices[j].m_UV1y2;

					particleIndex++;
					
					m_OutputVertices[particleIndex].color			= color;
					m_OutputVertices[particleIndex].position.x		= vertexData.m_PackedVertices[j].m_PositionMin.x;
					m_OutputVertices[particleIndex].position.y		= vertexData.m_PackedVertices[j].m_PositionMin.y;
					m_OutputVertices[particleIndex].position.x		*= scale.x;
					m_OutputVertices[particleIndex].position.y		*= scale.y;
					m_OutputVertices[particleIndex].position.x		+= offset.x;
					m_OutputVertices[particleIndex].position.y		+= offset.y;
					m_OutputVertices[particleIndex].uv0.x			= vertexData.m_PackedVertices[j].m_UV0Min.x;
					m_OutputVertices[particleIndex].uv0.y			= vertexData.m_PackedVertices[j].m_UV0Min.y;
					m_OutputVertices[particleIndex].uv1.x			= vertexData.m_PackedVertices[j].m_UV1x;
					m_OutputVertices[particleIndex].uv1.y			= vertexData.m_PackedVertices[j].m_UV1y3;

					particleIndex++;
				}
			}
		}

		m_Mesh.Clear();

		using (VertexHelper vh = new VertexHelper())
		{
			// Vertices are fed four at a time through m_QuadCache, and each group becomes one quad
			// of two triangles.
			for (int i = 0; i < particleIndex; i += 4)
			{
				Array.Copy(m_OutputVertices, i, m_QuadCache, 0, 4);
				vh.AddUIVertexQuad(m_QuadCache);
			}

			vh.FillMesh(m_Mesh);
		}

		GetComponent<CanvasRenderer>().SetMesh(m_Mesh);
	}

	/// <summary>
	/// Reused four-vertex buffer for AddUIVertexQuad, so no array is allocated per quad.
	/// </summary>
	UIVertex[] m_QuadCache = new UIVertex[4];


	/// <summary>
	/// Shared layout for one string; m_NumRefs counts the particles that use it in the current
	/// SetParticles call.
	/// </summary>
	private class StringParticleVertexData
	{
		public int							m_NumRefs;
		public PrivoDex.TextMesh.Helper.PackedUIVData[]	m_PackedVertices;

		public StringParticleVertexData( PrivoDex.TextMesh.Helper.PackedUIVData[] verts )
		{
			m_NumRefs		= 1;
			m_PackedVertices = verts;
		}
	}
}
