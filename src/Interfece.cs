/*
 * Shows which controller is active ("petka", "vasly" or "anka") through three groups of child
 * controls (Disable, Select and Current) and lets the player switch with the Select buttons.
 * SetState sets the visibility of each group and passes the name to the scene. While the scene
 * status is UNLOCK, the update re-syncs the display every frame, and it enables SelectVasly only
 * when the scene has a "vasly" controller. A successful switch reruns the in-hand scenario with
 * the selected inventory item.
 */
using UnityEngine;

public class Interfece : UIControl
{	
	/// <summary>
	/// Puts the children into the default state before the base call. When a scene exists, it then
	/// syncs them to the scene's active controller.
	/// </summary>
	override public void	Show(bool show, bool attenuate = true)
	{
		GetControl("DisablePetka").Show(false, true);
		GetControl("DisableVasly").Show(false, true);

		GetControl("SelectPetka").Show(false, true);
		GetControl("SelectVasly").Show(true, true);
		GetControl("SelectAnnka").Show(true, true);

		GetControl("CurrentPetka").Show(true, true);
		GetControl("CurrentVasly").Show(false, true);
		GetControl("CurrentAnka").Show(false, true);
		
		base.Show(show, attenuate);
		
		if (null == Main.scene)
		{
			return;
		}
		SetState(Main.scene.GetActiveController());
	}
	public override void SceneObjectUpdate()
	{
		if (null == Main.scene)
		{
			return;
		}	
		// While the status is UNLOCK this runs every update, so SetupActiveController is also
		// called every update.
		if (Main.scene.GetStatus() == StatusScene.UNLOCK)
		{
			SetState(Main.scene.GetActiveController());
		}
		if (Main.scene.FindController("vasly"))
		{
			GetControl<UISpeedButton>("SelectVasly").enableSpeed = true;
		}
		else
		{
			GetControl<UISpeedButton>("SelectVasly").enableSpeed = false;
		}

	}
	/// <summary>
	/// Reads the shown controller back from whichever Current control is active, checked in this
	/// order; returns an empty string if none is.
	/// </summary>
	public string		GetUIConteoller()
	{
		if(GetControl("CurrentPetka").IsActive())
		{
			return "petka";
		}
		if(GetControl("CurrentVasly").IsActive())
		{
			return "vasly";
		}
		if(GetControl("CurrentAnka").IsActive())
		{
			return "anka";
		}
		return string.Empty;
	}
	/// <summary>
	/// Any name other than "vasly" or "anka", including an empty one, gives the default state with
	/// CurrentPetka shown. In the "anka" state every Select button is hidden and both Disable
	/// markers are shown.
	/// </summary>
	void			SetState(string controller)
    {
		if(controller == "vasly")
		{
			GetControl("DisablePetka").Show(false, true);
			GetControl("DisableVasly").Show(false, true);
			
			GetControl("SelectPetka").Show(true, true);
			GetControl("SelectVasly").Show(false, true);
			GetControl("SelectAnnka").Show(true, true);
			
			GetControl("CurrentPetka").Show(false, true);
			GetControl("CurrentVasly").Show(true, true);
			GetControl("CurrentAnka").Show(false, true);
		}
		else if (controller == "anka")
		{
			GetControl("DisablePetka").Show(true, true);
			GetControl("DisableVasly").Show(true, true);
			
			GetControl("SelectPetka").Show(false, true);
			GetControl("SelectVasly").Show(false, true);
			GetControl("SelectAnnka").Show(false, true);
			
			GetControl("CurrentPetka").Show(false, true);
			GetControl("CurrentVasly").Show(false, true);
			GetControl("CurrentAnka").Show(true, true);
		}
		else
		{
			GetControl("DisablePetka").Show(false, true);
			GetControl("DisableVasly").Show(false, true);
			
			GetControl("SelectPetka").Show(false, true);
			GetControl("SelectVasly").Show(true, true);
			GetControl("SelectAnnka").Show(true, true);
			
			GetControl("CurrentPetka").Show(true, true);
			GetControl("CurrentVasly").Show(false, true);
			GetControl("CurrentAnka").Show(false, true);
		}
		// The scene receives the name as it was passed in, whichever display state it produced.
		Main.scene.SetActiveControllerName(controller);
		Main.scene.SetupActiveController();
    }
    override public bool	OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		switch(reciever.name) 
		{
			case "SelectPetka":
				// A switch needs either a "petka" controller or a scene object with the hash of
				// "Petka". Afterwards the selected inventory item is passed as both arguments of
				// the in-hand scenario.
				if (Main.scene.FindController("petka") || Main.scene.FindSceneObject(Utils.GetHashPositive("Petka")) != null)
				{
                    SetState("petka");
                    string inventorySelected = Main.ui.GetSelectInventory();
                    Main.scene.ExecuteScenario(Action.scenarioInHand, inventorySelected, inventorySelected);
                }	
				break;
			case "SelectVasly":
				// SelectVasly reacts only while enableSpeed is set, which SceneObjectUpdate ties
				// to a "vasly" controller existing.
				if (GetControl<UISpeedButton>("SelectVasly").enableSpeed == true)
				{
					if (Main.scene.FindController("vasly") || Main.scene.FindSceneObject(Utils.GetHashPositive("Vich")) != null)
					{
                        SetState("vasly");
                        string inventorySelected = Main.ui.GetSelectInventory();
                        Main.scene.ExecuteScenario(Action.scenarioInHand, inventorySelected, inventorySelected);
                    }	
				}
				break;
			default:
				break;
		}
		return true;
    }		
}
