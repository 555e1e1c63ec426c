/*
 * A map of selectable locations. On show, each child button whose name contains "Location" is
 * enabled only if a variable keyed by the upper-cased map and button names is set. Initialization
 * clears the children and lets subclasses add locations through SetLocations and AddLocation.
 * Tapping an enabled Location button stores its name and starts the fader, whose "mapLoadScene"
 * event hides the map and loads that location. CLOSE or a right click hides the map, and hover or
 * tap events set the UI's focused object.
 */
using System;
using UnityEngine;
public class Map : UIControl 
{
	public Sprite[] sprites;
	public Material highlightMaterial;
	int numLocations = 0;
	string loacationToLoad = null;
	
	/// <summary>
	/// The attenuate argument is ignored; the base call always fades.
	/// </summary>
	override public void Show(bool show, bool attenuate = true)
	{
		base.Show(show, true);
		foreach(var item in GetComponentsInChildren<UISpeedButton>())
		{
			if(item.name.Contains("Location"))
			{
				// Example: a map named "Map1" with a button "LocationA" checks the hash of
				// "MAP1LOCATIONA".
				bool enable = Main.instance.VariablesFind(Utils.GetHashPositive(this.name.ToUpper() + item.name.ToUpper()));
				GetControl<UISpeedButton>(item.name).enableSpeed = enable;
			}
		}
	}
	
	void RemoveLocations()
	{	
		SetNumChildren(0);
		numLocations = 0;	
	}
	
	protected void AddLocation(string name)
	{	
		// A sprite named EMPTY is required; without one nothing is added.
		Sprite sicon = null;
		if(sprites != null)
		{
			foreach (var item in sprites) 
			{
				if("EMPTY" == item.name)
					sicon = item;
			}
		}
		if(null != sicon)
		{	
			foreach (var item in sprites) 
			{
				// Every sprite for which Utils.CompareN(sprite name, name) is true adds its own
				// child button, with EMPTY as its first frame and the matching sprite as its
				// second.
				if(Utils.CompareN(item.name, name))
				{
					Sprite[] sp = new Sprite[2];
					sp[0] = sicon;
					sp[1] = item;
					// Children are named item0, item1 and so on in order; numLocations is both the
					// next index and the child count.
					SetNumChildren(numLocations + 1);
					UISpeedButton location = GetControl<UISpeedButton>("item" + numLocations);
					numLocations++;
					location.AssignSprites(sp, null, 1, false);
					location.PlayAnimation(Utils.GetHashPositive("ON"));
					if (null != location.GetComponent<PolygonCollider2D>())
					{
						Destroy(location.GetComponent<PolygonCollider2D>());
					}
					location.gameObject.AddComponent<PolygonCollider2D>();
					location.PlayAnimation(Utils.GetHashPositive("OFF"));
					location.label= "Location" + name;
				}
			}
		}
	}
	
	virtual protected void SetLocations()
	{	
		// override me
	}
	
	override public void SceneObjectInitialize()
	{
		base.SceneObjectInitialize();
		
		RemoveLocations();		
		SetLocations();
		
		// CLOSE is skipped. On mobile every other button is set to its ON animation, with
		// enableSpeed off and a red speed color.
		for (int j = 0; j < transform.childCount; j++)
		{
			UISpeedButton b = transform.GetChild(j).gameObject.GetComponent<UISpeedButton>();
			if (null != b)
			{
				if (GetControl("CLOSE") == b) 
				{
					continue;
				}
				if (Main.isMobile)
				{
					b.PlayAnimation(Utils.GetHashPositive("ON"));
					b.enableSpeed = false;
					b.speedColor = Color.red;
				}
			}
		}
	}
	override public bool OnUIEvent(string eventName)
	{
		switch (eventName)
		{
			case "mapLoadScene":
				Show(false, false);
				if (null != loacationToLoad)
				{
					Main.instance.LoadLocation(loacationToLoad);
				}					
				loacationToLoad = null;
				return true;
			default:
				break;
		}
		return false;	
	}

	override public bool	OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		UISpeedButton button = reciever as UISpeedButton;
		// Buttons with enableSpeed off take the tap and do nothing.
		if(button != null && !button.enableSpeed)
		{
			return true;
		}
		if(Utils.CompareN(reciever.name, "Location"))
		{
			// The name is kept until the fader's mapLoadScene event arrives; that handler loads it
			// if set, then clears it.
			loacationToLoad = reciever.name;
			GetControl("../fader").GetComponent<UIFader>().Set(Utils.GetHashPositive("loading"), "mapLoadScene", true);
		}
		else 
		if (GetControl("CLOSE") == reciever) 
		{
			Show(false, true);
		}
		return true;
	}

	override public bool    OnRightMouseDownHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		// A right mouse press anywhere on the map closes it at once, without fading.
		Show(false, false);
		return true;
	}
	override public bool OnMouseEnterHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		Main.ui.SetFocusedObject(reciever.name);
		return true;
	}

	override public bool OnTapBeginHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		Main.ui.SetFocusedObject(reciever.name);
		return true;
	}

	override public bool OnTapEndHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		// The focus set on hover or tap begin is cleared when the tap ends.
		Main.ui.SetFocusedObject(string.Empty);
		return true;
	}		
}
