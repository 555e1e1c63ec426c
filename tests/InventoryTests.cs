using System.IO;
using UnityEngine;
using Xunit;

// In the test location (PlayTest.NewGame): sailor, iKey and door at the screen points (424,504), (568,504), (784,504).
public abstract class ItemTest : PlayTest
{
	protected static UIControl Control(string path) { return Main.ui.Case().GetControl(path); }

	// Takes the key: the circle on an i-item shows watch (up) and take (50 px out at -45 degrees).
	protected void TakeKey() { Run("click 568 504", "wait 1", "click 603 539", "wait 1"); }
}

public class InventoryTests : ItemTest
{
	[Fact]
	public void TakenItemGoesIntoTheCaseAndIsUsedOnAnObject()
	{
		NewGame();
		TakeKey();
		Assert.Equal(new[] { "iKey" }, Main.instance.InventoryGetNames(0));
		Assert.DoesNotContain("iKey", Run("print"));

		Run("rclick 640 400", "wait 1");
		Assert.True(Main.ui.Case().Visible);
		Assert.Equal("iKey_1", Control("Item1").GetComponent<SpriteRenderer>().sprite.name);
		Assert.False(Control("Item2").gameObject.activeSelf);

		Run("click 280 101", "wait 1");
		Assert.Equal("iKey", Main.ui.GetSelectInventory());
		Assert.Contains("gui Label: An old key.", Run("click 532 166", "wait 1", "print"));

		// Info, then the case close on a tap; the next tap uses the key on the door.
		Run("click 640 400", "click 784 504", "wait 1");
		Assert.False(Main.ui.Case().Visible);
		Assert.False(Defined("DOOR_OPENED"));
		Run("click 784 504", "wait 1");
		Assert.True(Defined("DOOR_OPENED"));
		Assert.Empty(Main.instance.InventoryGetNames(0));
		Assert.Null(Main.ui.GetSelectInventory());
		Assert.Equal("", Errors.ToString());
	}

	// With no location the case opens empty with the map greyed, and its scroll does nothing.
	[Fact]
	public void CaseOpensWithNoLocation()
	{
		Boot();
		Run("wait 4");
		Main.ui.Case().Show(true, false);
		Run("click 1144 101", "wait 0.5");
		Assert.True(Main.ui.Case().Visible);
		Assert.True(Control("MapGray").gameObject.activeSelf);
		Assert.False(Control("Item1").gameObject.activeSelf);
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void CasePagesScrollsCutsAndFreezes()
	{
		NewGame();
		Play("addToInventory iKey\naddToInventory iBottle\naddToInventory iLetter\naddToInventory iCoin\naddToInventory iCup\naddToInventory iNail\naddToInventory iRope");
		Run("rclick 640 400", "wait 1");
		// A new item scrolls to the last page: the seventh item alone.
		Assert.Equal("iRope", Control("Item1").label);
		Assert.False(Control("Item2").gameObject.activeSelf);
		Run("click 136 101", "click 136 101", "wait 1");
		Assert.Equal("iKey", Control("Item1").label);
		Assert.True(Control("Item6").gameObject.activeSelf);
		Run("click 1144 101", "click 1144 101", "wait 1");
		Assert.Equal("iRope", Control("Item1").label);

		// The item in hand goes back on a right click; Cut runs the item's own toCut script.
		Run("click 136 101", "click 280 101", "rclick 280 101", "wait 1");
		Assert.Null(Main.ui.GetSelectInventory());
		Run("click 280 101", "click 424 166", "wait 1");
		Assert.True(Defined("KEY_CUT"));

		Play("blockCase 1");
		Run("click 1180 166", "wait 1");
		Assert.True(Main.ui.Case().Visible);
		Play("blockCase 0");
		Run("click 1180 166", "wait 1");
		Assert.False(Main.ui.Case().Visible);
		// The first right click puts back the cut key, the second opens the case, the third closes it; Disketa opens
		// the settings.
		Run("rclick 640 400", "rclick 640 400", "wait 1");
		Assert.True(Main.ui.Case().Visible);
		Run("rclick 640 400", "wait 1");
		Assert.False(Main.ui.Case().Visible);
		Run("rclick 640 400", "click 1072 166", "wait 1");
		Assert.False(Main.ui.Case().Visible);
		Assert.True(Main.ui.Case().GetControl("../MainMenu/SettingsMenu").GetVisible());
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void InventoryListsPerHero()
	{
		NewGame();
		int key = Utils.GetHashPositive("iKey"), bottle = Utils.GetHashPositive("iBottle");
		// Unknown types and a second copy in the same inventory are ignored; anka (inventory 1) has her own.
		Play("addToInventory iKey\naddToInventory iKey\naddToInventory iNothing");
		Main.instance.InventoryAdd(key, 1);
		Main.instance.InventoryAdd(bottle, 1);
		Assert.Equal(new[] { "iKey" }, Main.instance.InventoryGetNames(0));
		Assert.Equal(new[] { "iKey", "iBottle" }, Main.instance.InventoryGetNames(1));
		Assert.Null(Main.instance.InventoryFind(bottle, 0));
		// Removal takes the last copy, whichever inventory holds it.
		Play("removeFromInventory iKey\nremoveFromInventory iLetter");
		Assert.Equal(new[] { "iKey" }, Main.instance.InventoryGetNames(0));
		Assert.Equal(new[] { "iBottle" }, Main.instance.InventoryGetNames(1));
		Assert.Contains("removeFromInventory not found", Errors.ToString());
	}

	[Fact]
	public void HintButtonShowsTheFirstOpenHint()
	{
		NewGame();
		Run("rclick 640 400", "wait 1");
		string screen = Run("click 964 166", "wait 1", "print");
		Assert.Contains("gui Label: Look around.", screen);
		Assert.DoesNotContain("ShowHints", screen);
		Run("click 640 400");
		Play("closeHint HINT_1");
		Assert.Contains("gui Label: Look into the suitcase.", Run("click 964 166", "wait 1", "print"));
		Run("click 640 400");
		// A label closes its whole group; the saved hint bits are the strings line indices.
		Play("closeHint HINT\nsaveScene");
		Assert.Contains("gui Label: No more hints.", Run("click 964 166", "wait 1", "print"));
		Assert.Contains("<unsignedInt>3</unsignedInt>", File.ReadAllText(Path.Combine(Saves, "states.xml")));
		Assert.Equal("", Errors.ToString());
		// A key that is no hint is only logged.
		Play("closeHint NOT_A_HINT");
		Assert.Equal("Error: Main-Hints::HintsClose: id not found", Errors.ToString().Trim());
	}

	[Fact]
	public void ShowHintsFadesInTheHintIconsOfActiveObjects()
	{
		Directory.CreateDirectory(Saves);
		File.WriteAllText(Path.Combine(Saves, "settings.xml"), "<Settings><volume>1</volume><language>EN</language><interfaceType>1</interfaceType><hintsActiveObject>true</hintsActiveObject></Settings>");
		NewGame();
		Assert.Contains("ShowHints", Run("print"));
		Play("changeCursor door 1");
		GameObject icon = GameObject.Find("hint1");
		Assert.False(GameObject.Find("hint0"));
		Assert.Equal(0f, icon.GetComponent<SpriteRenderer>().color.a);
		Run("move 54 662", "wait 1");
		Assert.Equal(1f, icon.GetComponent<SpriteRenderer>().color.a);
		Run("move 640 400", "wait 1");
		Assert.Equal(0f, icon.GetComponent<SpriteRenderer>().color.a);
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void HeroSwitchChangesHeroAndRunsTheItemInHand()
	{
		NewGame();
		TakeKey();
		Run("rclick 640 400", "click 280 101", "click 640 400", "wait 1");
		Run("click 1183 662", "wait 1");
		Assert.Equal("vasly", Main.scene.GetActiveController());
		Assert.Equal(0, Main.scene.GetInventoryID());
		Assert.True(Defined("KEY_IN_HAND"));
		Assert.Contains("CurrentVasly", Run("print"));
		Run("click 1096 662", "wait 1");
		Assert.Equal("petka", Main.scene.GetActiveController());

		// A hero who left the location cannot be chosen.
		Play("toggle vasly 0");
		Run("click 1183 662", "wait 1");
		Assert.False(((UISpeedButton)Main.ui.Interface().GetControl("SelectVasly")).enableSpeed);
		Assert.Equal("petka", Main.scene.GetActiveController());
		Assert.Equal("", Errors.ToString());
	}
}
