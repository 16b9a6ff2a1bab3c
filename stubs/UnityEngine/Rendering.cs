// Stand-in for the engine's rendering family (renderers, meshes, materials, textures, text meshes, gizmos, GL,
// SystemInfo and layer names): plain state holders that read back what was set; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material m_SharedMaterial;

		// A Renderer is not a Behaviour: it has its own flag, and turning it off only hides it.
		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_SharedMaterial; }
			set { m_SharedMaterial = value; }
		}

		// As in the engine, the first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (m_SharedMaterial != null && !ReferenceEquals(m_SharedMaterial.m_Owner, this))
				{
					Material copy = new Material(m_SharedMaterial);
					copy.name = m_SharedMaterial.name + " (Instance)";
					copy.m_Owner = this;
					m_SharedMaterial = copy;
				}
				return m_SharedMaterial;
			}
			set { m_SharedMaterial = value; }
		}

		// The world-space box of the mesh in this object's MeshFilter, moved and scaled by the transform;
		// an object without a mesh gives an empty box at its position.
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				if (mesh == null)
					return new Bounds(transform.position, Vector3.zero);
				return Mesh.BoundsOf(mesh.m_Vertices, transform);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class MeshFilter : Component
	{
		Mesh m_SharedMesh;

		public Mesh sharedMesh
		{
			get { return m_SharedMesh; }
			set { m_SharedMesh = value; }
		}

		// As in the engine, the first read gives this filter its own copy of the shared mesh (a new empty
		// mesh when there is none).
		public Mesh mesh
		{
			get
			{
				if (m_SharedMesh == null)
					m_SharedMesh = new Mesh { m_Owner = this };
				else if (!ReferenceEquals(m_SharedMesh.m_Owner, this))
				{
					Mesh copy = new Mesh();
					copy.name = m_SharedMesh.name + " Instance";
					copy.m_Vertices = (Vector3[])m_SharedMesh.m_Vertices.Clone();
					copy.m_Uv = (Vector2[])m_SharedMesh.m_Uv.Clone();
					copy.m_Triangles = (int[])m_SharedMesh.m_Triangles.Clone();
					copy.m_Owner = this;
					m_SharedMesh = copy;
				}
				return m_SharedMesh;
			}
			set { m_SharedMesh = value; }
		}
	}

	public class Mesh : Object
	{
		internal Vector3[] m_Vertices = new Vector3[0];
		internal Vector2[] m_Uv = new Vector2[0];
		internal int[] m_Triangles = new int[0];
		internal Component m_Owner;

		// The arrays are copied in and out, as the engine does.
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_Uv.Clone(); }
			set { m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); }
		}

		// The local box around the vertices.
		public Bounds bounds
		{
			get { return BoundsOf(m_Vertices, null); }
		}

		// The box around the points, each moved through the transform when one is given.
		internal static Bounds BoundsOf(Vector3[] points, Transform transform)
		{
			if (points.Length == 0)
				return new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
			Vector3 first = transform != null ? transform.TransformPoint(points[0]) : points[0];
			Vector3 lo = first, hi = first;
			for (int i = 1; i < points.Length; i++)
			{
				Vector3 p = transform != null ? transform.TransformPoint(points[i]) : points[i];
				lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
				hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
			}
			return new Bounds((lo + hi) * 0.5f, hi - lo);
		}
	}

	public class Material : Object
	{
		internal Renderer m_Owner;

		public Texture mainTexture;

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
		}
	}

	public enum TextureFormat
	{
		RGBA32 = 4,
		ARGB32 = 5,
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2,
	}

	public class Texture : Object
	{
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
	}

	// A real pixel array, row by row from the bottom-left, that is read and written as a plain array.
	public class Texture2D : Texture
	{
		int m_Width;
		int m_Height;
		TextureFormat m_Format;
		Color[] m_Pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			Allocate(width, height);
			m_Format = format;
		}

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
		public TextureFormat format { get { return m_Format; } }

		void Allocate(int width, int height)
		{
			if (width < 0 || height < 0)
				throw new ArgumentException("Texture size can't be negative.");
			m_Width = width;
			m_Height = height;
			m_Pixels = new Color[width * height];
		}

		public Color[] GetPixels()
		{
			return (Color[])m_Pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length < m_Pixels.Length)
				throw new ArgumentException("Array size must be at least width*height.");
			Array.Copy(colors, m_Pixels, m_Pixels.Length);
		}

		// The content after a resize is cleared.
		public bool Resize(int width, int height)
		{
			Allocate(width, height);
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			Allocate(width, height);
			m_Format = format;
			return true;
		}

		// There is no screen to read: the pixels stay as they are.
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply()
		{
		}
	}

	// A movie is art: a blank one, playing for a second of real time once started.
	public class MovieTexture : Texture
	{
		float m_EndTime = -1.0f;

		public bool isPlaying { get { return Time.realtimeSinceStartup < m_EndTime; } }

		public void Play()
		{
			m_EndTime = Time.realtimeSinceStartup + 1.0f;
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}

	public static class GL
	{
		public static void IssuePluginEvent(int eventID)
		{
		}
	}

	public static class SystemInfo
	{
		public static int processorCount { get { return Environment.ProcessorCount; } }
	}

	public struct LayerMask
	{
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
		{
			{ "Default", 0 },
			{ "TransparentFX", 1 },
			{ "Ignore Raycast", 2 },
			{ "Water", 4 },
			{ "UI", 5 },
		};
		static int s_NextLayer = 8;

		// Built-in names have their engine numbers; any other name gets the next free number from 8 up
		// (the engine has 32 layers), kept for the rest of the run.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			lock (s_Layers)
			{
				int layer;
				if (s_Layers.TryGetValue(layerName, out layer))
					return layer;
				if (s_NextLayer > 31)
					return -1;
				layer = s_NextLayer++;
				s_Layers.Add(layerName, layer);
				return layer;
			}
		}
	}
}
