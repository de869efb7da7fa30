/*
 * Facade over one MultilineMeshDataBuilder that forwards Build, RebuildEffects and Recolor
 * unchanged and draws the debug outline with a fixed line color.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoDex.TextMesh
{
    internal class MultilineMeshProvider : IMeshDataBuilder
    {
        private MultilineMeshDataBuilder m_builder;
        private bool m_enableDebugMesh;

        public MultilineMeshProvider(bool enableDebugMesh)
        {
            m_builder = new MultilineMeshDataBuilder();
            m_enableDebugMesh = enableDebugMesh;
        }

        public void Build(
          Multiline ml,
          MelnoliaTextStyle fontStyle,
          Rect rect,
          Color32 textColor,
          out List<UIVertex> vbo)
        {
            m_builder.Build(ml, fontStyle, rect, textColor, out vbo);
        }

        public void RebuildEffects(MelnoliaTextStyle fontStyle, ref List<UIVertex> vbo)
        {
            m_builder.RebuildEffects(fontStyle, ref vbo);
        }

        public void Recolor(Color32 textColor, ref List<UIVertex> vbo)
        {
            m_builder.Recolor(textColor, ref vbo);
        }

        /// <summary>
        /// Expects a list built by Build, laid out in quads of four vertices.
        /// </summary>
        public void DrawDebugMesh(Matrix4x4 worldMatrix, List<UIVertex> vbo)
        {
            m_builder.DrawDebugMesh(worldMatrix, vbo, 0xFF00FF00);
        }
    }
}
