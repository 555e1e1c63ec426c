/*
 * Button behaviour shared by text buttons and sliders. Hover, leave and taps switch between ON,
 * OFF and CLICK sprite animations and tint colours. The label text is looked up by hashing the
 * parent's name plus the button's name. AssignSprites builds the two-clip animation set from a
 * sprite list, and the pointer overrides return false regardless of modal.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UISpeedButton : UIControl {

	public TextMeshPro textLocation;	

	public Color speedColor = Color.white;
	public Color normalColor = Color.white;
	public bool enableSpeed = true;

	string idString;
    //初始化按钮
	void Start() {
		// The lookup key joins the parent's name and this button's name, e.g. "Menu" and "Play"
		// give "MenuPlay". The text target falls back to the first TextMeshPro below the button.
		UIControl parent = UIControl.GetParent(this);
        //获得 父窗口名
		idString = parent.name;
        //加上当前按钮名
		idString += name;
        //如果文本组件未设置
		if (null == textLocation)
           //寻找UI3D Text类
			textLocation = GetComponentInChildren<TextMeshPro>();
        //如果文本组件已设置
		if (null != textLocation)
        {
            //设置文本渲染颜色
			textLocation.color = new Color32(200,200,200,255);
            //获得 文本赋值（需要索引得到的文本）
			textLocation.text = Main.strings.GetString(Utils.GetHashPositive(idString));
		}
	}

	//更新文本
	public override void UpdateText() {
		// Looks up the same key again, so a change in Main.strings shows after UpdateText.
		base.UpdateText();
		if (null != textLocation)
			textLocation.text = Main.strings.GetString(Utils.GetHashPositive(idString));
	}

	//用于游戏生命周期中的调用
	public virtual void SceneObjectUpdate() {			
		base.SceneObjectUpdate();
	}
	//绘制按钮交互动画
	public virtual void SetOn() {
		if (null == SpriteRenderer(true))
			return;
		// enableSpeed gates only the animation and text brightness; the sprite and material tint
		// are set either way.
		if (enableSpeed) {
			PlayAnimation(Utils.GetHashPositive("ON"));
			if (null != textLocation)
				textLocation.color = new Color32(255,255,255,255);

		}
		SpriteRenderer(true).color = speedColor;
		SpriteRenderer(true).material.color = speedColor;


	}

	//绘制按钮回复动画
	public virtual void SetOff() {
		if (null == SpriteRenderer(true))
			return;
		if (enableSpeed) {
			PlayAnimation(Utils.GetHashPositive("OFF"));
			if (null != textLocation)
				textLocation.color = new Color32(200,200,200,255);
		}
		SpriteRenderer(true).color = normalColor;
		SpriteRenderer(true).material.color = normalColor;
	}

	//绘制按钮点击动画
	public virtual void SetClick() {
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		if (null == sr)
			return;
		if (enableSpeed) {
			PlayAnimation(Utils.GetHashPositive("CLICK"));
			if (null != textLocation)
				textLocation.color = new Color32(255,255,255,255);
		}
		SpriteRenderer(true).color = normalColor;
		SpriteRenderer(true).material.color = normalColor;
	}

	public override void Show(bool show, bool attenuate = true) {
		base.Show(show, attenuate);
		// Only an empty string is replaced by the object name; a null label stays null.
		if (label == string.Empty)  {
			label = name;
		}
	}
	
	public override bool OnMouseEnterHandler(UIControl reciever, string path, Vector2 pointerPosition) {
		SetOn();
		return false;
	}

	public override bool OnMouseLeaveHandler(UIControl reciever, string path, Vector2 pointerPosition) {
		SetOff();
		return false;
	}

	public override bool OnRightMouseDownHandler(UIControl reciever, string path, Vector2 pointerPosition) {
		return base.OnRightMouseDownHandler(reciever, path, pointerPosition);
	}

	public override bool OnTapBeginHandler(UIControl reciever, string path, Vector2 pointerPosition) {
		SetClick();
		return false;
	}
	
	public override bool OnTapEndHandler(UIControl reciever, string path, Vector2 pointerPosition) {
		SetClick();
		return false;
	}

	public bool CompareSpriteName(string spriteName, string referenceName) {
		// Accepts the reference name alone or followed by an integer: "btn" and "btn12" match
		// "btn", while "btnA" and "xbtn" do not.
		if (spriteName.IndexOf(referenceName) != 0)
			return false;
		if (spriteName.Length > referenceName.Length) {
			string num = spriteName.Substring(referenceName.Length);
			int n;
			if (!int.TryParse(num, out n))
				return false;
		}
		return true;
	}

	public bool AssignSprites(Sprite[] allSprites, string spriteName = null, int offSpritesCount = 0, bool loop = false) {
		// Stops the current clip before the list it plays from is replaced.
		PlayAnimation(null);
		animations = new List<SpriteAnimation>();
		animations = new List<SpriteAnimation>();
		animations.Add(new SpriteAnimation());
		animations.Add(new SpriteAnimation());

		// OFF is a still clip at frame rate 0, and ON runs at 8 frames per second, optionally
		// looping.
		animations[0].frameRate = 0.0f;
		animations[0].name = "OFF";
		animations[1].frameRate = 8.0f;
		animations[1].name = "ON";
		animations[1].loop = loop;
		Utils.AssignSprites(allSprites, ref animations[0].sprites, spriteName, 0, offSpritesCount);
		Utils.AssignSprites(allSprites, ref animations[1].sprites, spriteName, offSpritesCount, 0);
		
		// If either clip gets no sprites, the animation set is dropped and false is returned;
		// otherwise OFF starts playing.
		if (animations[0].sprites == null || animations[0].sprites.Length <= 0
		    || animations[1].sprites == null || animations[1].sprites.Length <= 0)
		{
			animations = null;
			return false;
		}
		
		PlayAnimation(animations[0]);

		return true;
	}
}
