/*
 * A full-screen fader. Set picks a background style by label hash, fills its sprite and "Text"
 * child, fades in, and returns how long the caller should wait. When a tag was given,
 * SceneObjectUpdate hides the fader and posts that tag as a UI event once the fade-in completes.
 */
using System;
using UnityEngine;

public class UIFader : UIControl {

	[Serializable]
	public struct Background {
        [SerializeField]
        public string textLabel;
		public Sprite sprite;
		public float attenuationSpeed;
		public float hold;
		public int fontSize;
		public Color textColor;
	}

	private string faderTag;
	public Background[] backgrounds;
	public Background defaultBackground;
	private Background selectedBackground;

	//重写基类Attenuate方法
	public override void Attenuate (float attenuation)
	{
		base.Attenuate (attenuation);
	}

	//渐隐渐显效果
	public float Set(int textLabel, string tag = null, bool fadeIn = true) {
		faderTag = tag;

		selectedBackground = defaultBackground;
		// The last background whose hashed label equals textLabel wins; if none match,
		// defaultBackground is used.
		if (null != backgrounds)
		foreach (Background b in backgrounds)
			if (Utils.GetHashPositive(b.textLabel) == textLabel)
				selectedBackground = b;

		// Zero keeps the scale fixed, so the fade changes alpha only.
		attenuationScale = 0.0f;
		attenuationSpeed = selectedBackground.attenuationSpeed;
		//更新SpriteRenderer部件的sprite
		SpriteRenderer(true).sprite = selectedBackground.sprite;
		GetControl<UITextButton>("Text").fontSize = selectedBackground.fontSize*10;
		GetControl<UITextButton>("Text").SetText(Main.strings.GetString(textLabel));
		GetControl<UITextButton>("Text").SetColor(selectedBackground.textColor);
		GetControl<UITextButton>("Text").UpdateText();
		Show(true, fadeIn);
		gameObject.SetActive(true);
		Attenuate(attenuation);

		// Example: speed 2 and hold 1.5 return 0.5 + 1.5 = 2.0.
		return GetFadeInTime()+selectedBackground.hold;
	}

	//获取渐显时间
	public float GetFadeInTime() {
		if (selectedBackground.attenuationSpeed < Mathf.Epsilon)
			return 0.0f;
		return 1.0f/selectedBackground.attenuationSpeed;
	}

	public void Remove() {
		faderTag = null;
		Show(false);
	}

	public bool Completed() {
		return (attenuation == 1.0f || !Visible);
	}

	public override void SceneObjectUpdate ()
	{
		if (null != faderTag && Completed()) {
			// The tag is cleared before posting so the event fires only once; Remove clears it to
			// cancel the event.
			string tempTag = faderTag;
			faderTag = null;
			Show(false);
			Main.ui.PostEvent(tempTag);
		}
		
		base.SceneObjectUpdate ();
	}
}
