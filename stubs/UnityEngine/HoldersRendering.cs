// Stand-in for Unity's rendering data: Shader, Material, Texture/Texture2D, Mesh, MeshFilter, Renderer, MeshRenderer,
// TrailRenderer. Nothing is drawn: they hold the state the game reads and writes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32 }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		/// <summary>The shader of that name; the same object for the same name while it lives.</summary>
		public static Shader Find(string name)
		{
			if (!found.TryGetValue(name, out var s) || s == null) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		// Property values by name. A copy made by cloning the fields detaches from its source at first use.
		Dictionary<string, object> props = new Dictionary<string, object>();
		Material propsOwner;
		public Shader shader;
		int queue = -1;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; propsOwner = this; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name; queue = source.queue;
			props = new Dictionary<string, object>(source.Props);
			propsOwner = this;
		}
		Dictionary<string, object> Props
		{
			get { if ((object)propsOwner != this) { props = new Dictionary<string, object>(props); propsOwner = this; } return props; }
		}
		T Get<T>(string key, T fallback) => Props.TryGetValue(key, out var v) && v is T t ? t : fallback;
		/// <summary>2000 (geometry) unless set.</summary>
		public int renderQueue { get { return queue >= 0 ? queue : 2000; } set { queue = value; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public void SetColor(string name, Color value) => Props[name] = value;
		/// <summary>Unset colours read white, the usual shader default.</summary>
		public Color GetColor(string name) => Get(name, Color.white);
		public void SetFloat(string name, float value) => Props[name] = value;
		public float GetFloat(string name) => Get(name, 0f);
		public void SetVector(string name, Vector4 value) => Props[name] = value;
		public void SetTexture(string name, Texture value) => Props[name] = value;
		public Texture GetTexture(string name) => Get<Texture>(name, null);
		public void SetTextureOffset(string name, Vector2 value) => Props[name + "#offset"] = value;
		public Vector2 GetTextureOffset(string name) => Get(name + "#offset", Vector2.zero);
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
		public TextureWrapMode wrapMode;
	}

	public class Texture2D : Texture
	{
		Color32[] pixels;
		public Texture2D(int width, int height)
		{
			this.width = width; this.height = height;
			pixels = new Color32[width * height];
		}
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		/// <summary>Row by row from the bottom: pixel (x, y) is index x + y * width.</summary>
		public void SetPixels32(Color32[] colors) { if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be width*height"); pixels = (Color32[])colors.Clone(); }
		public Color GetPixel(int x, int y) => pixels[x + y * width];
		/// <summary>Uploads to the graphics card in Unity; here the pixels are already where readers find them.</summary>
		public void Apply() { }
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0], norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		Color[] cols = new Color[0];
		int[] tris = new int[0];
		public Bounds bounds;
		// Arrays are copied in and out, as Unity's are.
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = (Color[])value.Clone(); } }
		public int[] triangles
		{
			get { return (int[])tris.Clone(); }
			set
			{
				if (value.Length % 3 != 0 || value.Any(i => i < 0 || i >= verts.Length)) { Debug.LogError("Mesh.triangles not set: the count is not a multiple of 3 or an index is past the vertices"); return; }
				tris = (int[])value.Clone();
			}
		}
		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = default(Bounds); return; }
			var b = new Bounds(verts[0], Vector3.zero);
			foreach (var v in verts) b.Encapsulate(v);
			bounds = b;
		}
		internal Mesh Copy() => new Mesh { name = name + " Instance", verts = verts, norms = norms, uvs = uvs, cols = cols, tris = tris, bounds = bounds };
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		Mesh own;
		MeshFilter owner;
		/// <summary>This filter's own copy of the shared mesh, made at first use (an empty mesh if there is none).</summary>
		public Mesh mesh
		{
			get
			{
				if ((object)owner != this || (object)own != sharedMesh || own == null) { sharedMesh = own = sharedMesh != null ? sharedMesh.Copy() : new Mesh(); owner = this; }
				return own;
			}
		}
	}

	public class Renderer : Component
	{
		// Arrays are replaced, never changed in place, so a shallow field copy (Instantiate) cannot change this one;
		// materials are this renderer's own copies only while owner is this renderer.
		Material[] shared = new Material[0];
		Renderer owner;
		bool instanced { get { return (object)owner == this; } set { owner = value ? this : null; } }
		public bool enabled = true, useLightProbes;
		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { var a = shared.Length == 0 ? new Material[1] : (Material[])shared.Clone(); a[0] = value; shared = a; instanced = false; }
		}
		/// <summary>This renderer's own copies of its materials, made at first use; setting assigns them as its own.</summary>
		public Material[] materials
		{
			get
			{
				if (!instanced) { shared = shared.Select(m => m != null ? new Material(m) { name = m.name + " (Instance)" } : null).ToArray(); instanced = true; }
				return (Material[])shared.Clone();
			}
			set { shared = (Material[])value.Clone(); instanced = true; }
		}
		public Material material
		{
			get { if (shared.Length == 0) { shared = new[] { new Material(Shader.Find("Diffuse")) }; instanced = true; } return materials[0]; }
			set { sharedMaterial = value; instanced = true; }
		}
		/// <summary>World-space box: the mesh filter's mesh bounds through the transform, else a point at the position.</summary>
		public Bounds bounds
		{
			get
			{
				var filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
				return filter.sharedMesh.bounds.Through(transform.localToWorldMatrix);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		/// <summary>Seconds a trail segment lasts.</summary>
		public float time = 5f, startWidth = 1f, endWidth = 1f;
	}
}
