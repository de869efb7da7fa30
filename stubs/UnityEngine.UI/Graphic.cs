// Stand-in for the Unity engine: the UI graphic base classes and the canvas rebuild that feeds a
// graphic's mesh to its CanvasRenderer.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		protected static Texture2D s_WhiteTexture = new Texture2D(4, 4);
		private static Material s_DefaultMaterial = new Material();

		private Color m_Color = Color.white;
		private bool m_VertsDirty;
		private bool m_MaterialDirty;
		private Mesh m_Mesh;

		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				if (m_Color == value)
					return;
				m_Color = value;
				SetVerticesDirty();
			}
		}

		public virtual Texture mainTexture
		{
			get { return s_WhiteTexture; }
		}

		public RectTransform rectTransform
		{
			get { return GetComponent<RectTransform>(); }
		}

		public CanvasRenderer canvasRenderer
		{
			get { return GetComponent<CanvasRenderer>(); }
		}

		protected virtual void OnEnable()
		{
			SetVerticesDirty();
			SetMaterialDirty();
		}

		protected virtual void OnDisable()
		{
		}

		public virtual void SetVerticesDirty()
		{
			m_VertsDirty = true;
		}

		public virtual void SetMaterialDirty()
		{
			m_MaterialDirty = true;
		}

		public Rect GetPixelAdjustedRect()
		{
			return rectTransform.rect;
		}

		/// <summary>
		/// The canvas update that the engine runs before rendering: a dirty graphic hands a
		/// VertexHelper to OnPopulateMesh, fills its mesh from it and gives that to its
		/// CanvasRenderer, and a dirty material is given with mainTexture.
		/// </summary>
		public virtual void Rebuild()
		{
			if (!gameObject.activeSelf)
				return;
			if (m_VertsDirty)
			{
				m_VertsDirty = false;
				if (m_Mesh == null)
					m_Mesh = new Mesh { name = "Shared UI Mesh", hideFlags = HideFlags.HideAndDontSave };
				using (VertexHelper vh = new VertexHelper())
				{
					OnPopulateMesh(vh);
					vh.FillMesh(m_Mesh);
				}
				canvasRenderer.SetMesh(m_Mesh);
			}
			if (m_MaterialDirty)
			{
				m_MaterialDirty = false;
				canvasRenderer.SetMaterial(s_DefaultMaterial, mainTexture);
			}
		}

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	/// <summary>
	/// Collects quads of UI vertices and writes them into a mesh, two triangles a quad.
	/// </summary>
	public class VertexHelper : IDisposable
	{
		private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
		private readonly List<int> m_Indices = new List<int>();

		public void Clear()
		{
			m_Vertices.Clear();
			m_Indices.Clear();
		}

		public void AddUIVertexQuad(UIVertex[] verts)
		{
			int start = m_Vertices.Count;
			for (int i = 0; i < 4; i++)
				m_Vertices.Add(verts[i]);
			m_Indices.AddRange(new[] { start, start + 1, start + 2, start + 2, start + 3, start });
		}

		public void FillMesh(Mesh mesh)
		{
			mesh.Clear();
			mesh.vertices = m_Vertices.ConvertAll(v => v.position).ToArray();
			mesh.colors32 = m_Vertices.ConvertAll(v => v.color).ToArray();
			mesh.uv = m_Vertices.ConvertAll(v => v.uv0).ToArray();
			mesh.uv2 = m_Vertices.ConvertAll(v => v.uv1).ToArray();
			mesh.triangles = m_Indices.ToArray();
		}

		public void Dispose()
		{
			Clear();
		}
	}
}
