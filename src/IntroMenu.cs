/*
 * Shows an intro screen for four seconds, counted from the latest Show call, or until a tap
 * begins. It then opens the main menu and fades itself out.
 */
using UnityEngine;

public class IntroMenu : UIControl
{
	float 	introStartTime;
	const   float showTime = 4.0f;
		
	override public void Show(bool show, bool attenuate = true)
	{	
		base.Show(show, attenuate);
		
		introStartTime = Main.instance.TimeSinceAppStart();
	}
	
	override public void SceneObjectUpdate()
	{
		base.SceneObjectUpdate();
		
		if (true == Visible && Main.instance.TimeSinceAppStart() - introStartTime >= showTime)
		{
			Main.ui.ShowMainMenu();
			
			Show(false, true);
		}
	}

	override public bool    OnTapBeginHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		Main.ui.ShowMainMenu();
        Show(false, true);
        return true;
    }
}
