/*
 * Builds and patches UI vertex lists for Multiline text at four vertices per graphic. Build and
 * BuildDebugMesh size the list from the graphic count and let the Multiline fill it.
 * RebuildEffects and Recolor then walk the list one quad at a time and overwrite a single field
 * per vertex, leaving positions untouched. DrawDebugMesh outlines each quad in world space.
 */
using PrivoDex.Support;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoDex.TextMesh
{
    internal class MultilineMeshDataBuilder : IMeshDataBuilder
    {
        public MultilineMeshDataBuilder()
        {
        }

        public void Build(
          Multiline ml,
          MelnoliaTextStyle fontStyle,
          Rect rect,
          Color32 textColor,
          out List<UIVertex> vbo)
        {
            // Preallocates four vertices per graphic before BuildTo fills the list.
            int capacity = ml.GetTotalNumGraphic() * 4;
            vbo = new List<UIVertex>(capacity);
            ml.BuildTo(fontStyle, rect, textColor, ref vbo);
        }

        public void RebuildEffects(MelnoliaTextStyle fontStyle, ref List<UIVertex> vbo)
        {
            // All four style values are packed into one float that every vertex carries in uv1.x.
            float packedEffects = Helper.PackEffects(fontStyle.m_GlowWidth, fontStyle.m_GlowFeather, fontStyle.m_Weight, fontStyle.m_OutlineWidth);
            int count = vbo.Count;
            // Steps one quad at a time; the list length must be a multiple of 4, or the last
            // indices run past the end.
            for (int index = 0; index < count; index += 4)
            {
                // UIVertex is a struct, so each vertex is copied, changed and written back.
                UIVertex uiVertex = vbo[index];
                uiVertex.uv1.x = packedEffects;
                vbo[index] = uiVertex;
                uiVertex = vbo[index + 1];
                uiVertex.uv1.x = packedEffects;
                vbo[index + 1] = uiVertex;
                uiVertex = vbo[index + 2];
                uiVertex.uv1.x = packedEffects;
                vbo[index + 2] = uiVertex;
                uiVertex = vbo[index + 3];
                uiVertex.uv1.x = packedEffects;
                vbo[index + 3] = uiVertex;
            }
        }

        public void Recolor(Color32 textColor, ref List<UIVertex> vbo)
        {
            int count = vbo.Count;
            for (int index = 0; index < count; index += 4)
            {
                UIVertex uiVertex = vbo[index];
                // Only the color changes; positions and UVs stay as built.
                uiVertex.color = textColor;
                vbo[index] = uiVertex;
                uiVertex = vbo[index + 1];
                uiVertex.color = textColor;
                vbo[index + 1] = uiVertex;
                uiVertex = vbo[index + 2];
                uiVertex.color = textColor;
                vbo[index + 2] = uiVertex;
                uiVertex = vbo[index + 3];
                uiVertex.color = textColor;
                vbo[index + 3] = uiVertex;
            }
        }

        public void BuildDebugMesh(
          Multiline ml,
          MelnoliaTextStyle fontStyle,
          Rect rect,
          out List<UIVertex> vbo)
        {
            int capacity = ml.GetTotalNumGraphic() * 4;
            vbo = new List<UIVertex>(capacity);
            ml.BuildToDebug(fontStyle, rect, ref vbo);
        }

        public void DrawDebugMesh(Matrix4x4 worldMatrix, List<UIVertex> vbo, uint lineColor)
        {
            DebugLine debugLine = new DebugLine(lineColor, 0.0f);
            Vector3[] vertices = new Vector3[4];
            // Reads each quad's corners in the order 1, 0, 2, 3 and transforms them by worldMatrix
            // as an affine transform, with no projective divide.
            for (int index = 0; index < vbo.Count; index += 4)
            {
                vertices[0] = worldMatrix.MultiplyPoint3x4(vbo[index + 1].position);
                vertices[1] = worldMatrix.MultiplyPoint3x4(vbo[index].position);
                vertices[2] = worldMatrix.MultiplyPoint3x4(vbo[index + 2].position);
                vertices[3] = worldMatrix.MultiplyPoint3x4(vbo[index + 3].position);
                debugLine.DrawBox(vertices[0], vertices[1], vertices[2], vertices[3]);
            }
        }
    }
}
