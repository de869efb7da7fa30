/*
 * Builds the UI vertex list for laid-out multiline text, and updates the effect or color data of
 * an existing list in place without laying the text out again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoDex.TextMesh
{
    internal interface IMeshDataBuilder
    {
        void Build(
          Multiline ml,
          MelnoliaTextStyle fontStyle,
          Rect rect,
          Color32 textColor,
          out List<UIVertex> vbo);
        void RebuildEffects(MelnoliaTextStyle fontStyle, ref List<UIVertex> vbo);
        void Recolor(Color32 textColor, ref List<UIVertex> vbo);
    }
}
