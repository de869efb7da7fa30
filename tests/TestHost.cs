using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PrivoDex;
using PrivoDex.Font;
using PrivoDex.TextMesh;
using UnityEngine;
using Xunit;

// FontLoadManager and the console are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrivoDex.Tests
{
	/// <summary>
	/// Plays the engine's part for the tests, and writes bitmap-font descriptions in the binary
	/// format RawFontInfoReader reads into the Resources folder beside the test program.
	/// </summary>
	internal static class TestHost
	{
		public const string Glyphs = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789.!";

		/// <summary>
		/// One section: magic, length, body padded to 4 bytes.
		/// </summary>
		public static byte[] Section(string magic, byte[] body)
		{
			int padded = (body.Length + 3) & ~3;
			byte[] section = new byte[8 + padded];
			Encoding.ASCII.GetBytes(magic, 0, 4, section, 0);
			BitConverter.GetBytes(padded).CopyTo(section, 4);
			body.CopyTo(section, 8);
			return section;
		}

		private static byte[] Concat(params byte[][] parts)
		{
			List<byte> all = new List<byte>();
			foreach (byte[] part in parts)
				all.AddRange(part);
			return all.ToArray();
		}

		/// <summary>
		/// Line height 10, base 8, a 100 x 100 atlas. Each glyph of Glyphs sits in a 10 x 10 cell in
		/// the order of that string, is 6 x 8 with offsets (1, 2) and advances 8; the space
		/// advances 5 with no quad; the pair A V kerns by -2. An extra section goes between the
		/// common and the char sections.
		/// </summary>
		public static byte[] FontBytes(byte[] extraSection = null)
		{
			MemoryStream chars = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(chars);
			writer.Write(Glyphs.Length + 1);
			writer.Write((ushort)' ');
			writer.Write((ushort)0);
			foreach (int value in new[] { 0, 0, 0, 0, 0, 0, 0, 0, 5, 0, 0 })
				writer.Write(value);
			for (int i = 0; i < Glyphs.Length; i++)
			{
				writer.Write((ushort)Glyphs[i]);
				writer.Write((ushort)0);
				int kernings = Glyphs[i] == 'A' ? 1 : 0;
				foreach (int value in new[] { (i % 10) * 10, (i / 10) * 10, 6, 8, 0, 0, 1, 2, 8, kernings, 0 })
					writer.Write(value);
			}
			MemoryStream common = new MemoryStream();
			writer = new BinaryWriter(common);
			foreach (int value in new[] { 100, 100, 100, 100, 10, 8, 1 })
				writer.Write(value);
			byte[] kerning = Concat(BitConverter.GetBytes(1), BitConverter.GetBytes((ushort)'V'), BitConverter.GetBytes((short)-2));
			byte[] page = Concat(BitConverter.GetBytes(1), BitConverter.GetBytes(8), Encoding.ASCII.GetBytes("font.png"));
			return Section("RAWF", Concat(Section("COMM", common.ToArray()), extraSection ?? new byte[0],
				Section("CHAR", chars.ToArray()), Section("KERN", kerning), Section("PAGE", page)));
		}

		public static string ResourcePath(string assetName)
		{
			return Path.Combine(AppContext.BaseDirectory, "Resources", assetName + ".bytes");
		}

		public static void WriteFont(string assetName, byte[] bytes = null)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(ResourcePath(assetName)));
			File.WriteAllBytes(ResourcePath(assetName), bytes ?? FontBytes());
		}

		/// <summary>
		/// A font asset pointed at the font the way the inspector does it.
		/// </summary>
		public static PrivoDexSpec Spec(string assetName, bool ignoreKerning = false)
		{
			PrivoDexSpec spec = ScriptableObject.CreateInstance<PrivoDexSpec>();
			spec.OnInspectorChange(assetName, ignoreKerning);
			spec.textAssetName = assetName;
			spec.ignoreKerning = ignoreKerning;
			spec.texture = new Texture2D(100, 100);
			return spec;
		}

		/// <summary>
		/// Character size 10, so that one font pixel is one unit of the mesh.
		/// </summary>
		public static MelnoliaTextStyle Style()
		{
			MelnoliaTextStyle style = ScriptableObject.CreateInstance<MelnoliaTextStyle>();
			style.m_CharacterSize = 10;
			return style;
		}

		/// <summary>
		/// A MelnoliaText on an inactive object, its fields filled as scene loading does, then
		/// activated and rebuilt. The font is the default test font unless a spec is given.
		/// </summary>
		public static MelnoliaText Text(string text, MelnoliaTextStyle style = null, float width = 100f, float height = 50f,
			PrivoDexSpec spec = null, bool debugDraw = false)
		{
			if (spec == null)
			{
				WriteFont("TestFont");
				spec = Spec("TestFont");
			}
			GameObject gameObject = new GameObject("Text");
			gameObject.SetActive(false);
			gameObject.AddComponent<RectTransform>().rect = new Rect(0f, 0f, width, height);
			gameObject.AddComponent<CanvasRenderer>();
			MelnoliaText melnoliaText = gameObject.AddComponent<MelnoliaText>();
			SceneLoading.SetSerializedField(melnoliaText, "m_rawText", text);
			SceneLoading.SetSerializedField(melnoliaText, "m_FontSpec", spec);
			SceneLoading.SetSerializedField(melnoliaText, "m_FontStyle", style ?? Style());
			SceneLoading.SetSerializedField(melnoliaText, "m_DebugDraw", debugDraw);
			gameObject.SetActive(true);
			melnoliaText.Rebuild();
			return melnoliaText;
		}

		public static Mesh MeshOf(Component component)
		{
			return component.GetComponent<CanvasRenderer>().mesh;
		}

		/// <summary>
		/// The corners of a quad of the mesh as (x, y) pairs, in the order the mesh holds them.
		/// </summary>
		public static float[] Corners(Mesh mesh, int quad)
		{
			float[] corners = new float[8];
			for (int i = 0; i < 4; i++)
			{
				corners[2 * i] = mesh.vertices[quad * 4 + i].x;
				corners[2 * i + 1] = mesh.vertices[quad * 4 + i].y;
			}
			return corners;
		}

		/// <summary>
		/// Top-left, top-right, bottom-right, bottom-left corners of an upright box.
		/// </summary>
		public static float[] Box(float x0, float top, float x1, float bottom)
		{
			return new[] { x0, top, x1, top, x1, bottom, x0, bottom };
		}

		public static string CaptureConsole(Action action)
		{
			TextWriter original = Console.Out;
			StringWriter captured = new StringWriter();
			Console.SetOut(captured);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(original);
			}
			return captured.ToString();
		}
	}
}
