/*
 * Draws one text message centred at three quarters of the screen height, over a three-slice sprite
 * backing and with a dark one-pixel outline, fading with the control. SetText supplies the
 * message, and the start of any tap hides the control.
 */
using UnityEngine;


public class Info : UIControl
{
    Color               textColor = Color.white;
    string              text;
    public Sprite       sprite = null;
    const float         leftOffsetInLines = 2.0f;
    const int           fontSize = 24;
	override public bool OnTapBeginHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
        Show(false, true);
        return true;
    }
    public void SetText(string text)
    {
        this.text = text;
    }
    public void OnGUI()
    {		
        GUIStyle s = GUI.skin.GetStyle("Label");
        s.alignment = TextAnchor.MiddleLeft;
        s.font = Main.ui.GetFont();
		s.fontSize = Main.ui.FindFontSize(fontSize);
        s.wordWrap = true;
        // An empty string's height is one line; the side margins are two line heights each.
        float lineHeight = s.CalcHeight(new GUIContent(""), 0.0f);
        float lineLeft = lineHeight * leftOffsetInLines;
        float lineWidth = Screen.width - lineLeft * 2.0f;
        float textHeight = s.CalcHeight(new GUIContent(text), lineWidth);
        // Centres the text block at 75% of the screen height: a 600-pixel screen with 40-pixel
        // text gives a top of 430.
        float textTop = Screen.height * 0.75f - textHeight * 0.5f;
		Color	alpha = Color.white;
		alpha.a = attenuation;
		GUI.color = alpha;

		// The backing reaches 1.5 text heights past the text on each side and one text height
		// above and below, so it is three text heights tall.
		Rect r = new Rect(lineLeft - textHeight * 1.5f, textTop - textHeight, lineWidth + textHeight * 1.5f * 2.0f, textHeight + textHeight * 2.0f);
		r.width = Utils.Max(r.width, r.height * 2.0f);		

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
		
		// alpha is reused for the text color; fading still applies through the GUI.color set
		// above.
		alpha = textColor;
		Rect r2 = new Rect(lineLeft, textTop, lineWidth, textHeight);
		// Four copies in half-transparent black, each offset by one pixel in a different
		// direction, form an outline behind the final label.
		s.normal.textColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
		GUI.Label(new Rect(r2.x - 1, r2.y, r2.width, r2.height), text);
		GUI.Label(new Rect(r2.x + 1, r2.y, r2.width, r2.height), text);
		GUI.Label(new Rect(r2.x, r2.y - 1, r2.width, r2.height), text);
		GUI.Label(new Rect(r2.x, r2.y + 1, r2.width, r2.height), text);

		s.normal.textColor = alpha;
        GUI.Label(r2, text);
		
		GUI.color = Color.white;
	}
}
