// Stand-in for Unity's asset types (Sprite, Texture, Texture2D, TextAsset, AudioClip, Material, Shader, AnimationClip,
// RuntimeAnimatorController): plain data holders; Texture2D keeps a Color[] and writes real PNG files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;
		Vector2 m_Pivot;	// in pixels from the rect's bottom-left
		float m_PixelsPerUnit;

		Sprite() { }

		// pivot is normalized (0..1 of the rect), as in Unity's Sprite.Create.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			Sprite s = new Sprite();
			s.m_Texture = texture;
			s.m_Rect = rect;
			s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.m_PixelsPerUnit = pixelsPerUnit;
			s.name = texture != null ? texture.name : "";
			return s;
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		public Rect textureRect { get { return m_Rect; } }

		// Local (world-unit) bounds of the quad: the pivot sits at the origin.
		public Bounds bounds
		{
			get
			{
				Vector2 c = (m_Rect.size * 0.5f - m_Pivot) / m_PixelsPerUnit;
				return new Bounds(new Vector3(c.x, c.y, 0f), new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0.2f));
			}
		}

		// A quad: bottom-left, top-left, top-right, bottom-right.
		public Vector2[] vertices
		{
			get
			{
				Bounds b = bounds;
				Vector2 mn = b.min, mx = b.max;
				return new Vector2[] { mn, new Vector2(mn.x, mx.y), mx, new Vector2(mx.x, mn.y) };
			}
		}

		/// <summary>
		/// Always one quad of two triangles here, while Unity's sprite mesh may follow the sprite's
		/// outline with more vertices.
		/// </summary>
		public ushort[] triangles { get { return new ushort[] { 0, 1, 2, 2, 3, 0 }; } }

		public Vector2[] uv
		{
			get
			{
				float w = m_Texture != null && m_Texture.width > 0 ? m_Texture.width : 1f;
				float h = m_Texture != null && m_Texture.height > 0 ? m_Texture.height : 1f;
				float x0 = m_Rect.xMin / w, x1 = m_Rect.xMax / w, y0 = m_Rect.yMin / h, y1 = m_Rect.yMax / h;
				return new Vector2[] { new Vector2(x0, y0), new Vector2(x0, y1), new Vector2(x1, y1), new Vector2(x1, y0) };
			}
		}
	}

	public class Texture : Object
	{
		protected int m_Width, m_Height;
		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public sealed class Texture3D : Texture
	{
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
	}

	// Pixels are stored bottom row first, like Unity's (x, y) with y up.
	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;
		TextureFormat m_Format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		/// <summary>
		/// mipChain is ignored, so this texture holds a single level of pixels, and
		/// GetPixels(miplevel) gives that level for any miplevel; Unity returns the pixels of the
		/// requested mip.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_Width = width;
			m_Height = height;
			m_Format = textureFormat;
		}

		// Allocated on first use: textures loaded from Resources often never touch their pixels.
		Color[] Pixels
		{
			get
			{
				if (m_Pixels == null)
				{
					m_Pixels = new Color[m_Width * m_Height];
					if (m_Format == TextureFormat.RGB24)
						for (int i = 0; i < m_Pixels.Length; i++)
							m_Pixels[i].a = 1f;
				}
				return m_Pixels;
			}
		}

		public Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0)
				return new Color(0, 0, 0, 0);
			// Out-of-range coordinates always clamp here, which GetPixelBilinear relies on at its
			// edges; Unity clamps or repeats them according to the texture's wrap mode.
			x = Math.Clamp(x, 0, m_Width - 1);
			y = Math.Clamp(y, 0, m_Height - 1);
			return Pixels[x + y * m_Width];
		}

		// u, v in 0..1; texel centres at (i + 0.5) / size, clamped at the edges.
		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
			int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
			float tx = fx - x0, ty = fy - y0;
			Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
			Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
			return Color.Lerp(a, b, ty);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
				return;
			if (m_Format == TextureFormat.RGB24)
				color.a = 1f;
			Pixels[x + y * m_Width] = color;
		}

		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
		public Color[] GetPixels(int miplevel) { return GetPixels(); }

		public void SetPixels(Color[] colors) { SetPixels(colors, 0); }
		public void SetPixels(Color[] colors, int miplevel)
		{
			for (int i = 0; i < Pixels.Length && i < colors.Length; i++)
				SetPixel(i % m_Width, i / m_Width, colors[i]);
		}

		/// <summary>
		/// Does nothing here, where Unity uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }

		// There is no rendered screen here: the area read comes back opaque black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, new Color(0, 0, 0, 1));
		}

		public byte[] EncodeToPNG()
		{
			bool alpha = m_Format != TextureFormat.RGB24;
			int bpp = alpha ? 4 : 3;
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + m_Width * bpp];
				for (int y = m_Height - 1; y >= 0; y--)
				{
					for (int x = 0; x < m_Width; x++)
					{
						Color c = Pixels[x + y * m_Width];
						int o = 1 + x * bpp;
						row[o] = ToByte(c.r);
						row[o + 1] = ToByte(c.g);
						row[o + 2] = ToByte(c.b);
						if (alpha)
							row[o + 3] = ToByte(c.a);
					}
					z.Write(row, 0, row.Length);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			WriteBE(ihdr, 0, (uint)m_Width);
			WriteBE(ihdr, 4, (uint)m_Height);
			ihdr[8] = 8;
			ihdr[9] = (byte)(alpha ? 6 : 2);
			WriteChunk(png, "IHDR", ihdr);
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte ToByte(float f) { return (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f); }

		static void WriteBE(byte[] b, int o, uint v)
		{
			b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v;
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			WriteBE(head, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc32(0xFFFFFFFFu, head, 4, 4);
			crc = Crc32(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			WriteBE(tail, 0, crc);
			s.Write(tail, 0, 4);
		}

		static uint[] s_CrcTable;

		static uint Crc32(uint crc, byte[] b, int offset, int count)
		{
			if (s_CrcTable == null)
			{
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				s_CrcTable = t;
			}
			for (int i = offset; i < offset + count; i++)
				crc = s_CrcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}
	}

	public class TextAsset : Object
	{
		byte[] m_Bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; this.name = name; }

		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}

	public sealed class AudioClip : Object
	{
		int m_Samples;
		internal int m_Frequency = 44100, m_Channels = 1;
		// The WAV's samples, channels interleaved (null when its format isn't read).
		internal float[] m_Data;

		AudioClip() { }

		/// <summary>
		/// The stream flag is ignored and no samples are kept (m_Data stays null), where Unity
		/// allocates the clip's sample data.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.m_Samples = lengthSamples;
			c.m_Frequency = frequency;
			c.m_Channels = channels;
			return c;
		}

		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
	}

	public class Material : Object
	{
		Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
			name = source.name;
		}

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }

		public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
	}

	public sealed class Shader : Object
	{
		static Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		Shader() { }

		/// <summary>
		/// Any name gives a shader here, made on first request and the same object for every later
		/// request; Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s))
				s_Shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Motion : Object
	{
	}

	public sealed class AnimationClip : Motion
	{
		internal float m_Length = 1f;

		public float length { get { return m_Length; } }
	}

	// Its clips are the Animator's states (state name = clip name); the first clip is the default state.
	public class RuntimeAnimatorController : Object
	{
		internal AnimationClip[] m_AnimationClips = new AnimationClip[0];

		public AnimationClip[] animationClips { get { return m_AnimationClips; } }
	}
}
