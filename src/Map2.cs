/*
 * Map screen that shows some location buttons only once they are unlocked, and can blink one
 * location button. A caller stores a location hash with setFliker. The next Show(true) passes that
 * hash to flicker, whose coroutine finds the matching button by name, toggles it on and off, and
 * then clears the stored hash.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Map2 : Map
{
    private int locName;
	protected override void SetLocations() {
	}

	public void setFliker(int name) {
		locName = name;
	}

	public void flicker(int loc) {
		StartCoroutine(FlickerLocation(loc, 300));
	}

	private IEnumerator FlickerLocation (int loc, int waitTime) {
		// waitTime * 0.01f sets the number of blinks. With 300 the loop runs while i < 3, which
		// gives three on/off cycles of 0.5 s each, about 1.5 s in all.
		for (int i = 0; i < waitTime * 0.01f; i++) {
			string locationName = string.Empty;
			if (Utils.GetHashPositive("LOC27") == loc) {
				locationName = "LOC27";
			}
			if (Utils.GetHashPositive("LOC31") == loc) {
				locationName = "LOC31";
			}
			if (Utils.GetHashPositive("LOC33") == loc) {
				locationName = "LOC33";
			}
			if (Utils.GetHashPositive("LOC35") == loc) {
				locationName = "LOC35";
			}
			if (Utils.GetHashPositive("LOC38") == loc) {
				locationName = "LOC38";
			}
			// If loc matches none of the listed hashes, locationName stays empty and the control lookup
			// uses an empty name.
			yield return new WaitForSeconds(0.25f);
			GetControl<UISpeedButton>(locationName).SetOn();
			yield return new WaitForSeconds(0.25f);
			GetControl<UISpeedButton>(locationName).SetOff();
		}
		// Clearing the hash here makes one setFliker call blink once. Until the coroutine ends the
		// value stays set, so another Show(true) in that time starts a second blink.
		locName = 0;
	}

	public override void Show(bool show, bool attenuate = true) {
		base.Show(show);
		if (show) {
			// Each button's visibility follows its UNLOCK_ variable, looked up by positive hash.
			// LOC27 and LOC33 are not touched here.
			if (Main.instance.VariablesFind(Utils.GetHashPositive("UNLOCK_LOC31")) == true) {
				GetControl("LOC31").Show(true); }
			else { 
				GetControl("LOC31").Show(false); }
			if (Main.instance.VariablesFind(Utils.GetHashPositive("UNLOCK_LOC35")) == true) {
				GetControl("LOC35").Show(true); }
			else {
				GetControl("LOC35").Show(false);  }
			if (Main.instance.VariablesFind(Utils.GetHashPositive("UNLOCK_LOC38")) == true) {
				GetControl("LOC38").Show(true); }
			else {
				GetControl("LOC38").Show(false); }
		}

		// A pending blink starts when the map is shown.
		if (show && locName != 0) {
			flicker(locName);
		}
	}
}
