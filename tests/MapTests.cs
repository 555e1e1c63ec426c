using UnityEngine;
using Xunit;

// The map of the ui view: Location01 (424,360), Location02 (856,360), CLOSE (1180,648); Location01 has a map part.
public class MapTests : ItemTest
{
	static UISpeedButton Button(string name) { return Main.ui.Map().GetControl<UISpeedButton>(name); }

	[Fact]
	public void MapLoadsAnUnlockedLocation()
	{
		NewGame();
		Play("define MAPLOCATION02");
		Run("rclick 640 400", "wait 1", "click 856 166", "wait 1");
		Assert.True(Main.ui.Map().Visible);
		Assert.False(Button("Location01").enableSpeed);
		Assert.True(Button("Location02").enableSpeed);
		Run("click 424 360", "wait 2");
		Assert.Equal("Location01", Main.instance.GetCurrentLocationName());

		Run("click 856 360", "wait 3");
		Assert.Equal("Location02", Main.instance.GetCurrentLocationName());
		Assert.False(Main.ui.Map().Visible);
		// Location02 has no map part: the case shows the greyed map.
		Assert.Contains("MapGray", Run("rclick 640 400", "wait 1", "print"));
		Assert.False(Control("Map").gameObject.activeSelf);
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void MapClosesAndBlinksUnlockedButtons()
	{
		NewGame();
		Run("rclick 640 400", "wait 1", "click 856 166", "wait 1", "click 1180 648", "wait 1");
		Assert.False(Main.ui.Map().Visible);
		Run("rclick 640 400", "wait 1", "click 856 166", "wait 1", "rclick 640 400", "wait 1");
		Assert.False(Main.ui.Map().Visible);

		// openMap shows the map after the frame's screenshot; LOC31 then blinks on and off every 0.25 s.
		Main.scene.PlayScenario("define UNLOCK_LOC31\nopenMap LOC31");
		Run("wait 0.1");
		Assert.True(Main.ui.Map().Visible);
		Assert.True(Button("LOC31").gameObject.activeSelf);
		Assert.False(Button("LOC35").gameObject.activeSelf);
		Run("wait 0.3");
		Assert.Equal(new Color(1, 1, 0), Button("LOC31").GetComponent<SpriteRenderer>().color);
		Run("wait 0.25");
		Assert.Equal(Color.white, Button("LOC31").GetComponent<SpriteRenderer>().color);
		Assert.Equal("", Errors.ToString());
	}
}
