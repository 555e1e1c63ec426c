// Stand-in for Unity's Resources: loads files under Engine.ResourcesPath by path without extension (case-insensitive),
// the kind of asset chosen by extension: .prefab (PrefabReader), .txt/.xml/.json/.bytes/.csv (TextAsset),
// .png/.jpg (Texture2D of the file's size with blank pixels, plus its Sprites: the whole image, or the named rects of a
// `<file>.sprites` sidecar with `name x y w h` lines), .wav (AudioClip), .mp4/.webm/.mov (VideoClip; seconds in a
// `<file>.length` sidecar, else 1), .controller (RuntimeAnimatorController; `clipName seconds` lines), .mixer
// (AudioMixerGroup named after the file; its content is not read). Cached per path.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.Video;

namespace UnityEngine
{
	public sealed class Resources
	{
		/// <summary>
		/// Only files with these extensions count as assets in this stub, while Unity's Resources
		/// also loads the many other kinds it imports, such as .mat, .asset, .ogg or .mp3.
		/// </summary>
		static readonly string[] s_Extensions = { ".prefab", ".txt", ".xml", ".json", ".bytes", ".csv", ".png", ".jpg", ".wav", ".mp4", ".webm", ".mov", ".controller", ".mixer" };
		static Dictionary<string, List<Object>> s_Files = new Dictionary<string, List<Object>>();
		static Dictionary<string, List<Object>> s_Paths = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);

		public static void ClearCache()
		{
			s_Files.Clear();
			s_Paths.Clear();
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			foreach (Object asset in AssetsAt(path))
			{
				Object o = Match(asset, systemTypeInstance);
				if (o != null)
					return o;
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o);
		}

		// Assets of the file at path, then of every file in the folder at path (subfolders included, by name).
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> result = new List<Object>();
			List<Object> assets = new List<Object>(AssetsAt(path));
			string dir = Find(path, true);
			if (dir != null)
			{
				List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
				files.Sort(StringComparer.Ordinal);
				foreach (string file in files)
					if (Array.IndexOf(s_Extensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
						assets.AddRange(AssetsOf(file));
			}
			foreach (Object asset in assets)
			{
				Object o = Match(asset, systemTypeInstance);
				if (o != null)
					result.Add(o);
			}
			return result.ToArray();
		}

		/// <summary>
		/// Nothing is unloaded and the cache is kept in this stub, unlike Unity, which frees assets
		/// that are no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		static Object Match(Object asset, Type type)
		{
			if (type.IsInstanceOfType(asset))
				return asset;
			GameObject go = asset as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type))
				return go.GetComponent(type);
			return null;
		}

		static List<Object> AssetsAt(string path)
		{
			List<Object> assets;
			if (!s_Paths.TryGetValue(path, out assets))
			{
				assets = new List<Object>();
				foreach (string ext in s_Extensions)
				{
					string file = Find(path + ext, false);
					if (file != null)
						assets.AddRange(AssetsOf(file));
				}
				s_Paths[path] = assets;
			}
			return assets;
		}

		// Each path segment matches exactly or, failing that, ignoring case.
		static string Find(string path, bool directory)
		{
			string current = Engine.ResourcesPath;
			if (string.IsNullOrEmpty(current))
				return null;
			string[] parts = path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < parts.Length; i++)
			{
				bool wantDir = directory || i < parts.Length - 1;
				string exact = Path.Combine(current, parts[i]);
				if (wantDir ? Directory.Exists(exact) : File.Exists(exact))
				{
					current = exact;
					continue;
				}
				if (!Directory.Exists(current))
					return null;
				string hit = null;
				foreach (string entry in wantDir ? Directory.EnumerateDirectories(current) : Directory.EnumerateFiles(current))
					if (string.Equals(Path.GetFileName(entry), parts[i], StringComparison.OrdinalIgnoreCase))
					{
						hit = entry;
						break;
					}
				if (hit == null)
					return null;
				current = hit;
			}
			return parts.Length > 0 || directory ? current : null;
		}

		static List<Object> AssetsOf(string file)
		{
			List<Object> assets;
			if (s_Files.TryGetValue(file, out assets))
				return assets;
			assets = new List<Object>();
			s_Files[file] = assets;
			string name = Path.GetFileNameWithoutExtension(file);
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".prefab":
					assets.Add(PrefabReader.Read(File.ReadAllText(file), name));
					break;
				case ".txt": case ".xml": case ".json": case ".bytes": case ".csv":
					assets.Add(new TextAsset(File.ReadAllBytes(file), name));
					break;
				case ".png": case ".jpg":
					LoadImage(file, name, assets);
					break;
				case ".wav":
					assets.Add(LoadWav(file, name));
					break;
				case ".mp4": case ".webm": case ".mov":
					assets.Add(new VideoClip(name, ReadSeconds(file + ".length", 1.0)));
					break;
				case ".controller":
					RuntimeAnimatorController controller = new RuntimeAnimatorController { name = name };
					List<AnimationClip> clips = new List<AnimationClip>();
					foreach (string[] w in Lines(file))
						clips.Add(new AnimationClip { name = w[0], m_Length = w.Length > 1 ? Number(w[1]) : 1f });
					controller.m_AnimationClips = clips.ToArray();
					assets.Add(controller);
					break;
				case ".mixer":
					assets.Add(new Audio.AudioMixerGroup { name = name });
					break;
			}
			return assets;
		}

		static void LoadImage(string file, string name, List<Object> assets)
		{
			int width = 0, height = 0;
			byte[] b = File.ReadAllBytes(file);
			if (b.Length >= 24 && b[0] == 137 && b[1] == 'P')
			{
				width = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
				height = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
			}
			else
			{
				// JPEG: walk the markers to the first start-of-frame.
				for (int i = 2; i + 8 < b.Length && b[i] == 0xFF; i += 2 + (b[i + 2] << 8 | b[i + 3]))
				{
					int m = b[i + 1];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					{
						height = b[i + 5] << 8 | b[i + 6];
						width = b[i + 7] << 8 | b[i + 8];
						break;
					}
				}
			}
			Texture2D texture = new Texture2D(width, height) { name = name };
			assets.Add(texture);
			if (!File.Exists(file + ".sprites"))
			{
				assets.Add(Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 100f));
				return;
			}
			foreach (string[] w in Lines(file + ".sprites"))
			{
				Sprite sprite = Sprite.Create(texture, new Rect(Number(w[1]), Number(w[2]), Number(w[3]), Number(w[4])), new Vector2(0.5f, 0.5f), 100f);
				sprite.name = w[0];
				assets.Add(sprite);
			}
		}

		// RIFF chunks: "fmt " gives channels, rate, block size and bits; "data" gives the sample count and, for 8 and
		// 16 bit PCM, the samples (-1..1, channels interleaved).
		static AudioClip LoadWav(string file, string name)
		{
			int channels = 1, frequency = 44100, blockAlign = 2, bits = 16, samples = 0;
			float[] data = null;
			using (BinaryReader r = new BinaryReader(File.OpenRead(file)))
			{
				Stream s = r.BaseStream;
				s.Position = 12;
				while (s.Position + 8 <= s.Length)
				{
					string id = new string(r.ReadChars(4));
					uint size = r.ReadUInt32();
					long next = s.Position + size + (size & 1);
					if (id == "fmt ")
					{
						r.ReadUInt16();
						channels = r.ReadUInt16();
						frequency = r.ReadInt32();
						r.ReadInt32();
						blockAlign = Math.Max(1, (int)r.ReadUInt16());
						bits = r.ReadUInt16();
					}
					else if (id == "data")
					{
						samples = (int)(Math.Min(size, s.Length - s.Position) / blockAlign);
						if (bits == 8 || bits == 16)
						{
							data = new float[samples * channels];
							for (int i = 0; i < data.Length; i++)
								data[i] = bits == 8 ? (r.ReadByte() - 128) / 128f : r.ReadInt16() / 32768f;
						}
						break;
					}
					s.Position = next;
				}
			}
			AudioClip clip = AudioClip.Create(name, samples, channels, frequency, false);
			clip.m_Data = data;
			return clip;
		}

		static IEnumerable<string[]> Lines(string file)
		{
			foreach (string line in File.ReadAllLines(file))
			{
				string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length > 0 && !w[0].StartsWith("#"))
					yield return w;
			}
		}

		static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		static double ReadSeconds(string file, double fallback)
		{
			double v;
			return File.Exists(file) && double.TryParse(File.ReadAllText(file).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : fallback;
		}
	}
}
