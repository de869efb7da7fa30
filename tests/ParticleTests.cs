/*
 * Checks that particles fired into StringParticleAnimator follow their type's curves at each
 * LateUpdate. They are then handed to CanvasStringParticleRenderer, which writes one quad per
 * glyph, scaled about the particle's position and tinted with its colour. The expected boxes are
 * glyph A's span of x 1 to 7 and y 0 to 8, multiplied by the particle scale and shifted by its
 * position. Limits on string length, particle count and type index are checked on both classes.
 */
using System;
using PrivoDex.TextMesh;
using UnityEngine;
using Xunit;
using static PrivoDex.Tests.TestHost;

namespace PrivoDex.Tests
{
	/// <summary>
	/// Glyph "A" of the test font at size 10, laid out from the origin, spans x 1 to 7 and y 0 to
	/// 8; "B" after it spans x 9 to 15.
	/// </summary>
	public class ParticleTests
	{
		/// <summary>
		/// An animator and its renderer on an inactive object, filled as scene loading does, with
		/// one particle type of one second set up after Reset: it rises 10, scales x from 1 to 2
		/// and y from 1 to 3 and fades out; impact level 1 doubles the x scale.
		/// </summary>
		private static StringParticleAnimator Animator(int maxStringLength = 8, int maxParticles = 4, bool centre = false,
			MelnoliaTextStyle style = null)
		{
			WriteFont("TestFont");
			GameObject gameObject = new GameObject("Particles");
			gameObject.SetActive(false);
			gameObject.AddComponent<RectTransform>().rect = new Rect(0f, 0f, 100f, 50f);
			gameObject.AddComponent<CanvasRenderer>();
			CanvasStringParticleRenderer renderer = gameObject.AddComponent<CanvasStringParticleRenderer>();
			SceneLoading.SetSerializedField(renderer, "m_FontSpec", Spec("TestFont"));
			SceneLoading.SetSerializedField(renderer, "m_FontStyle", style ?? Style());
			SceneLoading.SetSerializedField(renderer, "m_CenterText", centre);
			SceneLoading.SetSerializedField(renderer, "m_Material", new Material());
			StringParticleAnimator animator = gameObject.AddComponent<StringParticleAnimator>();
			SceneLoading.SetSerializedField(animator, "m_MaxStringLength", maxStringLength);
			SceneLoading.SetSerializedField(animator, "m_MaxParticleCount", maxParticles);
			// Reset runs before the curves are assigned, because the lines after it index into the
			// particle type list it fills.
			gameObject.SendMessage("Reset");
			Gradient fade = new Gradient();
			fade.SetKeys(new[] { new GradientColorKey(Color.white, 0f) }, new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0f, 1f) });
			animator.m_ParticleTypes[0].m_XPositionTime = new AnimationCurve(new Keyframe(0f, 0f));
			animator.m_ParticleTypes[0].m_YPositionTime = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 10f));
			animator.m_ParticleTypes[0].m_XScaleTime = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 2f));
			animator.m_ParticleTypes[0].m_YScaleTime = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 3f));
			animator.m_ParticleTypes[0].m_ColorTime = fade;
			// Only x depends on impact: level 1 doubles the x scale, while the y impact curve
			// stays at 1.
			animator.m_ParticleTypes[0].m_XScaleImpact = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 2f));
			animator.m_ParticleTypes[0].m_YScaleImpact = new AnimationCurve(new Keyframe(0f, 1f));
			animator.m_ParticleTypes[0].m_ColorImpact = new Gradient();
			gameObject.SetActive(true);
			return animator;
		}

		private static StringParticle Particle(string text, float x, float y, float scaleX, float scaleY, Color color)
		{
			return new StringParticle { m_Text = text, m_Position = new Vector2(x, y), m_Scale = new Vector2(scaleX, scaleY), m_Color = color };
		}

		[Fact]
		public void FiredParticlesMoveScaleAndFadeAlongTheirCurvesThenRetire()
		{
			StringParticleAnimator animator = Animator();
			// The fire position (15, 20) is in world units, so with the object at x 5 the particle
			// sits at local (10, 20).
			animator.transform.position = new Vector3(5f, 0f, 0f);
			animator.FireParticle("A", new Vector2(15f, 20f));
			animator.FireParticle("A", new Vector2(15f, 20f), 0, 1f);
			Time.deltaTime = 0.5f;

			animator.gameObject.SendMessage("LateUpdate");
			Mesh mesh = MeshOf(animator);
			Assert.Equal(2, animator.GetNumParticles());
			// At t = 0.5 the particle has risen 5 and its scale is (1.5, 2). That gives x from 10
			// + 1.5 to 10 + 7 x 1.5 and y from 25 to 25 + 8 x 2. The impact particle doubles x,
			// giving 13 to 31. Alpha half way through the fade is 128.
			TextTests.AssertClose(Box(11.5f, 41f, 20.5f, 25f), Corners(mesh, 0));
			TextTests.AssertClose(Box(13f, 41f, 31f, 25f), Corners(mesh, 1));
			Assert.Equal(128, mesh.colors32[0].a);

			animator.gameObject.SendMessage("LateUpdate");
			// At t = 1, scale (2, 3) and a rise of 10 give x 12 to 24 and y 30 to 54. The particle
			// is drawn at full age with alpha 0 and removed in the same update.
			TextTests.AssertClose(Box(12f, 54f, 24f, 30f), Corners(mesh, 0));
			Assert.Equal(0, mesh.colors32[0].a);
			Assert.Equal(0, animator.GetNumParticles());
			Assert.False(animator.HasActiveParticles);

			animator.gameObject.SendMessage("LateUpdate");
			Assert.Empty(mesh.vertices);
		}

		[Fact]
		public void SetParticlesWritesScaledOffsetColouredQuadsAndReusesARepeatedTextsLayout()
		{
			MelnoliaTextStyle style = Style();
			CanvasStringParticleRenderer renderer = Animator(style: style).GetComponent<CanvasStringParticleRenderer>();
			renderer.SetParticles(new[] { Particle("AB", 10f, 20f, 2f, 1f, Color.green), Particle("A", 0f, 0f, 1f, 1f, Color.white) }, 2);
			Mesh mesh = MeshOf(renderer);
			Assert.Equal(12, mesh.vertices.Length);
			// AB is at (10, 20) with x scale 2, so A covers 12 to 24. B starts at pen 8 x 2 and
			// covers 28 to 40. The white A at the origin is the third quad.
			TextTests.AssertClose(Box(12f, 28f, 24f, 20f), Corners(mesh, 0));
			TextTests.AssertClose(Box(28f, 28f, 40f, 20f), Corners(mesh, 1));
			TextTests.AssertClose(Box(1f, 8f, 7f, 0f), Corners(mesh, 2));
			Assert.Equal("RGBA(0, 255, 0, 255)", mesh.colors32[7].ToString());
			Assert.Equal("RGBA(255, 255, 255, 255)", mesh.colors32[8].ToString());
			Assert.Equal(new Vector2(0f, 1f), mesh.uv[0]);

			style.m_CharacterSize = 20;
			renderer.SetParticles(new[] { Particle("AB", 10f, 20f, 2f, 1f, Color.green), Particle("B", 0f, 0f, 1f, 1f, Color.white) }, 2);
			// The style now says size 20, yet AB keeps its size-10 quads because its earlier
			// layout is reused. The new text B is laid out at 20: x 2 to 14, y 0 to 16.
			TextTests.AssertClose(Box(12f, 28f, 24f, 20f), Corners(mesh, 0));
			TextTests.AssertClose(Box(2f, 16f, 14f, 0f), Corners(mesh, 2));

			CanvasStringParticleRenderer centred = Animator(centre: true).GetComponent<CanvasStringParticleRenderer>();
			centred.SetParticles(new[] { Particle("", 0f, 0f, 1f, 1f, Color.white), Particle("AB", 0f, 0f, 1f, 1f, Color.white) }, 2);
			// The empty string adds no quad, so quad 0 is A of AB. Centring the 16 x 8 block on
			// the position gives x -7 to -1 and y -4 to 4.
			TextTests.AssertClose(Box(-7f, 4f, -1f, -4f), Corners(MeshOf(centred), 0));
		}

		[Fact]
		public void ParticleLimitsAndBadArgumentsAreRefused()
		{
			StringParticleAnimator animator = Animator(3, 2);
			CanvasStringParticleRenderer renderer = animator.GetComponent<CanvasStringParticleRenderer>();
			// The max string length is 3 and only type 0 exists, so the 4-character string and
			// type indices 1 and -1 are all refused.
			Assert.Throws<ArgumentException>(() => animator.FireParticle("ABCD", new Vector2(0f, 0f)));
			Assert.Throws<ArgumentException>(() => animator.FireParticle("A", new Vector2(0f, 0f), 1));
			Assert.Throws<ArgumentException>(() => animator.FireParticle("A", new Vector2(0f, 0f), -1));

			animator.FireParticle("A", new Vector2(0f, 0f));
			animator.FireParticle("B", new Vector2(0f, 0f));
			// Past the particle limit the call logs and drops the particle instead of throwing.
			string log = CaptureConsole(() => animator.FireParticle("C", new Vector2(0f, 0f)));
			Assert.Contains("Maximum particle count of 2 reached on particle animator Particles", log);
			Assert.Equal(2, animator.GetNumParticles());

			Time.deltaTime = 0.1f;
			animator.gameObject.SendMessage("LateUpdate");
			Assert.Equal(8, MeshOf(animator).vertices.Length);
			animator.KillAllParticles();
			Assert.Equal(0, animator.GetNumParticles());
			animator.gameObject.SendMessage("LateUpdate");
			Assert.Empty(MeshOf(animator).vertices);

			Assert.Throws<ArgumentOutOfRangeException>(() => renderer.SetParticles(new StringParticle[1], -1));
			// Three particles are refused, given the limit of 2 set on this animator.
			Assert.Throws<ArgumentException>(() => renderer.SetParticles(new[] { Particle("A", 0f, 0f, 1f, 1f, Color.white), Particle("A", 0f, 0f, 1f, 1f, Color.white), Particle("A", 0f, 0f, 1f, 1f, Color.white) }, 3));
		}
	}
}
