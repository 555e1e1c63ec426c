/*
 * A TextMesh label that sizes its font to the screen, translates its text through Main.strings and
 * can wrap it to a RectTransform width. UpdateText rescales the font and then calls
 * TranslateWrapAndAssign, which SetText also calls; SetTextHard writes raw text. Hover only
 * recolours the text, and fades set the text alpha along with the sprite's.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UITextButton : UISpeedButton {
	public string text;
	public int fontSize = 0;
	public bool wrap;
	public bool translate = true;

	private string translatedText;
	/// <summary>
	/// Break points for wrapping; space is not among them, so lines break only after these
	/// characters.
	/// </summary>
	private const string separators = "~!@#$%^&*()_+=-`\\[];/.,<>?|";

	public override void SceneObjectInitialize() {
		base.SceneObjectInitialize ();
		//获取TextMesh
		TextMesh mesh = GetComponent<TextMesh>();
		//设置文字颜色
		mesh.color = normalColor;
	}


    //更新文字
	public override void UpdateText()
    {
        base.UpdateText();
        //如果字体大小小于1 给个默认值
        if (fontSize < 1)
			fontSize = 1;
        //用于计算屏幕缩放的两个世界坐标点
		Vector3 worldPoint0 = new Vector3(0, 0, 0);
		// Measures pixels per world unit. Example: 200 pixels gives currentFontSize 2, so fontSize
		// 3 renders at mesh size 6 with characterSize 0.025. That is the same world size as 100
		// pixels (3, 0.05), but at higher resolution.
		Vector3 worldPoint1 = new Vector3(1, 0, 0);
		Camera camera = FindObjectOfType<Camera>();
		Vector3 p0 = camera.WorldToScreenPoint(worldPoint0);
		Vector3 p1 = camera.WorldToScreenPoint(worldPoint1);
        // 获取字体大小
		float currentFontSize = (p1.x - p0.x) * 0.01f;
        //获得TextMesh实例(这个实例要确认存在)
		TextMesh mesh = GetComponent<TextMesh>();
        //保存当前字体大小
		mesh.fontSize = (int)(currentFontSize * fontSize);
        //(字体默认大小 / 当前字体大小)
		mesh.characterSize = (0.05f / currentFontSize );

		TranslateWrapAndAssign();
	}

    //用于翻译文字
	void TranslateWrapAndAssign() {
        //是否需要翻译
		if (!translate) {
            //如果不用翻译则显示本身的字
			translatedText = text;
		} else {
            //获得坐标信息
			Transform t = this.transform;
			// With empty text, the key is built from object names root-first, up to but not
			// including an object named "ui": ui/Menu/Play gives "MenuPlay".
			string key = text;
            //如果当前文字为空则用到"ui"为止的各级物体名拼接
			if (string.IsNullOrEmpty(key))
				for (; null != t; t = t.parent) {
					if ("ui" == t.gameObject.name) break;
					key = t.name + key;
				}
			//确认翻译组件存在
			if (null == Main.strings)
				Main.LoadStrings();
			// A numeric key is read as a string id; a missing translation shows as the key in
			// angle brackets.
			int i;
            //转换当前获得的文字格式
			if (int.TryParse(key, out i))
				translatedText = Main.strings.GetString(i);
			else
				translatedText = Main.strings.TranslateString(key);
            //如果不存在则显示 初始值 （就是一个默认值，当前组件没有这个文字的情况下）
			if (null == translatedText)
				translatedText = "<" + key + ">";
		}
        //获取TextMesh 实例
		TextMesh mesh = GetComponent<TextMesh>();
        //设置文字格式
		if (wrap) {
			if (null == GetComponent<RectTransform>()) {
				Debug.LogWarning("UITextButton::TranslateWrapAndAssign: wrap is on, but RectTransform is not assigned");
			} else {
				// mesh.text is set first because GetCharWidth measures characters from it.
				mesh.text = translatedText;
				int lastSeparatorCharIndex = -1;
				float lineLen = 0.0f;
				string wrappedText = string.Empty;
				//RectTransform 的宽度
				float rectWidth = GetComponent<RectTransform>().rect.width;
				int startLineCharIndex = 0;
				//对传入的字符进行修改
				for (int i=0; i<translatedText.Length; ) {
					// A separator at the very start of a line is not taken as a break point.
					if (lineLen > 0) {
						for (int k=separators.Length-1; k>=0; k--)
							if (separators[k] == translatedText[i])
								lastSeparatorCharIndex = i;
					}
					lineLen += GetCharWidth(i, mesh);
					// An explicit newline emits the line, with leading spaces and tabs removed,
					// and restarts measuring.
					if (translatedText[i] == '\n') {
						string line = translatedText.Substring(startLineCharIndex, i+1-startLineCharIndex);
						int j = 0;
						for (; j<line.Length; j++)
							if (line[j] != ' ' && line[j] != '\t') break;
						wrappedText += line.Remove(0, j);

						i+=1;
						startLineCharIndex = i;
						
						lastSeparatorCharIndex = -1;
						lineLen = 0.0f;
					} else if (lineLen > rectWidth && lastSeparatorCharIndex >= 0) {
						// Past the rect width, the line is cut after the last separator and the
						// scan resumes just after it; if no separator has been seen yet, the line
						// keeps growing.
						string line = translatedText.Substring(startLineCharIndex, lastSeparatorCharIndex+1-startLineCharIndex);
						int j = 0;
						for (; j<line.Length; j++)
							if (line[j] != ' ' && line[j] != '\t') break;
						wrappedText += line.Remove(0, j);

						wrappedText += '\n';
						
						i = lastSeparatorCharIndex+1;
						startLineCharIndex = i;
						
						lastSeparatorCharIndex = -1;
						lineLen = 0.0f;
					} else {
						i++;
					}
				}
				// The remaining tail is appended without trimming.
				wrappedText += translatedText.Substring(startLineCharIndex, translatedText.Length - startLineCharIndex);
				translatedText = wrappedText;
			}
		}
		mesh.text = translatedText;
	}
    //函数功能用于获取 第n个字符的宽度
	private float GetCharWidth(int n, TextMesh mesh) {
		CharacterInfo ci;
		float res = 0.0f;
        //如果字体中包含当前字符则获得其前进宽度
		if (mesh.font.GetCharacterInfo(mesh.text[n],out ci,mesh.fontSize, mesh.fontStyle)) {
			res += ci.advance;
		}
		// Converts glyph advance to world units: an advance of 20 with characterSize 0.05 gives
		// 0.1. A glyph missing from the font counts as 0.
		return res * mesh.characterSize * 0.1f;
	}


	//直接设置文字（不翻译）
	public void SetTextHard(string textToSet) {
        //保留新添加的文字
		text = textToSet;
        //init实例
		TextMesh tm = GetComponent<TextMesh>();
		tm.text = text;
	}

	//设置文字并翻译
	public void SetText(string textToSet) {
        //保存新添加得文字
		text = textToSet;
        //对文字样式进行更新
		TranslateWrapAndAssign();
	}

	//用于设置渲染文字颜色
	public void SetColor(Color color) {
        //保存常规颜色
		normalColor = color;
        //设置TextMesh颜色
		GetComponent<TextMesh>().color = color;
	}

	//设置字体透明度
	public override void SetAttenuationAlpha(float attenuation) {
		base.SetAttenuationAlpha(attenuation);
		TextMesh mesh = gameObject.GetComponent<TextMesh>();
		Color color = mesh.color;
		color.a = attenuation;
		mesh.color = color;
	}

	//播放文字鼠标悬浮效果
	public override void SetOn() {
		GetComponent<TextMesh>().color = speedColor;
	}

	//播放文字鼠标悬浮移出效果
	public override void SetOff() {
		GetComponent<TextMesh>().color = normalColor;
	}
}
