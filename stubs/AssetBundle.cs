// Stand-in for Unity's AssetBundle and WWW. A bundle is not unpacked: LoadFromFile gives a bundle for any existing
// file, and LoadAsset(name) loads the asset of that name from Resources. WWW reads local files (plain paths or
// file:// URLs) at once, so it is done immediately; other URLs fail with an error (no network here).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		public static AssetBundle LoadFromFile(string path)
		{
			return File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;
		}

		public Object LoadAsset(string name) { return Resources.Load(name); }

		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public class WWW : CustomYieldInstruction
	{
		string m_Path;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		public WWW(string url)
		{
			m_Path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
			if (url.Contains("://") && !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				m_Error = "No network in this stand-in: " + url;
			else if (!File.Exists(m_Path))
				m_Error = "Cannot open file " + m_Path;
			else
				m_Bytes = File.ReadAllBytes(m_Path);
		}

		public bool isDone { get { return true; } }
		public string error { get { return m_Error; } }
		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
		public AssetBundle assetBundle { get { return m_Error == null ? AssetBundle.LoadFromFile(m_Path) : null; } }
		public override bool keepWaiting { get { return false; } }
	}
}
