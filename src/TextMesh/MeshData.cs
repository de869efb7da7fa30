/*
 * Holds the arrays of a built mesh (positions, normals, indices, uvs and colors), set once in the
 * constructor and not reassignable from outside.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoDex.TextMesh
{
	internal class MeshData
	{
		public MeshData(Vector3[] vertexArray, Vector3[] normalArray, int[] indexArray, Vector2[] uvArray, Color32[] colorArray)
		{
			VertexArray = vertexArray;
			NormalArray = normalArray;
			IndexArray = indexArray;
			UvArray = uvArray;
			ColorArray = colorArray;
		}

		public Vector3[] VertexArray { get; private set; }
		public Vector3[] NormalArray { get; private set; }
		public Vector2[] UvArray { get; private set; }
		public Color32[] ColorArray { get; private set; }
		public int[] IndexArray { get; private set; }
	}
}
