/*
 * Radial action menu opened over a scene object. UseCircle gathers the action names for the object
 * and falls back to walking when there is nothing to choose. Otherwise it creates one child per
 * action around the pointer and fills each icon with a cursor sprite or an inventory sprite.
 * Attenuate then lays the children out on an arc whose radius, scale and alpha follow the show
 * animation. OnTapHandler runs the scenario for the tapped icon's label and then closes the menu;
 * it acts on the object name stored by UseCircle, so UseCircle must run before a tap.
 */
using UnityEngine;

public class Circle : UIControl
{
	public Sprite[] circleSprites;
	private int numCircles;
	/// <summary>
	/// Upper bound, in degrees, on the spacing between neighbouring items.
	/// </summary>
	private float maxAngle = 45f;
	private float endRadius = 0.7f;
	/// <summary>
	/// Incremented on each opening and mixed into the random seeds, so each opening staggers the
	/// items in a different order.
	/// </summary>
	private int showCount;
	private float startAngle;

	private string selectedSceneObjectName;

	public override bool OnMouseEnterHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		for (int i = 0; i < numCircles; i++)
		{
			UIControl child = GetControl("item" + i + "/icon");
			if (child == reciever)
			{
				// A hovered icon grows to full size; OnMouseLeaveHandler returns it to 0.75.
				child.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				return true;
			}
		}

		return true;
	}
	public override bool OnMouseLeaveHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		for (int i = 0; i < numCircles; i++)
		{
			UIControl child = GetControl("item" + i + "/icon");
			if (child == reciever)
			{
				child.gameObject.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
				return true;
			}
		}

		return true;
	}

	public override void Attenuate(float attenuation)
	{
		float baseAngle = 0;

		// Spreads the items evenly around the full circle but never more than maxAngle apart: 4
		// items give 90, which is capped to 45, and 10 items give 36.
		if (numCircles > 0)
			baseAngle = 360.0f / numCircles;

		baseAngle = Utils.Min(baseAngle, maxAngle);

		for (int i = 0; i < numCircles; i++)
		{
			UIControl child = GetControl("item" + i);

			// The seed depends only on the index and showCount, so every frame of one animation
			// gives this child the same order n.
			int n = Utils.ConstRandom(numCircles, i + showCount * numCircles);
			n %= numCircles;

			// Staggers the children. At attenuation 0.5 with 4 items, a child with n = 1 gets 1
			// and one with n = 3 gets -1, so children with lower n start earlier.
			float a = attenuation * numCircles - n;
			a = Utils.Saturate(a);
			a = Utils.Lerp(a, attenuation, 0.625f);
			a = Utils.ShakeTwice(a, Utils.ConstRandomFloat(0.4f, i + showCount * numCircles));
			a = Utils.Delinearize(a);

			child.SetAttenuationAlpha(a);

			// Scale grows with the square of the alpha, so the items stay small until late in the
			// animation.
			float scale = a * a;
			child.transform.localScale = new Vector3(scale, scale, scale);

			// Items run clockwise from startAngle. An offset of endRadius * a upward is rotated
			// about Z, and the child keeps its own depth.
			float angle = startAngle + i * (-baseAngle);
			float hight = endRadius * a;
			Vector3 pos = new Vector3(0, hight, 0);

			pos = Quaternion.AngleAxis(angle, new Vector3(0, 0, 1)) * pos;
			pos.z = child.transform.localPosition.z;

			child.transform.localPosition = pos;
		}
	}

	public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		// On mobile, focus is cleared before the action runs.
		if (Main.isMobile)
		{
			Main.ui.SetFocusedObject(null);
		}

		// On Circle
		for (int i = 0; i < numCircles; i++)
		{
			UIControl childControl = GetControl<UISpeedButton>("item" + i + "/icon");
			if (reciever != childControl)
			{
				// Not me. Continue find..
				continue;
			}

			string label = childControl.label;
			switch (label)
			{
				case "move":
					if (!Main.scene.ExecuteScenario(Action.toWalk, selectedSceneObjectName))
						Main.scene.MoveToPoint(pointerPosition);
					break;
				case "watch":
					// Names starting with i get an info panel keyed by the hash of INFO_ plus the
					// name, instead of a watch scenario.
					if (selectedSceneObjectName[0] == 'i')
						Main.ui.ShowInfo(Utils.GetHashPositive("INFO_" + selectedSceneObjectName));
					else
						Main.scene.ExecuteScenario(Action.toWatch, selectedSceneObjectName);
					break;
				case "take":
					Main.scene.ExecuteScenario(Action.toTake, selectedSceneObjectName);
					break;
				case "use":
					Main.scene.ExecuteScenario(Action.toUse, selectedSceneObjectName);
					break;
				case "speak":
					Main.scene.ExecuteScenario(Action.toSpeak, selectedSceneObjectName);
					break;
				case "vasly":
					Main.scene.ExecuteScenario(Action.toVich, selectedSceneObjectName, "vasly");
					break;
				default:
					// Any label not listed above is an inventory item name, which is offered to
					// the object as a give action.
					Main.scene.ExecuteScenario(Action.toGive, selectedSceneObjectName, label);
					break;
			}

			break;
		}

		// Closes on every tap, including taps that hit no icon.
		Show(false, false);
		return true;
	}

	public bool UseCircle(string selectedSceneObjectName, Vector2 pointerPosition)
	{
		// Doubles the menu size on mobile devices that are not iPads and whose screen size is at
		// most 6.
		if (Main.isMobile && !SystemInfo.deviceModel.Contains("iPad") && Utils.GetRealSizeScreen() <= 6.0f)
		{
			gameObject.transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
		}

		this.selectedSceneObjectName = selectedSceneObjectName;

		// Cancel circle and action to walk
		if (selectedSceneObjectName == null)
		{
			// With no object under the pointer, the player walks there and no menu is shown.
			Main.scene.MoveToPoint(pointerPosition);
			return false;
		}

		// I'm hacker!
		if ("petka" == selectedSceneObjectName
			&& Action.toVich == Main.ui.GetAction())
		{
			// A toVich action aimed at petka is reset to walking and opens no menu.
			Main.ui.SetAction(Action.toWalk);
			return false;
		}

		System.Collections.Generic.List<string> listNames = new System.Collections.Generic.List<string>();
		// Names starting with i always offer watch, and names that Utils.CompareN matches with
		// TRANSITION offer move; the scene then adds its own actions.
		if (selectedSceneObjectName[0] == 'i')
		{
			listNames.Add("watch");
		}
	    else if (Utils.CompareN(selectedSceneObjectName, "TRANSITION"))
		{
			listNames.Add("move");
		}

		// Generate title list
		Main.scene.GatherActions(selectedSceneObjectName, ref listNames);

        // With no actions, or move alone, no menu is shown. Objects whose names do not start with
        // i try their walk scenario and otherwise walk to the tap point.
        if (null == listNames || listNames.Count <= 0 || (listNames.Count == 1 && listNames[0].Equals("move"))) { // Object has not any actions
			if (selectedSceneObjectName[0] != 'i')
				if (!Main.scene.ExecuteScenario(Action.toWalk, selectedSceneObjectName))
					Main.scene.MoveToPoint(pointerPosition);
			return false;
		}

		// Half size of the menu in scene units: 0.7 * 1.5 = 1.05 at normal scale and 2.1 when
		// doubled. Twice that value is passed as the area to place at the pointer.
		float halfSceneSize = endRadius * 1.5f * gameObject.transform.localScale.x;
		SetPosition(pointerPosition, true, true, new Vector2(halfSceneSize * 2, halfSceneSize * 2));

		numCircles = 0;
		SetNumChildren(listNames.Count);

		// Set childs names as titles
		for (int i = 0; i < listNames.Count; i++)
		{
			UIControl childControl = GetControl("item" + i);
			UISpeedButton iconControl = childControl.GetControl<UISpeedButton>("icon");

			// Set listSprites
			if (null != circleSprites && circleSprites.Length > 0)
			{
				childControl.gameObject.GetComponent<SpriteRenderer>().sprite = circleSprites[i % circleSprites.Length];
			}

			// Set icons
			UI.Cursor2 customSprites = null;
			switch (listNames[i])
			{
				case "move":
					customSprites = Main.ui.FindCursor("Run");
					break;

				case "watch":
					customSprites = Main.ui.FindCursor("Eyes");
					break;

				case "use":
					customSprites = Main.ui.FindCursor("Hand1");
					break;

				case "take":
					customSprites = Main.ui.FindCursor("Hand2");
					break;

				case "speak":
					customSprites = Main.ui.FindCursor("Rot");
					break;

				case "vasly":
					customSprites = Main.ui.FindCursor("Chip");
					break;
			}

			bool show = true;
			if (null != customSprites)
			{
				iconControl.AssignSprites(customSprites.sprites);
			}
			else
			{
				// Names without a cursor are looked up among the Case item sprites. numCircles
				// counts only the items this call reports as shown.
				show = iconControl.AssignSprites(Main.ui.Case().GetItemSprites(), listNames[i], 0, false);
			}

			iconControl.label = listNames[i];

			if (show)
				numCircles++;
		}

		// Cuts the children down to the number of shown items.
		SetNumChildren(numCircles);

		showCount++;
		Show(true);

		return true;
	}

	public override void Show(bool show, bool attenuate = true)
	{
		// Focus stays locked on the selected object while the menu is open and unlocks when it
		// hides.
		Main.ui.LockFocusedObject(show);
		base.Show(show, attenuate);
	}
}
