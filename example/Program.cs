// Plays the Unity engine's part for the scripts: creates the assets and objects a scene would hold,
// fills their serialized fields as scene loading does, runs the canvas rebuild and the frame
// messages, and prints what the CanvasRenderers were given to draw.
using System;
using System.Globalization;
using MelnoliaLocalization;
using PrivoDex;
using PrivoDex.Font;
using PrivoDex.TextMesh;
using UnityEngine;

internal static class Program
{
	private static void Main(string[] args)
	{
		string text = args.Length > 0 ? args[0] : "Hello World\nPrivoDex 2 + 2!";
		float width = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 200f;
		float height = args.Length > 2 ? float.Parse(args[2], CultureInfo.InvariantCulture) : 100f;

		// The font asset and the style asset, set up as the inspector does.
		PrivoDexSpec fontSpec = ScriptableObject.CreateInstance<PrivoDexSpec>();
		fontSpec.OnInspectorChange("ExampleFont", false);
		fontSpec.textAssetName = "ExampleFont";
		fontSpec.texture = new Texture2D(256, 256);
		MelnoliaTextStyle fontStyle = ScriptableObject.CreateInstance<MelnoliaTextStyle>();
		fontStyle.m_CharacterSize = 16;

		// A MelnoliaText, loaded inactive, filled, then activated and rebuilt.
		GameObject textObject = new GameObject("Text");
		textObject.SetActive(false);
		textObject.AddComponent<RectTransform>().rect = new Rect(0f, 0f, width, height);
		CanvasRenderer textRenderer = textObject.AddComponent<CanvasRenderer>();
		MelnoliaText melnoliaText = textObject.AddComponent<MelnoliaText>();
		SceneLoading.SetSerializedField(melnoliaText, "m_rawText", text);
		SceneLoading.SetSerializedField(melnoliaText, "m_FontSpec", fontSpec);
		SceneLoading.SetSerializedField(melnoliaText, "m_FontStyle", fontStyle);
		textObject.SetActive(true);
		melnoliaText.Rebuild();
		Console.WriteLine("== MelnoliaText \"{0}\" in a {1} x {2} rect ==", text.Replace("\n", "\\n"), width, height);
		PrintQuads(textRenderer.mesh, int.MaxValue);
		Console.WriteLine("bounding rectangle: {0}", melnoliaText.ComputeLocalBoundingRectangle());

		// A MelnoliaTextLocalizer on the same object; its OnEnable sets the text.
		TextLocalizationHelper.RegisterString("PLAYER", "Ada");
		textObject.SetActive(false);
		textObject.AddComponent<MelnoliaTextLocalizer>().templateText = "Welcome {PLAYER}!";
		textObject.SetActive(true);
		melnoliaText.Rebuild();
		Console.WriteLine();
		Console.WriteLine("== MelnoliaTextLocalizer ==");
		Console.WriteLine("text: \"{0}\", quads: {1}", melnoliaText.text, textRenderer.mesh.vertices.Length / 4);

		// A StringParticleAnimator driving a CanvasStringParticleRenderer.
		GameObject particleObject = new GameObject("Particles");
		particleObject.SetActive(false);
		particleObject.AddComponent<RectTransform>().rect = new Rect(0f, 0f, width, height);
		CanvasRenderer particleRenderer = particleObject.AddComponent<CanvasRenderer>();
		CanvasStringParticleRenderer stringRenderer = particleObject.AddComponent<CanvasStringParticleRenderer>();
		SceneLoading.SetSerializedField(stringRenderer, "m_FontSpec", fontSpec);
		SceneLoading.SetSerializedField(stringRenderer, "m_FontStyle", fontStyle);
		SceneLoading.SetSerializedField(stringRenderer, "m_CenterText", true);
		SceneLoading.SetSerializedField(stringRenderer, "m_Material", new Material());
		StringParticleAnimator animator = particleObject.AddComponent<StringParticleAnimator>();
		SceneLoading.SetSerializedField(animator, "m_MaxStringLength", 8);
		SceneLoading.SetSerializedField(animator, "m_MaxParticleCount", 4);
		animator.m_ParticleTypes = new[] { PopUpType() };
		particleObject.SetActive(true);

		animator.FireParticle("+100", new Vector2(20f, 10f), 0, 0f);
		animator.FireParticle("Great!", new Vector2(60f, 40f), 0, 1f);
		Console.WriteLine();
		Console.WriteLine("== StringParticleAnimator ==");
		Time.deltaTime = 0.25f;
		for (int frame = 1; frame <= 6; frame++)
		{
			particleObject.SendMessage("LateUpdate");
			Vector3[] vertices = particleRenderer.mesh.vertices;
			Console.WriteLine("frame {0}: live particles {1}, mesh vertices {2}{3}", frame, animator.GetNumParticles(), vertices.Length,
				vertices.Length >= 4 ? string.Format(", first quad {0} {1} {2} {3}", vertices[0], vertices[1], vertices[2], vertices[3]) : "");
		}
	}

	/// <summary>
	/// One pop-up kind over a one-second life: rises 30 units, grows from 1 to 1.5, fades out;
	/// impact level 1 doubles the size and tints it red.
	/// </summary>
	private static StringParticleAnimator.ParticleTypeData PopUpType()
	{
		Gradient fade = new Gradient();
		fade.SetKeys(new[] { new GradientColorKey(Color.white, 0f) }, new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0f, 1f) });
		Gradient impactTint = new Gradient();
		impactTint.SetKeys(new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(new Color(1f, 0.2f, 0.2f), 1f) },
			new[] { new GradientAlphaKey(1f, 0f) });
		return new StringParticleAnimator.ParticleTypeData
		{
			m_XPositionTime = new AnimationCurve(new Keyframe(0f, 0f)),
			m_YPositionTime = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 30f)),
			m_XScaleTime = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1.5f)),
			m_YScaleTime = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1.5f)),
			m_ColorTime = fade,
			m_XScaleImpact = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 2f)),
			m_YScaleImpact = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 2f)),
			m_ColorImpact = impactTint,
			m_ParticleLife = 1f,
		};
	}

	private static void PrintQuads(Mesh mesh, int maxQuads)
	{
		for (int quad = 0; quad < Math.Min(maxQuads, mesh.vertices.Length / 4); quad++)
		{
			Console.Write("quad {0}:", quad);
			for (int corner = quad * 4; corner < quad * 4 + 4; corner++)
				Console.Write(" {0} uv0 {1}", mesh.vertices[corner], mesh.uv[corner]);
			Console.WriteLine();
		}
	}
}
