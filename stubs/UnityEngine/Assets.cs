// Stand-in for the Unity engine: plain replacements of the engine's assets, resource loading,
// renderer, logging, clock and script attributes.
using System;
using System.IO;

namespace UnityEngine
{
	public class Material : Object
	{
	}

	/// <summary>
	/// A blank texture: the stand-in holds no pixels.
	/// </summary>
	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(byte[] bytes)
		{
			this.bytes = bytes;
		}

		public byte[] bytes { get; private set; }
	}

	/// <summary>
	/// Geometry as VertexHelper.FillMesh writes it: uv holds the vertices' uv0 and uv2 their uv1.
	/// </summary>
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			colors32 = new Color32[0];
			uv = new Vector2[0];
			uv2 = new Vector2[0];
			triangles = new int[0];
		}
	}

	/// <summary>
	/// Keeps what it was given to draw, where the engine would hand it to the renderer.
	/// </summary>
	public sealed class CanvasRenderer : Component
	{
		public Material material { get; private set; }
		public Texture texture { get; private set; }
		public Mesh mesh { get; private set; }

		public void SetMaterial(Material material, Texture texture)
		{
			this.material = material;
			this.texture = texture;
		}

		public void SetMesh(Mesh mesh)
		{
			this.mesh = mesh;
		}
	}

	public static class Resources
	{
		/// <summary>
		/// Loads the file of that name, whatever its extension, from the Resources folder beside
		/// the running program; null when there is none.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string folder = Path.GetDirectoryName(file);
			if (systemTypeInstance != typeof(TextAsset) || !Directory.Exists(folder))
				return null;
			string[] found = Directory.GetFiles(folder, Path.GetFileName(file) + ".*");
			return found.Length == 0 ? null : new TextAsset(File.ReadAllBytes(found[0])) { name = path };
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			Object.DestroyImmediate(assetToUnload);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogException(Exception exception)
		{
			Console.WriteLine("Exception: " + exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true)
		{
			Console.WriteLine("DrawLine {0} -> {1} {2}", start, end, (Color32)color);
		}
	}

	public static class Application
	{
		/// <summary>
		/// Programs here run as a player, never inside the editor.
		/// </summary>
		public static bool isEditor
		{
			get { return false; }
		}
	}

	public static class Time
	{
		/// <summary>
		/// Seconds since the last frame, set by the host before it sends the frame's messages.
		/// </summary>
		public static float deltaTime { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class MultilineAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute
	{
		public readonly string tooltip;

		public TooltipAttribute(string tooltip)
		{
			this.tooltip = tooltip;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName, int order = 0)
		{
			componentMenu = menuName;
			componentOrder = order;
		}

		public string componentMenu { get; private set; }
		public int componentOrder { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}
}
