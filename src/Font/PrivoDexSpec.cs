/*
 * Asset holding one font descriptor name, an atlas texture and a kerning flag. It registers itself
 * as a demander in FontLoadManager while enabled, so its font stays cached.
 */
using System;
using UnityEngine;

namespace PrivoDex.Font
{
    [Serializable]
    public class PrivoDexSpec : ScriptableObject
    {
        public string textAssetName;
        public Texture texture;
        public bool ignoreKerning;

        private void OnEnable()
        {
            FontLoadManager.AddLoadDemand(this, textAssetName, ignoreKerning);
        }

        private void OnDisable()
        {
            FontLoadManager.ReleaseLoadDemand(this, textAssetName, ignoreKerning);
        }

        public FontInfo GetFontInfo()
        {
            // Throws InvalidOperationException when no demand exists for the current fields, for
            // example before OnEnable has run.
            return FontLoadManager.GetFontInfo(textAssetName, ignoreKerning);
        }

        /// <summary>
        /// Moves this object's demand to the new key. The fields are not assigned here, so
        /// OnDisable and GetFontInfo keep using the current values until the fields change.
        /// </summary>
        public void OnInspectorChange(string newTextAssetName, bool newIgnoreKerning)
        {
            FontLoadManager.ReleaseLoadDemand(this, textAssetName, ignoreKerning);
            FontLoadManager.AddLoadDemand(this, newTextAssetName, newIgnoreKerning);
        }
    }
}
