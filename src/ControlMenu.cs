/*
 * Handles taps in a control-selection menu. Classic and Easy each store an interface type, save
 * settings, clear the music, hide the parent and show a video panel; Back only swaps this menu for
 * the sibling MAIN control.
 */
using UnityEngine;

public class ControlMenu : UIControl 
{
	override public void Show(bool show, bool attenuate = true)
	{
		base.Show(show, attenuate);
	}
	
	override public bool	OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		switch(reciever.name) 
		{
			case "Classic":
				GetControl("../MAIN").Show(true, false);
				Show(false, false);
				Main.instance.SettingsSetInterface(UIInterfaceType.oldschool);
				Main.instance.SettingsSave();
				Main.instance.MusicSetMusic(null);
				GetControl("../").Show(false, false);
				GetControl("../../videoPanel").Show(true, true);
				break;
			case "Easy":
				GetControl("../MAIN").Show(true, false);
				Show(false, false);
				Main.instance.SettingsSetInterface(UIInterfaceType.kiddy);
				Main.instance.SettingsSave();
				Main.instance.MusicSetMusic(null);
				GetControl("../").Show(false, false);
				GetControl("../../videoPanel").Show(true, true);
				break;
			case "Back":
				Show(false, false);
				GetControl("../MAIN").Show(true, false);
				break;
		}		
		// Returns true for every receiver, including names not matched above.
		return true;
	}
}
