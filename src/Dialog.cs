/*
 * Shows a list of localized choice lines near the bottom of the screen with IMGUI, highlights the
 * one under the pointer and, on a tap, reports its index to the scene and fades out.
 * BeginAddingLines resets the list and requests layout, and AddLine appends entries. The next
 * OnGUI measures the lines once and stacks them upward from the bottom, then draws a sprite
 * backing and the text for each. TraceLine uses the stored tops to map a pointer to a line.
 */
using System.Collections.Generic;
using UnityEngine;

public class Dialog : UIControl
{
	Color	textColor = Color.white;
	Color	textColorUnderCursor = new Color(1.0f, 1.0f, 0.5f);
	public Sprite	sprite = null;
	
	/// <summary>
	/// Cached layout for one line in GUI coordinates; top is the upper edge of its text rect,
	/// filled in by OnGUI.
	/// </summary>
	public struct						Line
	{
		public string					text;	
		public float					width;
		public float					height;
		public float					top;
	}
	const float                         leftOffsetInLines = 1.0f;
	const float                         bottomOffsetInLines = 1.0f;
	const float                         addLineOffsetInLines = 0.2f;
	const int                           fontSize = 20;
	List<Line>                          lines = null;
	/// <summary>
	/// Index of the line under the pointer, or -1 for none.
	/// </summary>
	int                                 selectedLine = -1;
	float                               lineHeight = 0;
	float                               lineLeft = 0;
	float                               lineWidth = 0;
	/// <summary>
	/// Set when the lines need measuring; OnGUI clears it after one layout pass.
	/// </summary>
	bool                                formatLines = false;
	
	/// <summary>
	/// Must come before AddLine, since lines starts null. It also clears the selection and requests
	/// a fresh layout.
	/// </summary>
	public void							BeginAddingLines()
    {
		lines = null;
		lines = new List<Line>();
		formatLines = true;
		selectedLine = -1;
    }
	
	public void							AddLine(string textId)
    {
		Line    l = new Line();
		// The text is the localized string looked up by the hash of textId, prefixed with a dash.
		l.text = string.Format("— {0}", Main.strings.GetString(Utils.GetHashPositive(textId)));
		lines.Add(l);
    }
	
	public int							TraceLine(Vector2 pointerPosition)
	{
		Vector3 pointer = Camera.main.WorldToScreenPoint(new Vector3(pointerPosition.x, pointerPosition.y, 0.0f));
		// Screen coordinates grow upward and GUI coordinates grow downward, so y is flipped to
		// compare with the tops.
		pointer.y = (Screen.height - pointer.y);


		if (null == lines)
		{
			return -1;
		}
		// Returns the line whose band from its own top to the next line's top holds the pointer.
		// Example: tops 400, 450 and 500 give 1 for y 470, 2 for y 500 or more, and -1 for y 380.
		// Before the first layout all tops are 0, so any on-screen pointer maps to the last line.
		for (int i = lines.Count - 1; i >= 0; i--)
		{
			if (pointer.y >= lines[i].top)
			{
				if (i + 1 < lines.Count)
				{
					if (pointer.y >= lines[i + 1].top)
					{
						continue;
					}
				}			
				return i;
			}
		}
		return -1;
	}

	override public bool				OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		selectedLine = TraceLine(pointerPosition);
		
		// A tap outside every line, or with no scene, leaves the dialog open.
		if (selectedLine >= 0 && null != Main.scene)
		{
			Main.scene.OnUserClicksDialog(selectedLine);
			Show(false, true);
		}
		
		return true;
    }
	override public bool				OnMouseMoveHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		selectedLine = TraceLine(pointerPosition);
		
		return true;
	}
	/// <summary>
	/// Sets alignment, font, scaled size and word wrap on the skin's Label style and returns it;
	/// callers set the text color.
	/// </summary>
	GUIStyle							SelectStyle()
    {
		GUIStyle s = GUI.skin.GetStyle("Label");
		s.alignment = TextAnchor.MiddleLeft;
		
		s.font = Main.ui.GetFont();		
		s.fontSize = Main.ui.FindFontSize(fontSize);
		s.wordWrap = true;
		return s;
    }

	override public void				Show(bool show, bool attenuate = true)
	{
		base.Show(show, attenuate);
		// Passes the visibility that base.Show has just set on to the subtitles.
		Main.subtitles.SetAlign(GetVisible()); 
	}
	public void                         OnGUI()
    {
		// Without lines, a yellow warning is drawn in the corner instead.
		if (null == lines || lines.Count <= 0)
		{
			GUIStyle s = GUI.skin.GetStyle("Label");
			s.alignment = TextAnchor.UpperLeft;
			s.fontSize = Main.ui.FindFontSize(fontSize);
			s.wordWrap = false;
			s.normal.textColor = Color.yellow;
			
			s.font = Main.ui.GetFont();

			Rect r = new Rect(0, 0, 999, 999);
			GUI.Label(r, "Warning: no lines assigned to dialog");
			return;
		}
		// Layout happens here, not in AddLine, because GUI.skin and style measuring can only be
		// used inside OnGUI.
		if (true == formatLines)
		{
			formatLines = false;
			
			GUIStyle s = SelectStyle();
	        // The height of an empty string is one text line, the unit for the margins and
	        // spacing.
	        lineHeight = s.CalcHeight(new GUIContent(""), 0.0f);
			lineLeft = lineHeight * leftOffsetInLines;
			lineWidth = Screen.width - lineLeft * 2.0f;
			float y = Screen.height - lineHeight * bottomOffsetInLines;
	        // Lines stack upward, last line lowest, with 0.2 line heights between them. Example:
	        // line height 20 on a 600-pixel screen starts y at 580, and a one-line last entry gets
	        // top 580 - 24 = 556.
	        for (int i = lines.Count - 1; i >= 0; i--)
            {
	            Line    l = lines[i];
				l.width = s.CalcSize(new GUIContent(lines[i].text)).x;
				l.height = s.CalcHeight(new GUIContent(lines[i].text), lineWidth);
				y -= l.height + lineHeight * addLineOffsetInLines;
				l.top = y;
				lines[i] = l;
            }
        }
	    
		Color		color = Color.white;
		// The alpha of GUI.color follows the fade value, so the backing and the text fade with the
		// control; it is reset to white at the end.
		color.a = attenuation;
		GUI.color = color;
		
		for (int i = lines.Count - 1; i >= 0; i--)
		{
			// The backing starts one text height above the line and is three heights tall. It is
			// widened by one height and made at least twice as wide as it is tall, so the two
			// square end caps fit.
			Rect r = new Rect(lineLeft, lines[i].top - lines[i].height, lines[i].width, lines[i].height + lines[i].height * 2.0f);
			r.x -= r.height / 2.0f;
			r.width += r.height;
			r.width = Mathf.Max(r.width, r.height * 2.0f);		
			
			// Three-slice drawing: square caps at each end take the sprite's end regions, as wide
			// as its UV rect is tall, and the middle region is stretched.
			Rect		left = new Rect(r.x, r.y, r.height, r.height);
			Rect		right = new Rect(r.x + r.width - r.height, r.y, r.height, r.height);
			Rect		center = new Rect(r.x + r.height, r.y, r.width - r.height * 2.0f, r.height);

			Rect		uv = Utils.GetSpriteUV(sprite);
			Rect		leftUV = new Rect(uv.x, uv.y, uv.height, uv.height);
			Rect		rightUV = new Rect(uv.x + uv.width - uv.height, uv.y, uv.height, uv.height);
			Rect		centerUV = new Rect(uv.x + uv.height, uv.y, uv.width - uv.height * 2.0f, uv.height);
			
			GUI.DrawTextureWithTexCoords(left, sprite.texture, leftUV);
			GUI.DrawTextureWithTexCoords(right, sprite.texture, rightUV);
			GUI.DrawTextureWithTexCoords(center, sprite.texture, centerUV);
		}

		// Text is drawn in a second pass so that no backing covers another line's text; the
		// hovered line uses the highlight color.
		for (int i = lines.Count - 1; i >= 0; i--)
		{
			GUIStyle s = SelectStyle();		
		    color = textColor;
			if (selectedLine == i)
			{
				color = textColorUnderCursor;
			}			
	        s.normal.textColor = color;

			Rect	r = new Rect(lineLeft, lines[i].top , lineWidth, lines[i].height);
			GUI.Label(r, lines[i].text);
        }
			
		GUI.color = Color.white;
    }
}
