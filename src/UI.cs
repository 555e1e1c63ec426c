using System.Collections.Generic;
using UnityEngine;

// Root of the "ui" view. Finds its controls in its own tree, updates them every frame, routes the pointer to the
// control under it (and up through its parents) or else to the game, and keeps the cursor, the focused object with
// its caption, the item in hand, the old-school verb and the hint fade.
public class UI : MonoBehaviour, UIInterface
{
	[System.Serializable]
	public class Cursor2
	{
		public string name;
		public float frameRate;
		public Sprite[] sprites;
	}

	public Font font;
	public Cursor2[] cursors;
	public SpriteRenderer cursor;
	public Texture2D shapeTexture;

	bool showCursor = true;
	string customCursor;
	string caption;
	SceneObject focusedObject;
	bool focusLocked;
	Action action = Action.toWalk;
	string inHand;
	bool hints;
	float hintFade;
	UIControl hovered, pressed;
	Vector3 lastMouse;
	Vector2 pointer;
	float lastTapTime = -1.0f;

	// Depth first, parents before children, so later controls lie on top.
	List<UIControl> Controls()
	{
		List<UIControl> controls = new List<UIControl>();
		for (int i = 0; i < transform.childCount; i++) {
			UIControl c = transform.GetChild(i).GetComponent<UIControl>();
			if (null != c) c.EnumerateChildren(ref controls);
		}
		return controls;
	}

	T Find<T>() where T : UIControl
	{
		foreach (UIControl c in Controls()) {
			T t = c as T;
			if (null != t) return t;
		}
		return null;
	}

	// Controls start with their texts in the current language (the language logos of the main menu and credits).
	public void Initialize()
	{
		foreach (UIControl c in Controls()) {
			c.SceneObjectInitialize();
			c.UpdateText();
		}
	}

	public Interfece Interface() { return Find<Interfece>(); }
	public InterfeceLeft InterfaceLeft() { return Find<InterfeceLeft>(); }
	public Case Case() { return Find<Case>(); }
	public Star Star() { return Find<Star>(); }
	public Map Map() { return Find<Map>(); }

	void Update()
	{
		Camera cam = Camera.main;
		// Controls are placed relative to the camera (UIControl.SetPosition), so the view follows it.
		transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y, transform.position.z);
		// Main shows the in-game panels on its first frame, before any location is loaded.
		if (null == Main.scene && Interface().gameObject.activeSelf)
			ApplyInterface();

		foreach (UIControl c in Controls())
			if (c.IsActive()) c.SceneObjectUpdate();

		pointer = cam.ScreenToWorldPoint(Input.mousePosition);
		Route(Trace(Controls(), pointer));
		hintFade = Utils.Saturate(hintFade + (hints ? Time.deltaTime : -Time.deltaTime) * 2.0f);
		UpdateCursor();
	}

	// Posts this frame's pointer events; hit is the control under the pointer.
	void Route(UIControl hit)
	{
		// Hover over the scene first, so that a caption set by a control's own hover stays.
		if (!focusLocked) {
			SceneObject so = null;
			if (null == hit && null != Main.scene && !Main.scene.IsPlayScenario())
				so = Main.scene.TraceScene(pointer, true);
			if (so != focusedObject)
				SetFocusedObject(Label(so), so);
		}
		if (hit != hovered) {
			Post(UIEvents.mouseLeave, hovered, pointer);
			hovered = hit;
			Post(UIEvents.mouseEnter, hit, pointer);
		}
		if (Input.mousePosition != lastMouse) {
			lastMouse = Input.mousePosition;
			Post(UIEvents.mouseMove, hit, pointer);
			if (Input.GetMouseButton(0))
				Post(UIEvents.drag, pressed, pointer);
		}
		// tapEnd and tap go to the control that was pressed, even if it hid itself meanwhile (Info, IntroMenu).
		if (Input.GetMouseButtonDown(0)) {
			pressed = hit;
			Post(UIEvents.tapBegin, hit, pointer);
		}
		if (Input.GetMouseButtonUp(0)) {
			UIControl p = pressed;
			pressed = null;
			Post(UIEvents.tapEnd, p, pointer);
			if (!Post(UIEvents.tap, p, pointer))
				TapGame(pointer);
		}
		// A right click with the Case open is the Case's own (it closes it or puts back the item in hand).
		if (Input.GetMouseButtonDown(1)) {
			bool caseOpen = Case().GetVisible();
			if (!Post(UIEvents.rightMouseDown, hit, pointer) && !caseOpen)
				RightClickGame();
		}
	}

	// The cursor follows the pointer: the hovered control's cursor, else the custom one, else the first; the item in
	// hand shows its own sprite.
	void UpdateCursor()
	{
		cursor.gameObject.SetActive(showCursor);
		cursor.transform.position = new Vector3(pointer.x, pointer.y, cursor.transform.position.z);
		Cursor2 c = FindCursor(null != hovered && !string.IsNullOrEmpty(hovered.cursorName) ? hovered.cursorName : customCursor);
		if (null == c && cursors.Length > 0) c = cursors[0];
		if (null != c && c.sprites.Length > 0)
			cursor.sprite = c.sprites[(int)(Main.instance.TimeSinceAppStart() * c.frameRate) % c.sprites.Length];
		if (null != inHand)
			foreach (Sprite s in Case().GetItemSprites())
				if (s.name.StartsWith(inHand + "_")) {
					cursor.sprite = s;
					break;
				}
	}

	void OnGUI()
	{
		if (showCursor && !string.IsNullOrEmpty(caption))
			GUI.Label(new Rect(Input.mousePosition.x + 20, Screen.height - Input.mousePosition.y, 400, 40), caption);
	}

	// The topmost visible control whose collider holds the point; above a visible modal control only, which takes
	// the point itself when nothing above it does.
	UIControl Trace(List<UIControl> controls, Vector2 point)
	{
		UIControl modal = null;
		int first = 0;
		for (int i = controls.Count - 1; i >= 0 && null == modal; i--)
			if (controls[i].modal && controls[i].GetVisible()) {
				modal = controls[i];
				first = i;
			}
		for (int i = controls.Count - 1; i >= first; i--)
			if (controls[i].GetVisible() && controls[i].Trace(point))
				return controls[i];
		return modal;
	}

	// To the receiver, then to each control above it with the receiver's path from that control, until one takes it.
	bool Post(UIEvents e, UIControl receiver, Vector2 point)
	{
		string path = "";
		for (UIControl c = receiver; null != c; c = UIControl.GetParent(c)) {
			bool taken = false;
			switch (e) {
				case UIEvents.tapBegin: taken = c.OnTapBeginHandler(receiver, path, point); break;
				case UIEvents.tapEnd: taken = c.OnTapEndHandler(receiver, path, point); break;
				case UIEvents.tap: taken = c.OnTapHandler(receiver, path, point); break;
				case UIEvents.drag: taken = c.OnDragHandler(receiver, path, point); break;
				case UIEvents.rightMouseDown: taken = c.OnRightMouseDownHandler(receiver, path, point); break;
				case UIEvents.mouseMove: taken = c.OnMouseMoveHandler(receiver, path, point); break;
				case UIEvents.mouseEnter: taken = c.OnMouseEnterHandler(receiver, path, point); break;
				case UIEvents.mouseLeave: taken = c.OnMouseLeaveHandler(receiver, path, point); break;
			}
			if (taken) return true;
			path = path.Length > 0 ? c.name + "/" + path : c.name;
		}
		return false;
	}

	// A tap no control took: skips a running scenario, else acts on the scene object under it or walks there.
	void TapGame(Vector2 point)
	{
		if (null == Main.scene) return;
		if (Main.scene.IsPlayScenario()) {
			float now = Main.instance.TimeSinceAppStart();
			Main.scenario.SkipCommand(now - lastTapTime < 0.3f);
			lastTapTime = now;
			return;
		}
		SceneObject so = Main.scene.TraceScene(point, true);
		if (null == so) {
			Main.scene.MoveToPoint(point);
			return;
		}
		if (null != inHand) {
			Main.scene.ExecuteScenario(Action.toGive, so.name, inHand);
			return;
		}
		SetFocusedObject(Label(so), so);
		if (UIInterfaceType.kiddy == Main.instance.SettingsGetInterface())
			Find<Circle>().UseCircle(so.name, point);
		else {
			Star().SetPosition(point, true);
			Star().ShowStar(true, false);
		}
	}

	// The caption of a scene object: its labelName, else its name; none when labelShow is off.
	static string Label(SceneObject so)
	{
		if (null == so || !so.labelShow) return null;
		return string.IsNullOrEmpty(so.labelName) ? so.name : so.labelName;
	}

	// A right click no control took: puts the item in hand back, or opens the case.
	void RightClickGame()
	{
		if (null == Main.scene || Main.scene.IsPlayScenario()) return;
		if (null != inHand)
			PutBackToInventory();
		else
			Case().Show(true);
	}

	public void PostEvent(UIEvents eventType, Vector3 pointOnScreen)
	{
		Vector2 point = Camera.main.ScreenToWorldPoint(pointOnScreen);
		if (!Post(eventType, Trace(Controls(), point), point) && UIEvents.tap == eventType)
			TapGame(point);
	}

	public void PostEvent(string eventName)
	{
		foreach (UIControl c in Controls())
			if (c.OnUIEvent(eventName)) return;
	}

	public void SetCustomCursor(string spriteName) { customCursor = spriteName; }

	public Cursor2 FindCursor(string name)
	{
		foreach (Cursor2 c in cursors)
			if (c.name == name) return c;
		return null;
	}

	public void SetShowCursor(bool show) { showCursor = show; }
	public bool ShowCursor() { return showCursor; }
	public Vector3 GetCursorPosition() { return pointer; }

	// text is a strings key (shown translated, else as it is); null or empty clears the caption. The scene object
	// gets the outline and OnEnterM, the one before it OnExitM.
	public void SetFocusedObject(string text, SceneObject sceneObject)
	{
		caption = string.IsNullOrEmpty(text) ? null : Main.strings.TranslateString(text) ?? text;
		if (sceneObject == focusedObject) return;
		if (null != focusedObject) focusedObject.OnExitM();
		focusedObject = sceneObject;
		if (null == Main.scene) return;
		Main.scene.GenerateShape(sceneObject, shapeTexture);
		if (null != sceneObject) sceneObject.OnEnterM();
	}

	public void LockFocusedObject(bool locked) { focusLocked = locked; }

	public void UpdateFocusedObject()
	{
		if (null != Main.scene) Main.scene.GenerateShape(focusedObject, shapeTexture);
	}

	public Font GetFont() { return font; }

	public int FindFontSize(float constantSize) { return (int)(constantSize * Screen.height / 600.0f); }

	public Vector2 GetWorldExtents()
	{
		Camera cam = Camera.main;
		return new Vector2(cam.orthographicSize * cam.aspect, cam.orthographicSize);
	}

	public void ShowInfo(int textId)
	{
		Info info = Find<Info>();
		info.SetText(Main.strings.GetString(textId));
		info.Show(true);
	}

	// 1 and 3 fade the fader in, 2 and 4 out; the others (0 ends a waitAnim) change nothing.
	public float ShowAnim(int id)
	{
		UIFader fader = Find<UIFader>();
		if (1 == id || 3 == id) return fader.Set(0);
		if (2 == id || 4 == id) {
			fader.Remove();
			return fader.GetFadeInTime();
		}
		return 0;
	}

	public float ShowVideo(string videoName, string inUIShow = null)
	{
		Video video = Find<Video>();
		video.Show(true, false);
		video.Load(videoName, inUIShow);
		video.Play();
		return video.getDuration();
	}

	public void StopVideo() { Find<Video>().Stop(); }
	public void SkipVideo() { Find<Video>().Skip(); }
	public bool CheckVideo() { return Find<Video>().isPlaying(); }

	public void OpenDialog(List<string> lines)
	{
		Dialog dialog = Find<Dialog>();
		dialog.BeginAddingLines();
		foreach (string line in lines)
			dialog.AddLine(line);
		dialog.Show(true);
	}

	public void UpdateCase() { Case().UpdateItems(); }
	public void ScrollCaseToEnd() { Case().ScrollItemsToEnd(); }

	public float SetFader(int textId, string eventName, bool fadeIn = true) { return Find<UIFader>().Set(textId, eventName, fadeIn); }
	public float GetFaderFadeInTime() { return Find<UIFader>().GetFadeInTime(); }
	public void RemoveFader() { Find<UIFader>().Remove(); }
	public bool CheckFader() { return Find<UIFader>().Completed(); }

	public void SetCredits() { Find<Credits>().Begin(false); }
	public void SkipCredits() { Find<Credits>().Skip(); }
	public bool CheckCredits() { return Find<Credits>().Visible; }

	// The verb picked in the Star acts on the focused object; the case sectors (toVich) open the inventory.
	public void UseStar(Action action)
	{
		if (Action.toVich == action) {
			Case().Show(true);
			return;
		}
		SetAction(action);
		if (null == focusedObject) return;
		if (!Main.scene.ExecuteScenario(action, focusedObject.name, inHand) && Action.toWalk == action)
			Main.scene.MoveToPoint(Star().transform.position);
	}

	public void SetAction(Action action) { this.action = action; }
	public Action GetAction() { return action; }

	public void ValidateAction() { ValidateAction(0); }

	// Drops the item in hand once it left the inventory, and the focus once its object is hidden.
	public void ValidateAction(int objectId)
	{
		if (null != inHand && (null == Main.scene || null == Main.instance.InventoryFind(Utils.GetHashPositive(inHand), Main.scene.GetInventoryID())))
			inHand = null;
		if (null != focusedObject && !focusedObject.IsActive())
			SetFocusedObject(null, null);
	}

	public void LookItem()
	{
		if (null != inHand) ShowInfo(Utils.GetHashPositive("INFO_" + inHand));
	}

	public void CutItem()
	{
		if (null != inHand) Main.scene.ExecuteScenario(Action.toCut, inHand, inHand);
	}

	public void SelectItem(int itemId)
	{
		InventoryObject type = Main.instance.InventoryFindType(itemId);
		inHand = null != type ? type.name : null;
	}

	public void SelectItem(string item, Vector2 pointerPosition) { inHand = item; }

	public bool GetInHand(int idObject) { return null != inHand && Utils.GetHashPositive(inHand) == idObject; }
	public string GetSelectInventory() { return inHand; }
	public void PutBackToInventory() { inHand = null; }

	// The in-game panels show only while a location is loaded; a change of interface drops the verb and closes
	// the Circle and the Star.
	public void ApplyInterface()
	{
		bool game = null != Main.scene;
		Interface().Show(game, false);
		InterfaceLeft().Show(game && Main.instance.SettingsGetActiveObject(), false);
		action = Action.toWalk;
		Find<Circle>().Show(false, false);
		Star().Show(false, false);
	}

	public void ShowIntroMenu() { Find<IntroMenu>().Show(true); }
	// With its buttons, which the game hid when it started (the scenario's way back to the menu).
	public void ShowMainMenu()
	{
		MainMenu menu = Find<MainMenu>();
		menu.Show(true);
		menu.GetControl("MAIN").Show(true);
	}

	public void AnimationHints(bool show) { hints = show; }
	public bool IsHints() { return hints; }

	public void SetHints(bool inShowHint)
	{
		hints = inShowHint;
		hintFade = inShowHint ? 1.0f : 0.0f;
	}

	public float GetHintFade() { return hintFade; }
}
