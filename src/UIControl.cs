/*
 * Base class for the sprite-based UI tree. Controls find each other through the transform
 * hierarchy, answer pointer handlers, and fade in or out. Show sets attenuationDirection,
 * SceneObjectUpdate steps attenuation toward 0 or 1 on each update, and Attenuate turns that level
 * into sprite alpha, child alpha and a scale factor. SetVisible snaps all of this at once and
 * toggles the GameObject, and a fade-out also ends there. SetNumChildren grows or hides an
 * "item0", "item1" ... list by cloning item0.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class UIControl : AnimatedSceneObject {
	/// <summary>
	/// Attenuate maps a level a to a*x + y before clamping it to 0..1; the default (1, 0) leaves
	/// the level unchanged.
	/// </summary>
	public Vector2 attenuationModifiers = new Vector2(1.0f, 0.0f);
	/// <summary>
	/// Share of the scale that follows the fade: at 0.9 a fully faded control is 0.1 of its z scale
	/// and a fully shown one is 1.0.
	/// </summary>
	public float attenuationScale = 0.9f;
	public bool modal;
	/// <summary>
	/// Level change per unit of Time.fixedDeltaTime; 0 makes Show snap instead of fade.
	/// </summary>
	public float attenuationSpeed;
	protected float attenuation = 1.0f;
	/// <summary>
	/// 1 while fading in, -1 while fading out, 0 at rest.
	/// </summary>
	int attenuationDirection = 0;
	public string label = null;
	public UIControl next = null;
	public string cursorName = null;
	public virtual void UpdateText() {}
	/// <summary>
	/// Returns null when control is null, has no transform parent, or that parent carries no
	/// UIControl.
	/// </summary>
	public static UIControl GetParent(UIControl control) {
		if (control && control.transform.parent)
			return control.transform.parent.GetComponent<UIControl>();
		return null;
	}
	public bool HaveChild(UIControl child) {
		return (null != child) && (this == GetParent(child));
	}
	public bool HaveParent(UIControl parent) {
		// The walk starts at this control, so a control counts as its own parent here; it stops at
		// the first ancestor without a UIControl.
		for (UIControl a = this; a; a = GetParent(a))
			if (parent == a) return true;
		return false;
	}
	/// <summary>
	/// Adds this control first, then recurses depth first; a child with no UIControl is skipped
	/// along with everything under it.
	/// </summary>
	public void EnumerateChildren(ref List<UIControl> controls) {
		controls.Add(this);
		for (int i=0; i<gameObject.transform.childCount; i++) {
			UIControl c = gameObject.transform.GetChild(i).GetComponent<UIControl>();
			if (null != c) c.EnumerateChildren(ref controls);
		}
	}
	public Vector2 FindSpriteSize() {
		SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();
		if (null == sr || null == sr.sprite)
			return new Vector2(0.0f, 0.0f);
		return new Vector2(sr.sprite.bounds.size.x, sr.sprite.bounds.size.y);
	}
	public Vector2 FindCenter() {
		float x = transform.position.x;
		float y = transform.position.y;
		return new Vector2(x, y);
	}
	public T GetControl<T>(string path) {
		return GetObject<T>(path);
	}
	public UIControl GetControl(string path) {
		return GetObject<UIControl>(path);
	}
	/// <summary>
	/// Example: with count 3 and item0..item4 present, item0..item2 end up visible and item3 and
	/// item4 hidden; names below count that are missing are cloned from item0.
	/// </summary>
	protected void SetNumChildren(int count) {
		UIControl item0 = GetControl("item0");
		if (null == item0) return;
		if (count > 0) item0.SetVisible(true);

		for (int i=1; i<count; i++) {
			UIControl item = GetControl("item"+i);
			if (null != item) {
				item.SetVisible(true);
				continue;
			}

			// The clone copies item0's parent, local position, rotation and scale, so it starts
			// stacked on item0.
			item = UnityEngine.Object.Instantiate<UIControl>(item0);
			item.gameObject.name = "item"+i;
			item.gameObject.transform.parent = item0.gameObject.transform.parent;
			item.gameObject.transform.localPosition = item0.gameObject.transform.localPosition;
			item.gameObject.transform.eulerAngles = item0.gameObject.transform.eulerAngles;
			item.gameObject.transform.localScale = item0.gameObject.transform.localScale;
		}
		// Hides from index count upward until a name is missing, so count 0 hides item0 as well.
		int j=count;
		while (true) {
			UIControl item = GetControl("item"+j);
			if (null == item) break;
			item.SetVisible(false);
			j++;
		}
	}

	/// <summary>
	/// The base pointer handlers only report whether the control is modal; overrides that return a
	/// constant ignore modal.
	/// </summary>
	public virtual bool OnMouseEnterHandler(UIControl reciever, string path, Vector2 pointerPosition) {
                if (modal) return true;
                return false;
        }
	public virtual bool OnMouseLeaveHandler(UIControl reciever, string path, Vector2 pointerPosition) {
                if (modal) return true;
                return false;
        }
	public virtual bool OnMouseMoveHandler(UIControl reciever, string path, Vector2 pointerPosition) {
                if (modal) return true;
                return false;
        }
	public virtual bool OnRightMouseDownHandler(UIControl reciever, string path, Vector2 pointerPosition) {
		if (modal) return true;
		return false;
	}
	public virtual bool OnTapBeginHandler(UIControl reciever, string path, Vector2 pointerPosition) {
		if (modal) return true;
		return false;
	}
	public virtual bool OnTapEndHandler(UIControl reciever, string path, Vector2 pointerPosition) {
                if (modal) return true;
                return false;
	}
	public virtual bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition) {
                if (modal) return true;
                return false;
	}
	public virtual bool OnDragHandler(UIControl reciever, string path, Vector2 pointerPosition) {
                if (modal) return true;
                return false;
	}

	public virtual void SetPosition(Vector2 position, bool inWorldSpace, bool clampScreenBounds, Vector2 bounds) {
		Vector2 pos = position;
		// World positions become camera-relative by subtracting the main camera's local position.
		if (inWorldSpace) {
			pos.x -= Camera.main.transform.localPosition.x;
			pos.y -= Camera.main.transform.localPosition.y;
		}
		if (clampScreenBounds) {
			// Shrinks the allowed area by the control size so its edges stay on screen: extents
			// (8, 5) and bounds (2, 1) keep x in -7..7 and y in -4.5..4.5.
			float w = Main.ui.GetWorldExtents().x * 2.0f - bounds.x;
			float h = Main.ui.GetWorldExtents().y * 2.0f - bounds.y;
			pos.x = Utils.Clamp(pos.x, -w*0.5f, w*0.5f);
			pos.y = Utils.Clamp(pos.y, -h*0.5f, h*0.5f);
		}
		gameObject.transform.localPosition = new Vector3(pos.x, pos.y, gameObject.transform.localPosition.z);
	}
	public virtual void SetPosition(Vector2 position, bool inWorldSpace, bool clampScreenBounds = true) {
		SetPosition(position, inWorldSpace, clampScreenBounds, FindSpriteSize());
	}

	public virtual bool OnUIEvent(string eventName) {
		return false;
	}

	public bool Visible {
		get {
			if (!gameObject.activeSelf) return false;
			// An active control counts as visible unless it is fading out; with a positive speed,
			// fading out makes this product negative.
			if (attenuationSpeed * attenuationDirection >= 0.0f)
				return true;
			return false;
		}
	}
	/// <summary>
	/// True only if this control and every UIControl ancestor are Visible.
	/// </summary>
	public bool GetVisible() {
                for (UIControl p = GetParent(this); null != p; p = GetParent(p))
                        if (!p.Visible) return false;
                return Visible;
        }

	void SetVisible(bool visible) {
		attenuationDirection = 0;
		attenuation = 0.0f;
		if (visible) attenuation = 1.0f;
		if (attenuationSpeed != 0.0f) Attenuate(attenuation);
		gameObject.SetActive(visible);
	}

	public virtual void Show(bool show, bool attenuate = true) {
		// With no speed, or with attenuate false, the change is immediate.
		if (attenuationSpeed == 0.0f || !attenuate)
			SetVisible(show);
		else {
			// A fade starts only when the state differs. Showing activates the object first so it
			// keeps updating while it fades in, and Show(true) during a fade-out reverses it.
			if (Visible != show) {
				if (show)
					gameObject.SetActive(true);
				attenuationDirection = show ? 1 : -1;
				Attenuate(attenuation);
			}
		}
	}

	public virtual void Toggle() {
		Show(!Visible);
	}

	//用透明度渐变
	public virtual void SetAttenuationAlpha(float attenuation) {
			
		if (SpriteRenderer(false)) {
			Color c = SpriteRenderer(true).color;
			c.a = attenuation;
			SpriteRenderer(true).color = c;
		}
		for (int i=0; i<gameObject.transform.childCount; i++) {
			if (null != transform.GetChild(i).GetComponent<UIControl>())
				transform.GetChild(i).GetComponent<UIControl>().SetAttenuationAlpha(attenuation);
		}
	}

	//控件渐变
	public virtual void Attenuate(float attenuation) {
			
		attenuation = attenuation * attenuationModifiers.x + attenuationModifiers.y;
		attenuation = Utils.Clamp(attenuation, 0.0f, 1.0f);
		float delinearizedAttenuation = attenuation;
		delinearizedAttenuation = Utils.Delinearize(delinearizedAttenuation);
		Color c = SpriteRenderer(true).color;
		//修改sprite颜色
		c.a = delinearizedAttenuation;
		SpriteRenderer(true).color = c;			
		//修改子控件的透明度
		for (int i=0; i<gameObject.transform.childCount; i++) {
			UIControl other;
			if (null != (other = gameObject.transform.GetChild(i).gameObject.GetComponent<UIControl>())) {
				// Children get the square of this sprite's alpha, so they fade faster.
				// SetAttenuationAlpha sets that alpha down their UIControl subtree without
				// rescaling it.
				other.SetAttenuationAlpha(delinearizedAttenuation*delinearizedAttenuation);
			}
		}
		float delinearizedScale = attenuation;
		delinearizedScale = Utils.Delinearize(delinearizedScale);
		// Example: attenuationScale 0.9 and a delinearized level of 0.5 give 0.1 + 0.45 = 0.55,
		// which is then multiplied by the z scale.
		delinearizedScale = (1.0f-attenuationScale) + delinearizedScale*attenuationScale;
		delinearizedScale *= transform.localScale.z;
		transform.localScale = new Vector3(delinearizedScale, delinearizedScale, transform.localScale.z);
	}
	public bool Trace(Vector2 pointInWorld) {
        PolygonCollider2D collider = GetComponent<PolygonCollider2D>();
        if (null != collider && collider.OverlapPoint(pointInWorld)) return true;
		return false;
	}
	public override void SceneObjectUpdate() {
		base.SceneObjectUpdate();
		if (attenuationSpeed != 0.0f) {
			// Example: speed 2 and fixedDeltaTime 0.02 add 0.04 per update, so a fade-in takes 25
			// updates; reaching 1 ends it.
			if (attenuationDirection > 0 && attenuation < 1.0f) {
				attenuation += Time.fixedDeltaTime * attenuationSpeed;
				attenuation = Mathf.Min(attenuation, 1.0f);
				Attenuate(attenuation);
				if (attenuation == 1.0f) attenuationDirection = 0;
			}
			if (attenuationDirection < 0) {
				attenuation -= Time.fixedDeltaTime * attenuationSpeed;
				// At zero, SetVisible(false) resets the level and direction and deactivates the
				// object.
				if (attenuation <= 0.0f)
					SetVisible(false);
				Attenuate(attenuation);
				if (attenuation == 0.0f) attenuationDirection = 0;
			}
		}
	}
	public override void SceneObjectInitialize() {
		base.SceneObjectInitialize();
		attenuation = 0.0f;
		if (gameObject.activeSelf) attenuation = 1.0f;
	}
}
