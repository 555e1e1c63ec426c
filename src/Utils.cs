using System.IO;
using UnityEngine;

// Shared helpers: string ids, compares, easing and math, sprites, bits, save backups and the
// singleton prefabs.
public static class Utils
{
	// Stable id of a string: 32-bit FNV-1a over its UTF-16 code units, top bit cleared. The same on
	// every run and machine, since saves and resource names hold it. Null or "" give 0.
	public static int GetHashPositive(this string s)
	{
		if (string.IsNullOrEmpty(s))
			return 0;
		uint hash = 2166136261;
		foreach (char c in s)
			hash = (hash ^ c) * 16777619;
		return (int)(hash & 0x7fffffff);
	}

	// True when s starts with prefix (case-sensitive); a null s never does.
	public static bool CompareN(string s, string prefix)
	{
		return s != null && s.StartsWith(prefix, System.StringComparison.Ordinal);
	}

	public static bool CompareNoCase(string a, string b)
	{
		return string.Equals(a, b, System.StringComparison.OrdinalIgnoreCase);
	}

	public static float Min(float a, float b) { return a < b ? a : b; }
	public static float Max(float a, float b) { return a > b ? a : b; }
	public static int Max(int a, int b) { return a > b ? a : b; }
	public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
	public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
	public static float Saturate(float v) { return Clamp(v, 0.0f, 1.0f); }

	// Unclamped: callers saturate t themselves where they need to.
	public static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
	public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }

	// Smoothstep: 0 and 1 stay in place, the curve eases in and out between them.
	public static float Delinearize(float t) { return t * t * (3.0f - 2.0f * t); }

	// Two wobbles of the given amount around the line from 0 to 1, dying out towards 1.
	public static float ShakeTwice(float t, float amount)
	{
		return t + amount * (1.0f - t) * Mathf.Sin(t * Mathf.PI * 4.0f);
	}

	// Repeatable pseudo-random number in [0, range) for a seed (an integer hash of the seed).
	public static int ConstRandom(int range, int seed)
	{
		uint x = (uint)seed * 2654435761u;
		x ^= x >> 15;
		x *= 2246822519u;
		x ^= x >> 13;
		return (int)(x % (uint)range);
	}

	public static float ConstRandomFloat(float range, int seed)
	{
		return ConstRandom(65536, seed) / 65536.0f * range;
	}

	// Screen diagonal in inches.
	public static float GetRealSizeScreen()
	{
		float w = Screen.width, h = Screen.height;
		return Mathf.Sqrt(w * w + h * h) / Screen.dpi;
	}

	// The sprite's rectangle in its texture, in 0..1 texture coordinates.
	public static Rect GetSpriteUV(Sprite sprite)
	{
		Rect r = sprite.textureRect;
		float w = sprite.texture.width, h = sprite.texture.height;
		return new Rect(r.x / w, r.y / h, r.width / w, r.height / h);
	}

	public static void Swap<T>(ref T a, ref T b)
	{
		T t = a;
		a = b;
		b = t;
	}

	// The point of segment a-b nearest to p.
	public static Vector2 PointToSegmentProject2(this Vector2 p, Vector2 a, Vector2 b)
	{
		Vector2 ab = b - a;
		float length2 = ab.DotProduct2(ab);
		if (length2 <= 0.0f)
			return a;
		return a + ab * Saturate((p - a).DotProduct2(ab) / length2);
	}

	public static float DotProduct2(this Vector2 a, Vector2 b)
	{
		return a.x * b.x + a.y * b.y;
	}

	// dst gets the sprites named spriteName ("name", "name_variant" or "nameN"; null takes all) in
	// their order, skipping the first `first` of them and taking `count` (0: all the rest).
	public static void AssignSprites(Sprite[] allSprites, ref Sprite[] dst, string spriteName, int first, int count)
	{
		System.Collections.Generic.List<Sprite> found = new System.Collections.Generic.List<Sprite>();
		foreach (Sprite s in allSprites)
		{
			if (spriteName != null)
			{
				if (!s.name.StartsWith(spriteName, System.StringComparison.Ordinal))
					continue;
				string rest = s.name.Substring(spriteName.Length);
				int n;
				if (rest.Length > 0 && rest[0] != '_' && !int.TryParse(rest, out n))
					continue;
			}
			if (first > 0)
			{
				first--;
				continue;
			}
			found.Add(s);
			if (found.Count == count)
				break;
		}
		dst = found.ToArray();
	}

	public static bool ReadBit(uint value, int bit) { return ((value >> bit) & 1u) != 0; }
	public static void RaiseBit(ref uint value, int bit) { value |= 1u << bit; }

	// Refreshes the texts of every UI control under the scene's roots, inactive ones too (after a
	// language change).
	public static void UpdateText()
	{
		foreach (Transform t in Object.FindObjectsOfType<Transform>())
		{
			if (t.parent != null)
				continue;
			foreach (UIControl c in t.GetComponentsInChildren<UIControl>(true))
				c.UpdateText();
		}
	}

	// Before dir+name+ext is overwritten: its copies name+ext.1 (newest) .. name+ext.N move one
	// step older, the last one is dropped, and the current file becomes .1.
	public static void BackupFile(string dir, string name, string ext, int maxBackups)
	{
		string file = dir + name + ext;
		if (!File.Exists(file))
			return;
		File.Delete(file + "." + maxBackups);
		for (int i = maxBackups - 1; i >= 1; i--)
		{
			if (File.Exists(file + "." + i))
				File.Move(file + "." + i, file + "." + (i + 1));
		}
		File.Copy(file, file + ".1");
	}

	// The existing T if there is one; else an instance of the prefab Resources/Prefabs/name; else a
	// new object of that name with a T.
	public static T FindOrCreatePrefabInstance<T>(string name) where T : Component
	{
		T found = Object.FindObjectOfType<T>();
		if (found != null)
			return found;
		GameObject prefab = Resources.Load("Prefabs/" + name) as GameObject;
		if (prefab == null)
			return new GameObject(name).AddComponent<T>();
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.name = name;
		return go.GetComponent<T>();
	}
}
