/*
 * Builds MelnoliaText meshes with the test font and checks quad corners, atlas UVs, the second UV
 * channel, colours, debug drawing and localisation. The expected values are worked out from the
 * font's metrics. Text and Build assemble the component as scene loading does. Corners, Box and
 * AssertClose compare corners to 0.001, in the order top-left, top-right, bottom-right,
 * bottom-left.
 */
using System;
using System.Linq;
using MelnoliaLocalization;
using PrivoDex.TextMesh;
using UnityEngine;
using Xunit;
using static PrivoDex.Tests.TestHost;

namespace PrivoDex.Tests
{
	/// <summary>
	/// MelnoliaText with the test font at size 10 in a 100 x 50 rect: the top line's glyphs span
	/// y 48 to 40, and each glyph is 6 wide, 1 in from its pen position, advancing 8.
	/// </summary>
	public class TextTests
	{
		internal static void AssertClose(float[] expected, float[] actual)
		{
			Assert.Equal(expected.Length, actual.Length);
			for (int i = 0; i < expected.Length; i++)
				Assert.True(Math.Abs(expected[i] - actual[i]) < 1e-3f, string.Format("[{0}] expected {1}, got {2}: {3}", i, expected[i], actual[i], string.Join(", ", actual)));
		}

		private static float[] Uvs(Mesh mesh, int quad)
		{
			return Enumerable.Range(quad * 4, 4).SelectMany(i => new[] { mesh.uv[i].x, mesh.uv[i].y }).ToArray();
		}

		private static Mesh Build(string text, Action<MelnoliaTextStyle> setUp, float width = 100f, float height = 50f)
		{
			MelnoliaTextStyle style = Style();
			setUp(style);
			return MeshOf(Text(text, style, width, height));
		}

		[Fact]
		public void FillGivesAQuadPerVisibleGlyphAtItsPositionAndAtlasUvs()
		{
			// The newline draws nothing, so three glyphs give 12 vertices and 18 triangle indices.
			// C starts the next line one line height lower, at y 38 to 30. UVs run from the top of
			// each cell: A is u 0 to 0.06 and v 1 to 0.92, and C, third in Glyphs, starts at u
			// 0.2.
			Mesh mesh = MeshOf(Text("AB\nC"));

			Assert.Equal(12, mesh.vertices.Length);
			Assert.Equal(18, mesh.triangles.Length);
			AssertClose(Box(1f, 48f, 7f, 40f), Corners(mesh, 0));
			AssertClose(Box(9f, 48f, 15f, 40f), Corners(mesh, 1));
			AssertClose(Box(1f, 38f, 7f, 30f), Corners(mesh, 2));
			AssertClose(new[] { 0f, 1f, 0.06f, 1f, 0.06f, 0.92f, 0f, 0.92f }, Uvs(mesh, 0));
			AssertClose(new[] { 0.1f, 1f, 0.16f, 1f, 0.16f, 0.92f, 0.1f, 0.92f }, Uvs(mesh, 1));
			AssertClose(new[] { 0.2f, 1f, 0.26f, 1f, 0.26f, 0.92f, 0.2f, 0.92f }, Uvs(mesh, 2));
		}

		[Fact]
		public void WrapBreaksAWideLineAtASpaceAndOverflowKeepsIt()
		{
			// AB is 16 wide and the space advances 5, so D would end at 35, past the 30-wide rect.
			// Wrapping moves C to the second line at x 1; overflow keeps it on the first line at
			// pen 21.
			Mesh wrapped = Build("AB CD", style => style.m_WrapMode = HorizontalWrapMode.Wrap, 30f);
			Mesh overflowing = Build("AB CD", style => style.m_WrapMode = HorizontalWrapMode.Overflow, 30f);

			Assert.Equal(16, wrapped.vertices.Length);
			AssertClose(Box(1f, 38f, 7f, 30f), Corners(wrapped, 2));
			Assert.Equal(16, overflowing.vertices.Length);
			AssertClose(Box(22f, 48f, 28f, 40f), Corners(overflowing, 2));
		}

		[Fact]
		public void EffectChangeRewritesUv1ColourRecoloursAndTextRebuilds()
		{
			MelnoliaTextStyle style = Style();
			MelnoliaText text = Text("AB", style);
			Mesh mesh = MeshOf(text);
			Vector3[] positions = mesh.vertices;
			// With no outline the first UV2 field is 5 << 18. Outline widths 0.1 and 0.2 add 10
			// and 20 shifted left by 12.
			Assert.All(mesh.uv2, uv => Assert.Equal(5 << 18, uv.x));

			style.m_OutlineWidth = 0.1f;
			text.FontStyle = style;
			text.Rebuild();
			Assert.All(mesh.uv2, uv => Assert.Equal((5 << 18) | (10 << 12), uv.x));
			Assert.Equal(positions, mesh.vertices);

			text.color = new Color(1f, 0f, 0f, 1f);
			text.Rebuild();
			Assert.All(mesh.colors32, c => Assert.Equal("RGBA(255, 0, 0, 255)", c.ToString()));
			Assert.Equal(positions, mesh.vertices);

			text.text = "ABC";
			text.Rebuild();
			Assert.Equal(12, mesh.vertices.Length);
			AssertClose(Box(17f, 48f, 23f, 40f), Corners(mesh, 2));
		}

		[Fact]
		public void InspectorHookColourWithEffectFontSpecAndSettersOnANewComponentReachTheMesh()
		{
			MelnoliaTextStyle style = Style();
			MelnoliaText text = Text("AV", style);
			Mesh mesh = MeshOf(text);

			style.m_OutlineWidth = 0.2f;
			text.OnMelnoliaTextStyleInspectorChange();
			text.Rebuild();
			Assert.All(mesh.uv2, uv => Assert.Equal((5 << 18) | (20 << 12), uv.x));

			text.color = Color.green;
			style.m_OutlineWidth = 0.1f;
			text.OnMelnoliaTextStyleInspectorChange();
			text.Rebuild();
			Assert.All(mesh.uv2, uv => Assert.Equal((5 << 18) | (10 << 12), uv.x));
			Assert.All(mesh.colors32, c => Assert.Equal("RGBA(0, 255, 0, 255)", c.ToString()));

			// A spec with ignoreKerning drops the A V pair, so V moves from pen 6 to pen 8.
			text.FontSpec = Spec("TestFont", true);
			text.Rebuild();
			AssertClose(Box(9f, 48f, 15f, 40f), Corners(mesh, 1));

			style.m_CharacterSize = 20;
			text.OnMelnoliaTextStyleInspectorChange();
			text.Rebuild();
			// At size 20 every metric doubles: V's pen is 16 with bearing 2, and its top is 2 x 2
			// below the rect top at 50.
			AssertClose(Box(18f, 46f, 30f, 30f), Corners(mesh, 1));

			// Whether or not FontSpec is also set before FontStyle, a fresh component must give
			// the same kerned layout, with V at pen 8 - 2.
			foreach (bool specFirst in new[] { true, false })
			{
				GameObject gameObject = new GameObject("New");
				gameObject.AddComponent<RectTransform>().rect = new Rect(0f, 0f, 100f, 50f);
				gameObject.AddComponent<CanvasRenderer>();
				MelnoliaText added = gameObject.AddComponent<MelnoliaText>();
				if (specFirst)
					added.FontSpec = Spec("TestFont");
				added.FontStyle = Style();
				added.FontSpec = Spec("TestFont");
				added.text = "AV";
				added.Rebuild();
				AssertClose(Box(7f, 48f, 13f, 40f), Corners(MeshOf(added), 1));
			}
		}

		[Fact]
		public void DebugDrawDrawsGlyphBoxesAndBothBoundingBoxes()
		{
			MelnoliaText text = null;
			string[] lines = CaptureConsole(() => text = Text("AB\nC", debugDraw: true)).Split('\n');

			// Three glyph boxes give 15 green lines, one of them running from (7, 48) back to (1,
			// 48). Two bounding boxes give 5 cyan and 5 blue lines. The local rectangle is 16 wide
			// (two advances) and 20 tall (two lines).
			Assert.Equal(15, lines.Count(line => line.Contains("RGBA(0, 255, 0, 255)")));
			Assert.Contains(lines, line => line.StartsWith("DrawLine (7.00, 48.00, 0.00) -> (1.00, 48.00, 0.00) RGBA(0, 255, 0, 255)"));
			Assert.Equal(5, lines.Count(line => line.Contains("RGBA(0, 255, 255, 255)")));
			Assert.Equal(5, lines.Count(line => line.Contains("RGBA(0, 0, 255, 255)")));
			Assert.Equal(new Rect(0f, 50f, 16f, 20f), text.ComputeLocalBoundingRectangle());
		}

		[Fact]
		public void LocalizerPutsItsExpandedTemplateIntoTheText()
		{
			TextLocalizationHelper.RegisterString("PLAYER", "Bob");
			MelnoliaText text = Text("");
			text.gameObject.SetActive(false);
			text.gameObject.AddComponent<MelnoliaTextLocalizer>().templateText = "Hi {PLAYER} {MISSING}";
			text.gameObject.SetActive(true);
			text.Rebuild();

			// Unknown keys stay as written. '{' and '}' are not in the font and spaces have no
			// quad, so only the 12 letters of Hi, Bob and MISSING are drawn.
			Assert.Equal("Hi Bob {MISSING}", text.text);
			Assert.Equal(12 * 4, MeshOf(text).vertices.Length);
		}

		[Fact]
		public void LayoutAlignsAnchorsSpacesTransformsTabsKernsAndDropsLinesPastTheRect()
		{
			AssertClose(Box(1f, 48f, 7f, 40f), Corners(Build("AB", style => style.m_Alignment = TextAnchor.UpperLeft), 0));
			AssertClose(Box(43f, 48f, 49f, 40f), Corners(Build("AB", style => style.m_Alignment = TextAnchor.UpperCenter), 0));
			AssertClose(Box(85f, 48f, 91f, 40f), Corners(Build("AB", style => style.m_Alignment = TextAnchor.UpperRight), 0));
			AssertClose(Box(1f, 28f, 7f, 20f), Corners(Build("AB", style => style.m_Alignment = TextAnchor.MiddleLeft), 0));
			AssertClose(Box(1f, 8f, 7f, 0f), Corners(Build("AB", style => style.m_Alignment = TextAnchor.LowerLeft), 0));
			AssertClose(Box(1f, 18f, 7f, 10f), Corners(Build("A\nB", style => style.m_Alignment = TextAnchor.LowerLeft), 0));

			AssertClose(Box(1f, 28f, 7f, 20f), Corners(Build("A\nB", style => style.m_LineSpacing = 2f), 1));

			AssertClose(new[] { 0f, 1f, 0.06f, 1f, 0.06f, 0.92f, 0f, 0.92f }, Uvs(Build("ab", style => style.m_Transform = ETextTransform.upperCase), 0));
			// Lowercase turns A into a, index 26 of Glyphs, whose cell starts at u 0.6 and v 0.8.
			AssertClose(new[] { 0.6f, 0.8f, 0.66f, 0.8f, 0.66f, 0.72f, 0.6f, 0.72f }, Uvs(Build("AB", style => style.m_Transform = ETextTransform.lowerCase), 0));

			// The tab moves B's pen to 48, and kerning pulls V back to 6.
			AssertClose(Box(49f, 48f, 55f, 40f), Corners(Build("A\tB", style => { }), 1));
			AssertClose(Box(7f, 48f, 13f, 40f), Corners(Build("AV", style => { }), 1));

			// A 25-high rect holds two of the three 10-high lines, so the third is dropped,
			// leaving 8 vertices.
			Assert.Equal(8, Build("A\nB\nC", style => { }, 100f, 25f).vertices.Length);
		}
	}
}
