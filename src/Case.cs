/*
 * Shows the current scene's inventory as a page of numItems buttons named Item1 to ItemN, and
 * pages through it with scrollOffset. Every refresh reads the item names again from Main.instance
 * for the scene's inventory ID, so the list is never cached here. Only the item sprites are loaded
 * once and shared with other callers of GetItemSprites. Show redraws the page, toggles the Map,
 * Hint and MapGray controls, and pulls scrollOffset back when it points past the last page. Taps
 * send named buttons to their actions and slot taps to item selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class Case : UIControl
{
	/// <summary>
	/// Number of item slots on one page; a child control ItemN must exist for each N from 1 to this
	/// value.
	/// </summary>
	[SerializeField] private int numItems = 6;
	private Sprite[] itemSprites;
	/// <summary>
	/// Index of the page on screen; the first slot shows item numItems * scrollOffset.
	/// </summary>
	private int scrollOffset;
	/// <summary>
	/// While set, Show ignores both showing and hiding requests.
	/// </summary>
	public bool block;

	public Sprite[] GetItemSprites()
	{
		if (itemSprites == null)
		{
			// Loaded on the first call only; later calls return the same array.
			itemSprites = Resources.LoadAll<Sprite>("caseItems");
		}

		return itemSprites;
	}

	public void ScrollItemsToEnd()
	{
		int itemsCount = Main.scene != null ? Main.instance.InventoryGetNames(Main.scene.GetInventoryID()).Count : 0;

		// Picks the last page that holds any item. With 6 slots, 13 items give 13/6 = 2 and 13 % 6
		// = 1, so page 2 shows only item 12. 12 items give 2, then step back to page 1 because
		// page 2 would be empty. 0 items give -1, which is clamped to 0 below.
		scrollOffset = (int)(((float)itemsCount) / numItems);
		if ((itemsCount % numItems) == 0)
			scrollOffset--;

		if (scrollOffset < 0)
			scrollOffset = 0;

		UpdateItems();
	}

	public void UpdateItems()
	{
		List<string> items = Main.scene != null ? Main.instance.InventoryGetNames(Main.scene.GetInventoryID()) : new List<string>();
		// Index of the item shown in the first slot.
		int pos = numItems * scrollOffset;

		if (items.Count <= 0)
		{
			for (int i = 0; i < numItems; i++)
			{
				UISpeedButton childItem = GetControl<UISpeedButton>("Item" + (i + 1));
				childItem.Show(false);
			}
		}
		else
		{
			for (int i = 0; i < numItems; i++)
			{
				UISpeedButton childItem = GetControl<UISpeedButton>("Item" + (i + 1));
				// Each slot is hidden first, so slots past the end of the list stay hidden.
				childItem.Show(false);

				if (i + pos >= items.Count)
				{
					childItem.Show(false);
					continue;
				}

				// The item name picks the slot's sprite and also becomes the label used by focus
				// and selection.
				childItem.AssignSprites(GetItemSprites(), items[i + pos]);
				childItem.label = items[i + pos];
				childItem.Show(true, false);
			}
		}
	}

	public override void Show(bool show, bool attenuate = true)
	{
		if (block)
			return;

		base.Show(show, attenuate);

		// Hiding stops here, so the refresh below runs only when the panel ends up visible.
		if (!Visible)
			return;

		UpdateItems();

		// Map
		bool mapIsVisible = Main.scene != null && Main.scene.GetCurrentMap() != MapPart.MapNone;
		// The map button appears only when the scene has a current map; MapGray below takes the
		// opposite state.
		GetControl<UISpeedButton>("Map").Show(mapIsVisible, false);

		// Hint
		bool hintIsVisible = UIInterfaceType.kiddy == Main.instance.SettingsGetInterface();
		GetControl<UISpeedButton>("Hint").Show(hintIsVisible, false);

		// Dead map
		bool deadMap = !mapIsVisible;
		GetControl<UIControl>("MapGray").gameObject.SetActive(deadMap);

		// Constraint
		float scrollEdge = (float)(Main.scene != null ? Main.instance.InventoryGetNames(Main.scene.GetInventoryID()).Count : 0) / numItems;
		// Pulls a page index that is past the end back to the last page. For example, offset 2
		// with 12 items on 6 slots gives an edge of 2.0, so the page drops to 1.
		if (scrollOffset >= scrollEdge)
		{
			ScrollItemsToEnd();
			UpdateItems();
		}
	}
	/// <summary>
	/// A right click inside the panel while an item is held puts the item back. Outside the panel,
	/// or with nothing held, it closes the panel. Returns false.
	/// </summary>
	public override bool OnRightMouseDownHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		string selectedSceneObjectName = Main.ui.GetSelectInventory();
		if (!Trace(pointerPosition) 
		|| string.IsNullOrEmpty(selectedSceneObjectName))
		{
			Show(false);
		}
		else if (selectedSceneObjectName != string.Empty)
		{
			Main.ui.PutBackToInventory();
		}

		return false;
	}

	public override bool OnMouseEnterHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		// MAP
		int nameHash = Utils.GetHashPositive("Case" + reciever.gameObject.name);
		// A control whose name, prefixed with Case, has an entry in the string table gets that key
		// as focus. Item slots get the item name, and anything else clears focus.
		if (Main.strings.GetFirstStringIndex(nameHash) >= 0)
		{
			Main.ui.SetFocusedObject("Case" + reciever.gameObject.name);
			return true;
		}

		// ITEMS
		for (int i = 0; i < numItems; i++)
		{
			UISpeedButton item = GetControl<UISpeedButton>("Item" + (i + 1));
			if (reciever.gameObject.name == item.gameObject.name)
			{
				Main.ui.SetFocusedObject(item.label);
				return true;
			}
		}

		Main.ui.SetFocusedObject(null);
		return true;
	}
	public override bool OnMouseLeaveHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		Main.ui.SetFocusedObject(null);
		return true;
	}

	public void ScrollLeft()
	{
		if (scrollOffset <= 0)
		{
			scrollOffset = 0;
			UpdateItems();
			return;
		}

		scrollOffset--;
		UpdateItems();
	}
	public void ScrollRight()
	{
		// Constraint
		float scrollEdge = (float)(Main.scene != null ? Main.instance.InventoryGetNames(Main.scene.GetInventoryID()).Count : 0) / numItems;
		// Stops when the next page would start at or past the item count. For example, 12 items on
		// 6 slots give an edge of 2.0, so page 1 is the last one reachable; 13 items allow page 2.
		if (scrollOffset + 1 >= scrollEdge)
			return;

		scrollOffset++;
		UpdateItems();
	}

	public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		// Only taps on this panel's children are dispatched; a tap anywhere outside the panel's
		// area closes it.
		if (HaveChild(reciever))
		{
			switch (reciever.gameObject.name)
			{
				case "Close":
					Show(false);
					return true;

				case "Disketa":
					Show(false);
					// Swaps to the settings page of the sibling MainMenu and hides its MAIN page.
					GetControl("../MainMenu/MAIN").Show(false, false);
					GetControl("../MainMenu").Show(true, false);
					GetControl("../MainMenu/SettingsMenu").Show(true, false);
					return true;

				case "Map":
					if (Main.scene.GetCurrentMap() != MapPart.MapNone)
					{
						Main.ui.Case().Show(false);
						Main.ui.Star().Show(false);
						Main.ui.Map().Show(true);
					}
					return true;

				case "ScrollR":
					ScrollRight();
					return true;

				case "ScrollL":
					ScrollLeft();
					return true;

				case "Hint":
					Info info = GetControl<Info>("../Info");
					if (null != info)
					{
						info.SetText(Main.instance.HintsRead());
						info.Show(true);
					}

					return true;

				case "HideConsole":
					Show(false);
					GetControl("../Console").Show(true, false);
					return true;
				
				case "Look":
					Main.ui.LookItem();
					return true;
				
				case "Cut":
					Main.ui.CutItem();
					return true;
			}

			// Any other child is matched against the item slots; the slot's label, which is the
			// item name, goes to selection together with the tap position.
			for (int i = 0; i < numItems; i++)
			{
				UISpeedButton item = GetControl<UISpeedButton>("Item" + (i + 1));
				if (reciever.gameObject.name == item.gameObject.name)
				{
					Main.ui.SelectItem(item.label, pointerPosition);
					return true;
				}
			}
		}

		if (!Trace(pointerPosition))
		{
			Show(false);
		}

		return true;
	}
}
