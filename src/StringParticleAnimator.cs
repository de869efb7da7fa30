/*
 * Drives string particles for a sibling IStringParticleRenderer. FireParticle spawns a particle of
 * a given type, and LateUpdate advances each live particle, evaluates its type's curves and
 * gradients, and passes the results to the renderer every frame. Each type keeps a ring buffer in
 * one row of a two-dimensional array, tracked by an oldest index, a next-write index and a live
 * count. The live total over all types is capped at m_MaxParticleCount. OnEnable allocates the
 * buffers and initialises the renderer, so FireParticle and LateUpdate depend on it having run.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(IStringParticleRenderer))]
public class StringParticleAnimator : MonoBehaviour
{
	/// <summary>
	/// The time curves and gradient are evaluated each frame at the particle's life ratio from 0 to
	/// 1; the impact curves and gradient are evaluated once, at fire time, with the impact level.
	/// </summary>
	[Serializable]
	public struct		ParticleTypeData
	{
		public AnimationCurve	m_XPositionTime;
		public AnimationCurve	m_YPositionTime;
		public AnimationCurve	m_XScaleTime;
		public AnimationCurve	m_YScaleTime;
		public Gradient			m_ColorTime;
		public AnimationCurve	m_XScaleImpact;
		public AnimationCurve	m_YScaleImpact;
		public Gradient			m_ColorImpact;
		public float			m_ParticleLife;
	}
	
	public ParticleTypeData[]	m_ParticleTypes;
	
	[SerializeField]
	protected int				m_MaxStringLength;
	[SerializeField]
	protected int				m_MaxParticleCount;
	
	/// <summary>
	/// Per-particle state; m_TimeRatio runs from 0 at spawn to 1 at the end of life.
	/// </summary>
	private struct				ParticleData
	{
		public int		m_Type;
		public string	m_Text;
		public Vector2	m_OriginPosition;
		public Color	m_ImpactColor;
		public Vector2	m_ImpactScale;
		public float	m_TimeRatio;
	}

	private ParticleData[,]					m_Particles;
	private int[]							m_LiveParticleCount;
	private int[]							m_OldestParticleIndex;
	private int[]							m_NewParticleIndex;
	
	private	StringParticle[]				m_RenderParticles;

	public int GetNumParticles()
	{
		int totalCount = 0;

		for ( int i = 0; i < m_ParticleTypes.Length; i++ )
		{
			totalCount += m_LiveParticleCount[i];
		}
		
		return totalCount;
	}

	/// <summary>
	/// False after OnDisable, which nulls m_Particles.
	/// </summary>
	public bool HasActiveParticles { get { return m_Particles != null && GetNumParticles() > 0; } }

	public void FireParticle( string text, Vector2 position, int type = 0, float impactLevel = 0.0f )
	{
		// The limit matches the per-string vertex space that Init gives the renderer.
		if ( text.Length > m_MaxStringLength )
		{
			throw new ArgumentException( "'" + text + "' exceeds maximum string length of " + m_MaxStringLength );
		}
		
		if ( type >= m_ParticleTypes.Length || type < 0 )
		{
			throw new ArgumentException( "Invalid particle type " + type + ". This animator only has " + m_ParticleTypes.Length + " particle types." );
		}
		
		// The cap is tested against the sum over all types, though each type's ring has
		// m_MaxParticleCount slots of its own.
		if ( GetNumParticles() < m_MaxParticleCount )
		{
			var particleType = m_ParticleTypes[type];
			
			m_Particles[type, m_NewParticleIndex[type]].m_Type				= type;
			m_Particles[type, m_NewParticleIndex[type]].m_Text				= text;
			// The position is stored in this object's local space; the curve offsets are added to
			// it each frame.
			m_Particles[type, m_NewParticleIndex[type]].m_OriginPosition	= transform.worldToLocalMatrix.MultiplyPoint(position);
			m_Particles[type, m_NewParticleIndex[type]].m_ImpactColor		= particleType.m_ColorImpact.Evaluate( impactLevel );
			m_Particles[type, m_NewParticleIndex[type]].m_ImpactScale.x		= particleType.m_XScaleImpact.Evaluate( impactLevel );
			m_Particles[type, m_NewParticleIndex[type]].m_ImpactScale.y		= particleType.m_YScaleImpact.Evaluate( impactLevel );
			m_Particles[type, m_NewParticleIndex[type]].m_TimeRatio			= 0.0f;

			// Wraps the next-write index so slots are reused in order.
			if ( ++m_NewParticleIndex[type] >= m_MaxParticleCount )
			{
				m_NewParticleIndex[type]	= 0;
			}

			m_LiveParticleCount[type]++;
		}
		else
		{
			Debug.LogWarning("Maximum particle count of " + m_MaxParticleCount + " reached on particle animator " + name);
		}
	}

	public void KillAllParticles()
	{
		for ( int i = 0; i < m_LiveParticleCount.Length; i++ )
		{
			m_LiveParticleCount[i]	= 0;
			// Moving the oldest index to the next-write index empties each ring without clearing
			// its slots.
			m_OldestParticleIndex[i]	= m_NewParticleIndex[i];
		}
	}
	
	void OnEnable()
	{
		// Enabling again discards all particles and reinitialises the renderer with the same
		// limits.
		m_Particles				= new ParticleData[m_ParticleTypes.Length, m_MaxParticleCount];
		m_LiveParticleCount		= new int[m_ParticleTypes.Length];
		m_OldestParticleIndex	= new int[m_ParticleTypes.Length];
		m_NewParticleIndex		= new int[m_ParticleTypes.Length];
		
		m_RenderParticles		= new StringParticle[m_MaxParticleCount];

		(GetComponent(typeof(IStringParticleRenderer)) as IStringParticleRenderer).Init( m_MaxParticleCount, m_MaxStringLength );
	}
	
	void OnDisable()
	{
		m_Particles				= null;
		m_RenderParticles		= null;
	}
	
	void LateUpdate()
	{
		IStringParticleRenderer	renderer		= GetComponent(typeof(IStringParticleRenderer)) as IStringParticleRenderer;
		
		if ( GetNumParticles() == 0 )
		{
			// A zero count makes the renderer clear its mesh.
			renderer.SetParticles( m_RenderParticles, 0 );
			return;
		}
		
		int		particlesToRender		= 0;
		
		ParticleData	particleData;
		ParticleTypeData particleType;
		Vector2			offset;
		Vector2			scale;
		
		for ( int i = 0; i < m_ParticleTypes.Length; i++ )
		{
			int particleIndex			= m_OldestParticleIndex[i];
			
			for ( int j = 0; j < m_LiveParticleCount[i]; j++ )
			{
				particleData			= m_Particles[i, particleIndex];
				particleType			= m_ParticleTypes[particleData.m_Type];

				// Life advances by frame time divided by particle life, clamped at 1: with a
				// 2-second life and 0.5-second frames the ratio goes 0.25, 0.5, 0.75, 1.
				particleData.m_TimeRatio	= Mathf.Min( particleData.m_TimeRatio + Time.deltaTime / particleType.m_ParticleLife, 1.0f );

				offset.x				= particleType.m_XPositionTime.Evaluate( particleData.m_TimeRatio );
				offset.y				= particleType.m_YPositionTime.Evaluate( particleData.m_TimeRatio );
				
				scale.x					= particleType.m_XScaleTime.Evaluate( particleData.m_TimeRatio ) * particleData.m_ImpactScale.x;
				scale.y					= particleType.m_YScaleTime.Evaluate( particleData.m_TimeRatio ) * particleData.m_ImpactScale.y;

				m_RenderParticles[particlesToRender].m_Text		= particleData.m_Text;
				m_RenderParticles[particlesToRender].m_Position	= particleData.m_OriginPosition + offset;
				m_RenderParticles[particlesToRender].m_Scale	= scale;
				// The time colour is multiplied by the impact colour before the conversion to
				// Color32.
				m_RenderParticles[particlesToRender].m_Color	= (Color32)(particleType.m_ColorTime.Evaluate( particleData.m_TimeRatio ) * particleData.m_ImpactColor );
				
				particlesToRender++;

				// ParticleData is a struct, so the updated copy has to be written back.
				m_Particles[i, particleIndex] = particleData;

				if ( ++particleIndex >= m_MaxParticleCount )
				{
					particleIndex = 0;
				}
			}
			
			// Particles are retired only from the oldest end; within a type all share one life, so
			// they expire in spawn order. An expired particle has already been rendered at ratio 1
			// this frame. When the ring is full, oldest equals next-write, and the live-count test
			// still lets the loop retire; otherwise that equality means the ring is empty and the
			// loop stops.
			while ( m_Particles[i, m_OldestParticleIndex[i]].m_TimeRatio >= 1.0f && ( m_OldestParticleIndex[i] != m_NewParticleIndex[i] || m_LiveParticleCount[i] == m_MaxParticleCount ) )
			{
				if ( ++m_OldestParticleIndex[i] >= m_MaxParticleCount )
				{
					m_OldestParticleIndex[i]	= 0;
				}

				m_LiveParticleCount[i]--;
			}
		}

		renderer.SetParticles( m_RenderParticles, particlesToRender );
	}
		
	void Reset()
	{
		// Default for a newly added component: one particle type with a life of one second.
		m_ParticleTypes = new ParticleTypeData[] { new ParticleTypeData() { m_ParticleLife = 1.0f } };
	}
}
