/*
 * Loads a font descriptor from a Unity TextAsset, parses its binary contents with
 * RawFontInfoReader and wraps the result in a FontInfo. It returns null when the asset is missing
 * or its data ends early.
 */
using UnityEngine;
using System.IO;

namespace PrivoDex.Font
{
    static class FontLoader
    {
        public static FontInfo LoadBinary(string resourceName, bool ignoreKerning = false)
        {
            TextAsset textAsset = Resources.Load(resourceName, typeof(TextAsset)) as TextAsset;
            if (textAsset == null)
            {
                return null;
            }
            FontInfo privoDexInfo = LoadBinary(textAsset, ignoreKerning);
            // The FontInfo keeps only converted values, not the asset bytes, so the asset can be
            // unloaded right away.
            Resources.UnloadAsset(textAsset);
            return privoDexInfo;
        }

        public static FontInfo LoadBinary(TextAsset asset, bool ignoreKerning = false)
        {
            RawFontInfo rawFontInfo = null;
            // Wraps the byte array as a read-only stream; BinaryReader reads it little-endian.
            using (var inputStream = new MemoryStream(asset.bytes, writable: false))
            using (var binReader = new BinaryReader(inputStream))
            {
                rawFontInfo = LoadFromContentsBinary(binReader, ignoreKerning);
            }
            return rawFontInfo != null ? new FontInfo(rawFontInfo) : null;
        }

        private static RawFontInfo LoadFromContentsBinary(BinaryReader reader, bool ignoreKerning)
        {
            var info = new RawFontInfo();
            var rfir = new RawFontInfoReader(ignoreKerning);
            try
            {
                rfir.Read(info, reader);
            }
            catch (EndOfStreamException e)
            {
                Debug.LogException(e);
                info = null;
            }
            return info;
        }
    }
}
