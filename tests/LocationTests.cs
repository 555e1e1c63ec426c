using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Through the test location tests/data/Resources/Prefabs/Location01.prefab: the floor is the band y -5..-1, the
// table at (0,-3) blocks it, the exit TRANSITION_02 is at (8,-2) with its locator at (6.5,-4).
public abstract class PlayTest : GameTest
{
	// Boot, New game in the main menu, the intro video: Location01 is loaded and its start script has run.
	protected void NewGame()
	{
		Boot();
		Run("wait 4", "click 640 468", "wait 5");
	}

	// The screen point of a world point while the camera is at x 0.
	protected static string At(float x, float y)
	{
		return (640 + 72 * x) + " " + (360 + 72 * y);
	}

	protected static bool Defined(string name)
	{
		return Main.instance.VariablesFind(Utils.GetHashPositive(name));
	}

	protected static Transform Find(string name)
	{
		return GameObject.Find(name).transform;
	}

	protected static void Near(float x, float y, string name, float distance = 0.01f)
	{
		Vector2 p = Find(name).position;
		Assert.True(Vector2.Distance(p, new Vector2(x, y)) < distance, name + " at " + p);
	}

	protected static bool Playing(string name, string state)
	{
		return Find(name).GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
	}

	// Plays a script as the game does and lets it run.
	protected void Play(string script, float seconds = 0.5f)
	{
		Assert.True(Main.scene.PlayScenario(script));
		Run("wait " + seconds);
	}
}

public class LocationTests : PlayTest
{
	[Fact]
	public void NewGameEntersLocation01AndRunsItsScripts()
	{
		NewGame();
		Assert.Equal("Location01", Main.scene.GetLocationName());
		Assert.True(Defined("L01_FIRST"));
		Assert.True(Defined("L01_ENTERED"));
		Assert.Equal("petka", Main.scene.GetActiveController());
		// No previous location: the heroes stand at the first exit's locator, with a little jitter.
		foreach (string hero in new[] { "petka", "vasly" })
			Near(6.5f, -4, hero, 1);
		Assert.False(Defined("L01_IDLE"));
		Run("wait 11");
		Assert.True(Defined("L01_IDLE"));
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void ClickOnTheFloorWalksAroundTheTable()
	{
		NewGame();
		Run("click " + At(3, -3), "wait 4");
		Near(3, -3, "petka");
		Assert.Equal(0.8f, Find("petka").localScale.x, 3);
		Run("click " + At(-3, -3), "wait 0.2");
		Assert.True(Playing("petka", "W-W"));
		PolygonCollider2D table = Find("table").GetComponent<PolygonCollider2D>();
		float smallest = 1;
		for (int i = 0; i < 30 && !Playing("petka", "F"); i++) {
			Run("wait 0.2");
			Assert.False(table.OverlapPoint(Find("petka").position), Find("petka").position.ToString());
			smallest = Mathf.Min(smallest, Find("petka").localScale.x);
		}
		// The path runs behind the table, farther from the camera, where the hero is drawn smaller; then he stands.
		Assert.True(smallest < 0.75f, "scale " + smallest);
		Assert.True(Playing("petka", "F"));
		Near(-3, -3, "petka");
		// A point inside the table: the hero stops on the nearest free cell instead.
		Main.scene.MoveToPoint(new Vector2(0, -3));
		Run("wait 4");
		Vector2 p = Find("petka").position;
		Assert.False(table.OverlapPoint(p), p.ToString());
		Assert.True(Vector2.Distance(p, new Vector2(0, -3)) < 2f, p.ToString());
		Assert.Equal("", Errors.ToString());
	}

	// Straightened paths: a line from the grid's first column, no diagonal step between two blocked cells; a walk
	// order that cannot be reached stops the walk. Cell (x, y) spans the world's x -12+x..-11+x, y -5+y..-4+y.
	[Fact]
	public void StraightLinesKeepToFreeCellsAndAnUnreachableTargetStopsTheWalk()
	{
		NewGame();
		SceneMap map = Main.scene.MapLocation;
		List<SceneMap.PathPoint> line = Cells(0, 3, 1, 2, 2, 1);
		map.OptimizePath(ref line);
		Assert.Equal(3, line.Count);
		Assert.False(line[1].isControlPoint);
		// The table's zone blocks the grid points (4,1) and (2,3), so cells (3,1) and (2,2): (2,1) to (3,2) would cut between them.
		PolygonCollider2D table = Find("table").GetComponent<PolygonCollider2D>();
		table.pathCount = 2;
		table.SetPath(0, Square(-8, -1));
		table.SetPath(1, Square(-10, 1));
		List<SceneMap.PathPoint> cut = Cells(2, 1, 1, 1, 3, 2);
		map.OptimizePath(ref cut);
		Assert.Equal(3, cut.Count);
		Assert.True(cut[1].isControlPoint);
		// A wall across the floor at x 0.
		table.pathCount = 1;
		table.SetPath(0, new[] { new Vector2(-0.2f, -2.5f), new Vector2(0.2f, -2.5f), new Vector2(0.2f, 2.5f), new Vector2(-0.2f, 2.5f) });
		string[] walks = { "W-N", "W-NE", "W-E", "W-SE", "W-S", "W-SW", "W-W", "W-NW" };
		Run("click " + At(3, -3), "wait 0.2");
		Assert.Contains(walks, w => Playing("petka", w));
		Main.scene.MoveToPoint(new Vector2(-5, -3));
		Run("wait 0.2");
		Assert.DoesNotContain(walks, w => Playing("petka", w));
		Assert.Equal("", Errors.ToString());
	}

	static List<SceneMap.PathPoint> Cells(params int[] xy)
	{
		List<SceneMap.PathPoint> cells = new List<SceneMap.PathPoint>();
		for (int i = 0; i < xy.Length; i += 2)
			cells.Add(new SceneMap.PathPoint(xy[i], xy[i + 1]));
		return cells;
	}

	static Vector2[] Square(float x, float y)
	{
		return new[] { new Vector2(x - 0.2f, y - 0.2f), new Vector2(x + 0.2f, y - 0.2f), new Vector2(x + 0.2f, y + 0.2f), new Vector2(x - 0.2f, y + 0.2f) };
	}

	[Fact]
	public void HoverFocusesAndAClickRunsTheChosenActionFromTheXml()
	{
		NewGame();
		string table = At(0, -3);
		Assert.Contains("gui Label: table", Run("move " + table, "print"));
		Assert.NotEmpty(Object.FindObjectOfType<Scene>().GetComponent<MeshFilter>().mesh.vertices);
		string screen = Run("click " + table, "wait 1", "print");
		Assert.Contains("item1", screen);
		Assert.DoesNotContain("item2", screen);
		// The second icon (use) sits 45 degrees clockwise of the first, 50 px out.
		Run("click " + (640 + 35) + " " + (144 + 35), "wait 1");
		Assert.True(Defined("TABLE_USED"));
		Assert.False(Defined("TABLE_SEEN"));
		Assert.DoesNotContain("Circle", Run("print"));
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void OldSchoolClickOpensTheStarAndItsVerbActs()
	{
		NewGame();
		Main.instance.SettingsSetInterface(UIInterfaceType.oldschool);
		Assert.Contains("Star", Run("click " + At(0, -3), "wait 1", "print"));
		Run("click 640 " + (144 + 86), "wait 1");
		Assert.True(Defined("TABLE_SEEN"));
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void ExitWalksThereThenLoadsTheNextLocationAndSaves()
	{
		NewGame();
		Play("toggle chair 0\nundef L01_FIRST");
		Run("click " + At(8.2f, -1.8f), "wait 3");
		Assert.Equal("Location02", Main.scene.GetLocationName());
		Assert.Null(GameObject.Find("Location01"));
		Assert.True(Defined("L02_ENTERED"));
		Assert.True(Defined("L01_LEFT"));
		Assert.True(Playing("petka", "B"));
		Near(-6.5f, -4, "petka", 1);
		string saved = File.ReadAllText(Path.Combine(Saves, "states.xml"));
		// Saved between the two locations: the one left is the current one and is stored in full.
		Assert.Contains("<currentSceneId>" + Utils.GetHashPositive("Location01") + "</currentSceneId>", saved);
		Assert.Contains("<sceneName>Location01</sceneName>\n      <completelyStored>true</completelyStored>", saved);
		Assert.True(File.Exists(Path.Combine(Saves, "shot0.png")));
		// Back through TRANSITION_01: the stored state comes back and the first-visit script does not run again.
		Run("click " + At(-8, -2), "wait 4");
		Assert.Equal("Location01", Main.scene.GetLocationName());
		Assert.False(Find("Things").Find("chair").gameObject.activeSelf);
		Assert.False(Defined("L01_FIRST"));
		Near(6.5f, -4, "petka", 1);
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void ATapThatNoControlTakesFallsThroughToTheScene()
	{
		NewGame();
		Vector3 petka = Find("petka").position, vasly = Find("vasly").position;
		// A control under the pointer takes the tap: the hero changes, nobody walks.
		Run("click 1183 662", "wait 1");
		Assert.Equal("vasly", Main.scene.GetActiveController());
		Assert.Equal(petka, Find("petka").position);
		Assert.Equal(vasly, Find("vasly").position);
		// On free floor it goes to the game: the active hero walks there.
		Run("click " + At(2, -4), "wait 4");
		Near(2, -4, "vasly");
		Assert.Equal(petka, Find("petka").position);
		// While a script waits, a tap skips the wait (petka is at the end of his walk at once) and vasly stays.
		Assert.True(Main.scene.PlayScenario("waitSkipMove petka chair\ndefine SKIPPED"));
		Run("wait 0.2", "click " + At(-4, -4), "wait 0.1");
		Assert.True(Defined("SKIPPED"));
		Near(-5, -2, "petka", 1);
		Near(2, -4, "vasly");
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void ActionLookupGoesFromTheObjectToItsAttributesTheHeroesAndTheGeneratedWalk()
	{
		NewGame();
		Assert.True(Main.scene.ExecuteScenario(Action.toGive, "table", "iKey"));
		Run("wait 0.5");
		Assert.True(Defined("KEY_ON_TABLE"));
		Assert.False(Defined("TABLE_SEEN"));
		// chair has no lines of its own: the defaults of its attribute Furniture.
		Assert.True(Main.scene.ExecuteScenario(Action.toWatch, "chair", null));
		Run("wait 0.5");
		Assert.True(Defined("FURNITURE_SEEN"));
		// A hero: his own lines, else petkaGlobal's; nothing at all for him is no script (and no endless search).
		Assert.True(Main.scene.ExecuteScenario(Action.toSpeak, "petka", null));
		Run("wait 0.5");
		Assert.True(Defined("PETKA_GLOBAL"));
		Play("playScenarioObject toUse table");
		Assert.True(Defined("TABLE_USED"));
		Assert.False(Main.scene.ExecuteScenario(Action.toTake, "petka", null));
		Assert.False(Main.scene.ExecuteScenario(Action.toTake, "vasly", null));
		// An exit: the walk is generated; petka sends vasly along, vasly goes alone.
		Assert.Equal("abortOnClick\r\nmove [vasly TRANSITION_02]\r\nwaitMove [petka TRANSITION_02]\r\nsaveAndLoadScene Location02",
			Main.scene.ExecuteScenarioStr(Action.toWalk, "TRANSITION_02", null));
		Play("setPlayer vasly");
		Assert.Equal("abortOnClick\r\nwaitMove [vasly TRANSITION_02]\r\nsaveAndLoadScene Location02",
			Main.scene.ExecuteScenarioStr(Action.toWalk, "TRANSITION_02", null));
		Assert.Null(Main.scene.ExecuteScenarioStr(Action.toWatch, "TRANSITION_02", null));
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void CameraFollowsTheHeroKeepsToItsZoneAndQuakes()
	{
		NewGame();
		Transform camera = Camera.main.transform;
		Play("floating 1", 3);
		// Following petka at x 6.5 stops where the screen meets the background's right edge (12 - 8.89).
		Assert.Equal(3.11f, camera.position.x, 1);
		Play("floatingTo chair", 3);
		Assert.Equal(-3.11f, camera.position.x, 1);
		// Zone 1 is the box x -12..-4, narrower than the screen: the camera centres on it.
		Play("setZoneCam 1 1", 3);
		Assert.Equal(-8f, camera.position.x, 1);
		Play("setZoneCam 0 0\nfloating 1", 3);
		Assert.Equal(3.11f, camera.position.x, 1);
		Assert.True(Main.scene.PlayScenario("setQuake 300"));
		Run("wait 0.03");
		Assert.Equal(0.1f, Find("Things").position.x, 3);
		Run("wait 1");
		Assert.Equal(0f, Find("Things").position.x, 3);
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void DepthSortingOrdersByDepthTableAndScriptEveryFrame()
	{
		NewGame();
		Play("pos petka -4 -4\npos vasly 3 -2");
		Renderer petka = Find("petka").GetComponentInChildren<Renderer>(), vasly = Find("vasly").GetComponentInChildren<Renderer>();
		Renderer table = Find("table").GetComponent<Renderer>(), chair = Find("chair").GetComponent<Renderer>(), box = Find("box").GetComponent<Renderer>();
		// Sorted objects by the distance of their bottom from y 3, the others from ZOrderStr (4000 - n).
		Assert.Equal(700, petka.sortingOrder);
		Assert.Equal(500, vasly.sortingOrder);
		Assert.Equal(3900, table.sortingOrder);
		Assert.Equal(3910, chair.sortingOrder);
		Assert.Equal("things", table.sortingLayerName);
		Assert.Equal("sorted", box.sortingLayerName);
		Assert.True(Find("petka").position.z < Find("vasly").position.z);
		Assert.Equal(-2.39f, Find("table").position.z, 4);
		Play("changeZ table 50\nsortTo box table");
		Assert.Equal(3950, table.sortingOrder);
		Assert.Equal(3950, box.sortingOrder);
		// Without a bottomPosition the box's bottom is its sprite's in the world (y -3.5): in front of vasly.
		Play("sortTo box 0");
		Assert.Equal(650, box.sortingOrder);
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void TheSKeyRunsTheScenarioFileAndTheConsoleRunsTypedText()
	{
		NewGame();
		Engine.StreamingAssetsPath = Path.Combine(Saves, "StreamingAssets");
		Directory.CreateDirectory(Engine.StreamingAssetsPath);
		File.WriteAllText(Path.Combine(Engine.StreamingAssetsPath, "scenario.txt"), "define FROM_FILE\r\n");
		Run("key S", "wait 0.5");
		Assert.True(Defined("FROM_FILE"));
		// Case, Console, then the keys d e f i n e, Space, o k, Execute.
		Run("rclick " + At(0, 0), "wait 1", "click 748 166", "wait 1");
		foreach (string key in new[] { "d", "e", "f", "i", "n", "e", "Space", "o", "k", "Execute" })
			Run("click " + Key(key));
		Run("wait 0.5");
		Assert.True(Defined("ok"));
		Assert.DoesNotContain("Console", Run("print"));
		Assert.Equal("", Errors.ToString());
	}

	// The Console's keys (ui.prefab): rows of 1 unit keys around the screen's centre.
	static string Key(string key)
	{
		string[] rows = { "1234567890_", "qwertyuiop", "asdfghjkl", "zxcvbnm" };
		if (key == "Space") return "640 144";
		if (key == "Execute") return "1072 144";
		for (int r = 0; r < rows.Length; r++)
			if (rows[r].Contains(key))
				return At(rows[r].IndexOf(key) - (rows[r].Length - 1) / 2f, 1.5f - r);
		return null;
	}
}
