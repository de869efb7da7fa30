/*
 * Checks that font assets written by TestHost load into FontInfo metrics and kerning, and how
 * FontLoadManager tracks entries. The manager keeps one entry per asset name and ignoreKerning
 * flag, counted by demanding objects. A demand must be added before a FontInfo is asked for.
 * Demands end by object, by name or through a spec's inspector hook, and UnloadUnusedFontInfo then
 * drops entries nobody demands. Files are written or deleted around the calls to show exactly when
 * the disk is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PrivoDex.Font;
using UnityEngine;
using Xunit;
using static PrivoDex.Tests.TestHost;

namespace PrivoDex.Tests
{
	public class FontTests
	{
		[Fact]
		public void SpecLoadsItsFontOnFirstRequestIntoMetricsAndKerning()
		{
			// The file is written only after Spec is built, so passing shows the font is read at
			// the first GetFontInfo and not when the spec is made.
			File.Delete(ResourcePath("LazyFont"));
			PrivoDexSpec spec = Spec("LazyFont");
			WriteFont("LazyFont");
			FontInfo font = spec.GetFontInfo();

			// These are font pixels over the line height of 10. The base ratio is (10 - 8) / 10. B
			// sits in the second 10 x 10 cell, so its tiling is 6/100 and 8/100 and its offset is
			// 10/100 and 1 - 8/100. Its bearing is 1 x 0.1, its offset 2 x 0.1 and its advance 8 x
			// 0.1.
			Assert.Equal(0.2f, font.BaseRatio, 5);
			Assert.Equal(0.1f, font.Scale, 5);
			ICharInfo b = font.GetCharInfo('B');
			Assert.Equal(new[] { 0.06f, 0.08f, 0.1f, 0.92f, 0.1f, 0.2f, 0.8f, 0.6f, 0.8f },
				new[] { b.TextureTilingX, b.TextureTilingY, b.TextureOffsetX, b.TextureOffsetY, b.BearingX, b.OffsetY, b.Advance, b.Width, b.Height });
			Assert.Equal(-0.2f, font.GetKerningAdjustment('A', 'V'), 5);
			Assert.Equal(0f, font.GetKerningAdjustment('V', 'A'));
			Assert.Same(font, spec.GetFontInfo());
		}

		[Fact]
		public void FontFileSkipsUnknownSectionsAndIgnoredKerningFailsTruncatedAndFallsBack()
		{
			// The 5-byte body pads to 8, so the reader has to skip by the stored length to reach
			// CHAR.
			WriteFont("ExtraSection", FontBytes(Section("XTRA", new byte[] { 1, 2, 3, 4, 5 })));
			FontInfo font = Spec("ExtraSection").GetFontInfo();
			Assert.Equal(0.8f, font.GetCharInfo('!').Advance, 5);
			Assert.Equal(-0.2f, font.GetKerningAdjustment('A', 'V'), 5);
			// The same file with ignoreKerning set is a separate entry, and its A V pair reads 0.
			Assert.Equal(0f, Spec("ExtraSection", true).GetFontInfo().GetKerningAdjustment('A', 'V'));

			// Cut to 100 bytes, the read runs off the end: GetFontInfo returns null and logs the
			// exception instead of throwing.
			WriteFont("Truncated", FontBytes()[..100]);
			FontInfo truncated = font;
			string log = CaptureConsole(() => truncated = Spec("Truncated").GetFontInfo());
			Assert.Null(truncated);
			Assert.Contains("EndOfStreamException", log);

			ICharInfo fallback = font.GetCharInfo('A');
			Assert.Same(fallback, font.GetCharInfo('#', fallback));
			Assert.Throws<KeyNotFoundException>(() => font.GetCharInfo('#'));
			// '#' is not in the font, so only A and B get quads. B sits at x 9, exactly where it
			// would follow A directly, so the missing glyph adds no advance either.
			Mesh mesh = MeshOf(Text("A#B"));
			Assert.Equal(8, mesh.vertices.Length);
			TextTests.AssertClose(Box(9f, 48f, 15f, 40f), Corners(mesh, 1));
		}

		[Fact]
		public void ManagerThrowsWithoutDemandAndForceReloadReplacesTheFontInfo()
		{
			Assert.Throws<InvalidOperationException>(() => FontLoadManager.GetFontInfo("NoDemand"));
			Assert.Throws<InvalidOperationException>(() => FontLoadManager.ForceReload("NoDemand"));

			object user = new object();
			WriteFont("Reloaded");
			FontLoadManager.AddLoadDemand(user, "Reloaded", false);
			FontInfo first = FontLoadManager.GetFontInfo("Reloaded");
			FontLoadManager.ForceReload("Reloaded");
			Assert.NotSame(first, FontLoadManager.GetFontInfo("Reloaded"));
			Assert.NotNull(FontLoadManager.GetFontInfo("Reloaded"));

			// This entry's file is deleted before it is ever requested, so a non-null result shows
			// ForceReload read the font while it was still on disk.
			WriteFont("ReloadedPending");
			FontLoadManager.AddLoadDemand(user, "ReloadedPending", false);
			FontLoadManager.ForceReload("ReloadedPending");
			File.Delete(ResourcePath("ReloadedPending"));
			Assert.NotNull(FontLoadManager.GetFontInfo("ReloadedPending"));
		}

		[Fact]
		public void UnloadUnusedDropsWhatNobodyDemandsAndKeepsTheRestFindable()
		{
			// These six cover each way a demand ends here: released by name while loaded or
			// pending, released by object, spec destroyed, and spec renamed.
			string[] dropped = { "DropLoaded", "DropPending", "ByObjectA", "ByObjectB", "SpecDisabled", "SpecOld" };
			foreach (string name in dropped)
				WriteFont(name);
			foreach (string name in new[] { "KeepLoaded", "KeepPending", "SpecNew" })
				WriteFont(name);
			object keeper = new object(), dropper = new object(), other = new object();
			FontLoadManager.AddLoadDemand(dropper, "DropLoaded", false);
			FontLoadManager.AddLoadDemand(keeper, "KeepLoaded", false);
			FontLoadManager.AddLoadDemand(dropper, "DropPending", false);
			FontLoadManager.AddLoadDemand(keeper, "KeepPending", false);
			FontLoadManager.GetFontInfo("DropLoaded");
			FontInfo kept = FontLoadManager.GetFontInfo("KeepLoaded");
			FontLoadManager.ReleaseLoadDemand(dropper, "DropLoaded", false);
			FontLoadManager.ReleaseLoadDemand(dropper, "DropPending", false);

			FontLoadManager.AddLoadDemand(other, "ByObjectA", false);
			FontLoadManager.AddLoadDemand(other, "ByObjectB", false);
			FontLoadManager.ReleaseLoadDemandsByObject(other);

			UnityEngine.Object.DestroyImmediate(Spec("SpecDisabled"));
			PrivoDexSpec moved = Spec("SpecOld");
			// As in Spec, the hook runs before the field changes. The test expects the demand for
			// SpecOld to end and SpecNew to load.
			moved.OnInspectorChange("SpecNew", false);
			moved.textAssetName = "SpecNew";

			FontLoadManager.UnloadUnusedFontInfo();
			Assert.Same(kept, FontLoadManager.GetFontInfo("KeepLoaded"));
			Assert.NotNull(FontLoadManager.GetFontInfo("KeepPending"));
			Assert.NotNull(moved.GetFontInfo());
			foreach (string name in dropped)
				Assert.Throws<InvalidOperationException>(() => FontLoadManager.GetFontInfo(name));
		}

		[Fact]
		public void CompleteOutstandingLoadsLoadsEveryPendingEntryStillDemanded()
		{
			object user = new object();
			WriteFont("Outstanding");
			// Unwanted has no file, and its demand is released before completion. GetFontInfo
			// throwing afterwards shows the entry is gone rather than loaded.
			FontLoadManager.AddLoadDemand(user, "Outstanding", false);
			FontLoadManager.AddLoadDemand(user, "Unwanted", false);
			FontLoadManager.ReleaseLoadDemand(user, "Unwanted", false);

			FontLoadManager.CompleteOutstandingLoads();
			File.Delete(ResourcePath("Outstanding"));
			Assert.NotNull(FontLoadManager.GetFontInfo("Outstanding"));
			Assert.Throws<InvalidOperationException>(() => FontLoadManager.GetFontInfo("Unwanted"));
		}

		[Fact]
		public void DumpLoadInfoLogsLoadedAndPendingEntriesWithTheirDemands()
		{
			WriteFont("DumpLoaded");
			FontLoadManager.AddLoadDemand(new object(), "DumpLoaded", false);
			// Each new object counts as one demand. DumpPending has no file and is never
			// requested, so it stays pending.
			FontLoadManager.AddLoadDemand(new object(), "DumpPending", true);
			FontLoadManager.GetFontInfo("DumpLoaded");

			string log = CaptureConsole(FontLoadManager.DumpLoadInfo);
			Assert.Contains("'DumpLoaded' ignoreKerning=False loaded, 1 demanding object(s)", log);
			Assert.Contains("'DumpPending' ignoreKerning=True pending, 1 demanding object(s)", log);
		}
	}
}
