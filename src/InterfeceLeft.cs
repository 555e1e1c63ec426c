/*
 * A side panel whose only live behaviour is hovering over ShowHints. Entering it starts the hints
 * animation unless a scenario is playing, and leaving it always stops the animation.
 */
using UnityEngine;

public class InterfeceLeft : UIControl
{	
	override public void	Show(bool show, bool attenuate = true)
	{
		base.Show(show, attenuate);
		if (null == Main.scene)
		{
			return;
		}
	}
	/// <summary>
	/// The empty override keeps the base per-frame update from running for this panel.
	/// </summary>
	override public void SceneObjectUpdate()
	{
	}
	override public bool OnMouseEnterHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
		switch(reciever.name) 
		{
			case "ShowHints":
				if(!Main.scene.IsPlayScenario())
				{
					Main.ui.AnimationHints(true);
				}
				break;	
			default:
				break;
		}		
		return true;
    }
    override public bool OnMouseLeaveHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
		switch(reciever.name) 
		{
			case "ShowHints":
				Main.ui.AnimationHints(false);
				break;
			default:
				break;
		}		
		return true;
    }
    override public bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		switch(reciever.name) 
		{
			case "ShowHints":
			break;
			default:
				break;
		}
		return true;
    }
}
