// Stand-in for Unity's immediate-mode GUI: GUI calls draw nothing but append a line to GUI.Drawn;
// GUIStyle measures text with a fixed-pitch estimate (0.5 * fontSize per char, 1.2 * fontSize per line).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public class GUI
	{
		// What was drawn this frame, one line per call ("Label: text"); Engine clears it before OnGUI.
		public static List<string> Drawn = new List<string>();

		static GUISkin s_Skin;
		public static GUISkin skin
		{
			get { return s_Skin ?? (s_Skin = new GUISkin()); }
			set { s_Skin = value; }
		}

		public static Color color { get; set; } = Color.white;

		public static void Label(Rect position, string text) { Drawn.Add("Label: " + text); }
		public static void Label(Rect position, GUIContent content) { Label(position, content.text); }
		public static void Label(Rect position, string text, GUIStyle style) { Label(position, text); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Label(position, content.text); }

		public static void Box(Rect position, string text) { Drawn.Add("Box: " + text); }
		public static void Box(Rect position, GUIContent content) { Box(position, content.text); }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { Box(position, content.text); }

		public static void DrawTexture(Rect position, Texture image) { Drawn.Add("DrawTexture: " + Name(image)); }
		/// <summary>
		/// The texCoords and alphaBlend arguments are ignored here, so the entry is the same one
		/// DrawTexture adds, while Unity draws only the given part of the texture.
		/// </summary>
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { DrawTexture(position, image); }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { DrawTexture(position, image); }

		static string Name(Texture t) { return t == null ? "null" : t.name; }
	}

	public sealed class GUISkin
	{
		public Font font { get; set; }
		GUIStyle m_label = new GUIStyle { name = "label" };
		GUIStyle m_box = new GUIStyle { name = "box", alignment = TextAnchor.UpperCenter, padding = new RectOffset(6, 6, 3, 3) };
		GUIStyle m_button = new GUIStyle { name = "button", alignment = TextAnchor.MiddleCenter, padding = new RectOffset(6, 6, 3, 3) };

		public GUIStyle label { get { return m_label; } set { m_label = value; } }
		public GUIStyle box { get { return m_box; } set { m_box = value; } }
		public GUIStyle button { get { return m_button; } set { m_button = value; } }

		// Built-in style names are matched case-insensitively; an unknown name logs an error and gives a blank style.
		public GUIStyle GetStyle(string styleName)
		{
			switch (styleName.ToLowerInvariant())
			{
				case "label": return m_label;
				case "box": return m_box;
				case "button": return m_button;
				default: Debug.LogError("Unable to find style '" + styleName + "' in skin"); return new GUIStyle();
			}
		}
	}

	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}

	public sealed class GUIStyle
	{
		public string name { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; } = true;
		public RectOffset padding { get; set; } = new RectOffset();
		public GUIStyleState normal { get; set; } = new GUIStyleState();

		// 0 means the default font size.
		float Size { get { return fontSize > 0 ? fontSize : 13; } }
		public float lineHeight { get { return Size * 1.2f; } }
		float CharWidth { get { return Size * 0.5f; } }

		static readonly Regex s_Tags = new Regex(@"</?(b|i|size|color|material|quad)(=[^>]*)?>");
		string Visible(string text) { text = text ?? ""; return richText ? s_Tags.Replace(text, "") : text; }

		// Width of the longest line, height of all lines, no wrapping.
		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = Visible(content.text).Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			return new Vector2(longest * CharWidth + padding.horizontal, lines.Length * lineHeight + padding.vertical);
		}

		// Height of the text laid out at the given width, wrapped by words when wordWrap is on.
		public float CalcHeight(GUIContent content, float width)
		{
			string text = Visible(content.text);
			int lines = 0;
			int perLine = (int)Math.Floor((width - padding.horizontal) / CharWidth);
			foreach (string para in text.Split('\n'))
				lines += wordWrap && perLine > 0 ? WrappedLines(para, perLine) : 1;
			return lines * lineHeight + padding.vertical;
		}

		static int WrappedLines(string para, int perLine)
		{
			int lines = 1, used = 0;
			foreach (string word in para.Split(' '))
			{
				int len = word.Length;
				int need = used == 0 ? len : used + 1 + len;
				if (need <= perLine) { used = need; continue; }
				if (used > 0) { lines++; used = 0; }
				// A word longer than a line is broken across lines.
				while (len > perLine) { lines++; len -= perLine; }
				used = len;
			}
			return lines;
		}
	}

	public class GUIContent
	{
		public static readonly GUIContent none = new GUIContent("");

		public string text { get; set; }

		public GUIContent() { text = ""; }
		public GUIContent(string text) { this.text = text; }
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		/// <summary>
		/// This has an empty body here, while Unity draws the line in the Scene view when it is
		/// called from OnDrawGizmos.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
