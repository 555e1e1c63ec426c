// Stand-in for Unity's Font, FontStyle and CharacterInfo: no glyphs; every character advances 0.5 * size pixels.
namespace UnityEngine
{
	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3,
	}

	public struct CharacterInfo
	{
		public int index;
		public int size;
		public FontStyle style;
		public int advance { get; set; }
	}

	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }

		public Material material { get; set; }
		public int fontSize { get { return 16; } }

		// Size 0 means the font's own size.
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
		{
			if (size <= 0) size = fontSize;
			info = new CharacterInfo { index = ch, size = size, style = style, advance = (int)System.Math.Round(size * 0.5f) };
			// This always returns true, while Unity returns false for a character that has not yet
			// been requested into the font texture.
			return true;
		}

		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) { return GetCharacterInfo(ch, out info, size, FontStyle.Normal); }
		public bool GetCharacterInfo(char ch, out CharacterInfo info) { return GetCharacterInfo(ch, out info, 0, FontStyle.Normal); }
	}
}
