// Stand-in for UnityEngine (Unity 4 API): colours, meshes, materials, shaders, textures, lights and
// cameras, state only (nothing is drawn). Not Unity's code.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white => new Color(1f, 1f, 1f, 1f);

		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
	}

	public class Texture : Object
	{
	}

	// Shader.Find gives a placeholder carrying the name (the same one for the same name).
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		Shader(string name)
		{
			this.name = name;
		}

		public static Shader Find(string name)
		{
			if (!found.TryGetValue(name, out Shader s) || !s)
			{
				s = new Shader(name);
				found[name] = s;
			}
			return s;
		}

		internal static void ClearCache()
		{
			found.Clear();
		}
	}

	public class Material : Object
	{
		Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;

		public void SetVector(string propertyName, Vector4 vector)
		{
			vectors[propertyName] = vector;
		}

		internal Vector4 GetVector(string propertyName) => vectors.TryGetValue(propertyName, out Vector4 v) ? v : Vector4.zero;

		internal override void OnCloned()
		{
			vectors = new Dictionary<string, Vector4>(vectors);
		}
	}

	// A new mesh holds the four corners of a quad as uv. uv gives and takes copies.
	public sealed class Mesh : Object
	{
		Vector2[] uvs = { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };

		public Vector2[] uv
		{
			get => (Vector2[])uvs.Clone();
			set => uvs = value == null ? new Vector2[0] : (Vector2[])value.Clone();
		}
	}

	// Reading mesh the first time gives the filter its own copy of the mesh it was given (a new
	// mesh if none), so changes do not reach other filters.
	public sealed class MeshFilter : Component
	{
		Mesh current;
		bool own;

		public Mesh mesh
		{
			get
			{
				if (!own || !current)
				{
					var copy = new Mesh();
					if (current)
					{
						copy.name = current.name + " Instance";
						copy.uv = current.uv;
					}
					current = copy;
					own = true;
				}
				return current;
			}
			set
			{
				current = value;
				own = false;
			}
		}

		internal override void OnCloned()
		{
			own = false;
		}
	}

	public sealed class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
	}

	public sealed class Camera : Behaviour
	{
		// The first enabled camera on an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.Live<Camera>())
				{
					if (c.enabled && c.gameObject.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				return null;
			}
		}
	}
}
