// Stand-in for the engine's asset types (Mesh, Material, MaterialPropertyBlock, Shader, Texture, Texture2D, Sprite, Font, CharacterInfo): they hold their data as plain values; nothing reaches a GPU.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		RGBA32 = 4,
		ARGB32 = 5,
	}

	// Vertex data kept as arrays; one triangle list per sub-mesh.
	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		Color[] m_Colors = new Color[0];
		readonly List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_Uv.Clone(); }
			set { m_Uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; }
		}

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				int n = Math.Max(value, 1);
				while (m_SubMeshes.Count > n) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
				while (m_SubMeshes.Count < n) m_SubMeshes.Add(new int[0]);
			}
		}

		// All sub-meshes joined (setting it leaves one sub-mesh).
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] t in m_SubMeshes) all.AddRange(t);
				return all.ToArray();
			}
			set
			{
				m_SubMeshes.Clear();
				m_SubMeshes.Add(value != null ? (int[])value.Clone() : new int[0]);
			}
		}

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Uv = new Vector2[0];
			m_Colors = new Color[0];
			m_SubMeshes.Clear();
			m_SubMeshes.Add(new int[0]);
		}

		public void SetVertices(List<Vector3> inVertices)
		{
			m_Vertices = inVertices.ToArray();
		}

		public void SetNormals(List<Vector3> inNormals)
		{
			m_Normals = inNormals.ToArray();
		}

		public int[] GetTriangles(int submesh) => (int[])m_SubMeshes[submesh].Clone();

		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh < 0) throw new IndexOutOfRangeException("submesh " + submesh);
			if (submesh >= m_SubMeshes.Count) subMeshCount = submesh + 1;
			m_SubMeshes[submesh] = (int[])triangles.Clone();
		}
	}

	// A shader is only a name here; Find gives one shared object per name.
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

		Shader(string shaderName)
		{
			name = shaderName;
		}

		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s))
			{
				s = new Shader(name);
				s_Shaders[name] = s;
			}
			return s;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!s_Ids.TryGetValue(name, out id))
			{
				id = s_Ids.Count;
				s_Ids[name] = id;
			}
			return id;
		}

		// No shader reads it here.
		public static void SetGlobalFloat(int nameID, float value) { }
	}

	// Property values by name. A material "has" a property once a value for it is set (on it or on the material
	// it was copied from); there is no shader source to declare more.
	public class Material : Object
	{
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		int m_RenderQueue = -1;

		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
			foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
			m_RenderQueue = source.m_RenderQueue;
		}

		// Placeholder material (as handed out for missing art): the engine's default shader, no properties.
		public Material() : this(Shader.Find("Standard"))
		{
		}

		internal static Material InstanceOf(Material source)
		{
			Material m = new Material(source);
			if (!m.name.EndsWith(" (Instance)")) m.name += " (Instance)";
			return m;
		}

		// -1 means "the shader's queue" (2000, geometry).
		public int renderQueue
		{
			get { return m_RenderQueue >= 0 ? m_RenderQueue : 2000; }
			set { m_RenderQueue = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get
			{
				Texture t;
				return m_Textures.TryGetValue("_MainTex", out t) ? t : null;
			}
			set { SetTexture("_MainTex", value); }
		}

		public bool HasProperty(string name)
		{
			return m_Colors.ContainsKey(name) || m_Textures.ContainsKey(name);
		}

		public void SetColor(string name, Color value) { m_Colors[name] = value; }

		public Color GetColor(string name)
		{
			Color c;
			return m_Colors.TryGetValue(name, out c) ? c : default(Color);
		}

		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
	}

	// Per-renderer property overrides.
	public sealed class MaterialPropertyBlock
	{
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

		public void SetColor(string name, Color value) { m_Colors[name] = value; }

		public void Clear()
		{
			m_Colors.Clear();
		}

		internal MaterialPropertyBlock Copy()
		{
			MaterialPropertyBlock b = new MaterialPropertyBlock();
			b.CopyFrom(this);
			return b;
		}

		internal void CopyFrom(MaterialPropertyBlock other)
		{
			foreach (var kv in other.m_Colors) m_Colors[kv.Key] = kv.Value;
		}
	}

	public abstract class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	// Keeps its size; LoadImage takes the size of a PNG or JPEG image (pixels are not decoded:
	// nothing reads them back).
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_Width = Math.Max(width, 0);
			m_Height = Math.Max(height, 0);
		}

		// Placeholder texture (as handed out for missing art): 4x4 blank.
		public Texture2D() : this(4, 4)
		{
		}

		// false (texture unchanged) for data that is neither PNG nor JPEG.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (data == null || !(TryPngSize(data, out w, out h) || TryJpegSize(data, out w, out h))) return false;
			m_Width = w;
			m_Height = h;
			return true;
		}

		static bool TryPngSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (d.Length < 24) return false;
			for (int i = 0; i < 8; i++) if (d[i] != sig[i]) return false;
			if (d[12] != (byte)'I' || d[13] != (byte)'H' || d[14] != (byte)'D' || d[15] != (byte)'R') return false;
			w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
			h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
			return w > 0 && h > 0;
		}

		static bool TryJpegSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			int i = 2;
			while (i + 9 < d.Length)
			{
				if (d[i] != 0xFF) { i++; continue; }
				byte m = d[i + 1];
				int len = (d[i + 2] << 8) | d[i + 3];
				// SOFn frame headers (not DHT C4, JPG C8, DAC CC) carry the size.
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
				{
					h = (d[i + 5] << 8) | d[i + 6];
					w = (d[i + 7] << 8) | d[i + 8];
					return w > 0 && h > 0;
				}
				i += 2 + len;
			}
			return false;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		// Placeholder sprite (as handed out for missing art): the whole of a blank 4x4 texture.
		public Sprite()
		{
			texture = new Texture2D();
			rect = new Rect(0f, 0f, texture.width, texture.height);
		}
	}

	// Glyph data in the engine's old layout: uv is the glyph's cell in the font texture, vert its box around the
	// pen position (y up, height negative), width the advance.
	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public bool flipped;
	}

	// A dynamic font without outlines: RequestCharactersInTexture places each requested character in a cell of
	// the font texture (full-width characters one em wide, others half); GetCharacterInfo answers only for
	// characters placed so far. When the texture is full it is cleared and filled again (as a rebuild does).
	public class Font : Object
	{
		const int TextureSize = 1024;
		// The em size of a glyph cell: 28, the size this game's own text code is written for
		// (gameSystem.Draw2D.cs tex_font_req: "Sizes are relative to a 28-pixel base").
		const int EmSize = 28;
		readonly Dictionary<char, CharacterInfo> m_Glyphs = new Dictionary<char, CharacterInfo>();
		int m_PenX, m_PenY;

		public Material material;

		// A font asset (the placeholder handed out for a missing font is one of these).
		public Font()
		{
			material = new Material(Shader.Find("GUI/Text Shader"));
			material.mainTexture = new Texture2D(TextureSize, TextureSize, TextureFormat.Alpha8, false);
		}

		public void RequestCharactersInTexture(string characters)
		{
			if (characters == null) return;
			foreach (char c in characters)
			{
				if (m_Glyphs.ContainsKey(c)) continue;
				int em = EmSize;
				int adv = IsFullWidth(c) ? em : (em + 1) / 2;
				if (m_PenX + adv > TextureSize)
				{
					m_PenX = 0;
					m_PenY += em;
				}
				if (m_PenY + em > TextureSize)
				{
					m_Glyphs.Clear();
					m_PenX = m_PenY = 0;
				}
				CharacterInfo ci = new CharacterInfo();
				ci.index = c;
				ci.width = adv;
				// Ascent 7/8 em above the baseline, descent the rest below.
				float ascent = em * 0.875f;
				ci.vert = new Rect(0f, ascent, adv, -em);
				ci.uv = new Rect((float)m_PenX / TextureSize, (float)m_PenY / TextureSize, (float)adv / TextureSize, (float)em / TextureSize);
				ci.flipped = false;
				m_Glyphs[c] = ci;
				m_PenX += adv;
			}
		}

		// The glyphs placed in the texture so far.
		public CharacterInfo[] characterInfo => new List<CharacterInfo>(m_Glyphs.Values).ToArray();

		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			return m_Glyphs.TryGetValue(ch, out info);
		}

		static bool IsFullWidth(char c)
		{
			return (c >= 0x1100 && c <= 0x115F) || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3)
				|| (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFE30 && c <= 0xFE4F) || (c >= 0xFF00 && c <= 0xFF60) || (c >= 0xFFE0 && c <= 0xFFE6);
		}
	}
}
