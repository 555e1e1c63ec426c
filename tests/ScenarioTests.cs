/*
 * Runs scenario scripts on a fresh game and checks the flags, records, positions, animations, UI
 * text and save file they leave behind. Records reads back the per-location records by writing a
 * save and parsing states.xml. Every test starts with NewGame; all but the first expect Errors to
 * stay empty, and the first expects a single bad-command warning.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

// The scenario language (Scenario.cs) as Scene.PlayScenario runs it in the test location.
public class ScenarioTests : PlayTest
{
	// The five-int records (object, visible, animation, frame, cursor) that a save keeps for a location.
	int[] Records(string location)
	{
		// Slot 0 is expected to land in Saves/states.xml, which is parsed next; without this save
		// the file would hold stale records.
		Main.instance.StatesSave(0);
		// First throws when no saved scene has this name, so asking about a location that has no
		// records fails the test.
		XElement scene = XDocument.Load(Path.Combine(Saves, "states.xml")).Descendants("StatesSceneState")
			.First(s => (string)s.Element("sceneName") == location);
		// This flattens every child to an int, and each run of five consecutive values is one
		// record.
		return scene.Element("sceneObjects").Elements().Select(e => (int)e).ToArray();
	}

	[Fact]
	public void ConditionsTakeTheirBranchThroughNestingCommentsAndReturn()
	{
		NewGame();
		Play(string.Join("\n",
			"/*", "define COMMENTED", "/*", "define COMMENTED", "*/", "*/",
			"ifdef NOPE L01_ENTERED_NOT",
			"  define WRONG1",
			"  ifndef NOPE", "    define WRONG2", "  else", "    define WRONG3", "  endif",
			"  ifskin vasly SKIN_ARMY", "    define WRONG4", "  endif",
			"  define WRONG5",
			"else",
			"  define RIGHT1",
			"  ifn 0", "    define RIGHT2", "  else", "    define WRONG6", "  endif",
			"endif",
			"ifnlocation Location01", "  define WRONG7", "endif",
			"iflocation Location01", "  ifcontroller petka", "    ifncontroller vasly", "      define RIGHT3", "    endif", "  endif", "endif",
			"unknownCommand 1 2",
			"define RIGHT4   // the rest of a line after // is a comment",
			"return",
			"define WRONG8"));
		foreach (string right in new[] { "RIGHT1", "RIGHT2", "RIGHT3", "RIGHT4" })
			Assert.True(Defined(right), right);
		foreach (string wrong in new[] { "COMMENTED", "WRONG1", "WRONG2", "WRONG3", "WRONG4", "WRONG5", "WRONG6", "WRONG7", "WRONG8" })
			Assert.False(Defined(wrong), wrong);
		Assert.False(Main.scene.IsPlayScenario());
		Assert.Equal("Error: WARNING: Bad command: unknownCommand", Errors.ToString().Trim());
	}

	[Fact]
	public void IfExpressionsReadTheirTermsLeftToRight()
	{
		NewGame();
		// Each block defines a T name when its condition must hold and an F name when it must not.
		// The "in" chains refer to the animation, object and location that the first line set up.
		Play(string.Join("\n",
			"addToInventory iKey", "toggle ghost 1 Location02", "animation ghost wave in l02", "saveScene",
			"if iKey and table", "define T1", "endif",
			"if iKey and not table", "define F1", "endif",
			"if and 1", "define F2", "endif",
			"if 0 not 0", "define T2", "endif",
			"if l01 and not l02", "define T3", "endif",
			"if wave in ghost in l02", "define T4", "endif",
			"if ghost in l02 and not ghost in Location01", "define T5", "endif",
			"ifn chair", "define F3", "endif",
			"if hat in ghost in l02", "define F4", "endif"));
		foreach (string t in new[] { "T1", "T2", "T3", "T4", "T5" })
			Assert.True(Defined(t), t);
		foreach (string f in new[] { "F1", "F2", "F3", "F4" })
			Assert.False(Defined(f), f);
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void OtherLocationsKeepFiveIntRecordsThatTheirNextVisitApplies()
	{
		NewGame();
		int ghost = Utils.GetHashPositive("ghost"), exit = Utils.GetHashPositive("TRANSITION_01");
		// A toggle adds a record with no animation (-1), an animation one with visibility unset (-1); later
		// commands change the same record.
		Play("toggle ghost 1 Location02\nanimation exit wave in l02\nanimation ghost wave in l02\ntoggle TRANSITION_01 0 Location02\ntoggle ghost 0 Location02");
		// There are three records. ghost has visibility 0 because the last toggle overwrote the 1.
		// exit has only an animation, so its visibility stays -1. TRANSITION_01 was only toggled,
		// so its animation stays -1. Frames are 0 and cursors -1 throughout.
		Assert.Equal(new[] { ghost, 0, Utils.GetHashPositive("wave"), 0, -1, Utils.GetHashPositive("exit"), -1, Utils.GetHashPositive("wave"), 0, -1, exit, 0, -1, 0, -1 },
			Records("Location02"));
		// exit's visibility is -1, and this lookup reads that as not shown.
		Assert.False(Main.instance.StatesGetToggleObject("Location02", Utils.GetHashPositive("exit")));
		// The current location changes live and its record comes with the export.
		Play("toggle chair 0\nsaveScene");
		Assert.False(Find("Things").Find("chair").gameObject.activeSelf);
		int[] here = Records("Location01");
		int chair = System.Array.IndexOf(here, Utils.GetHashPositive("chair"));
		// The four values after chair's hash are visibility 0, animation 0, frame 0 and cursor -1.
		Assert.Equal(new[] { 0, 0, 0, -1 }, here.Skip(chair + 1).Take(4));
		Play("loadScene Location02", 3);
		Assert.Equal("Location02", Main.scene.GetLocationName());
		// On arrival, the stored record for TRANSITION_01 hides it.
		Assert.False(Find("Things").Find("TRANSITION_01").gameObject.activeSelf);
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void WaitsRunOutClicksSkipWhatMaySkipAndAbortOnClickDropsTheScript()
	{
		NewGame();
		// wait counts milliseconds. After 1 s, a click and 0.2 s, the flag is still unset, so this
		// wait ignores clicks; after another 1 s it has run out.
		Assert.True(Main.scene.PlayScenario("wait 2000\ndefine WAITED"));
		Run("wait 1", "click " + At(-4, -4), "wait 0.2");
		Assert.False(Defined("WAITED"));
		Run("wait 1");
		Assert.True(Defined("WAITED"));
		Assert.True(Main.scene.PlayScenario("wait 0\ndefine SHORT"));
		Run("wait 0.3");
		Assert.True(Defined("SHORT"));
		// Under abortOnClick, the click drops the script during the walk. petka stops still on the
		// positive-x side, short of the chair, which lies near x = -5 in the hero test.
		Assert.True(Main.scene.PlayScenario("abortOnClick\nwaitMove petka chair\ndefine ARRIVED"));
		Run("wait 0.5", "click " + At(-4, -4), "wait 5");
		Assert.False(Defined("ARRIVED"));
		Assert.False(Main.scene.IsPlayScenario());
		Assert.False(Find("petka").GetComponent<ControllerObject>().IsMoving());
		Assert.True(Find("petka").position.x > 0);
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void FlagsValuesAndInventory()
	{
		NewGame();
		// define and undef take several names. ifvalue matches any of its listed values. ifndef A
		// C fails because both names are defined. unknownItem never enters inventory, and
		// putBackToInventory clears the selection.
		Play(string.Join("\n",
			"define A B C D", "undef B D", "value V 7",
			"ifvalue V 1 2 7", "define V_IN", "endif",
			"ifnvalue V 7", "define V_NOT", "endif",
			"ifndef A C", "define SOME_UNDEFINED", "endif",
			"addToInventory iKey", "addToInventory iBottle", "addToInventory unknownItem", "removeFromInventory iBottle",
			"selectInventory iKey",
			"ifinhand iKey", "define IN_HAND", "endif",
			"putBackToInventory",
			"ifninhand iKey", "define PUT_BACK", "endif"));
		Assert.True(Defined("A") && Defined("C") && Defined("V_IN") && Defined("IN_HAND") && Defined("PUT_BACK"));
		Assert.False(Defined("B") || Defined("D") || Defined("V_NOT") || Defined("SOME_UNDEFINED"));
		Assert.True(Main.instance.ValuesFind(Utils.GetHashPositive("V"), 7));
		Assert.Equal(new[] { "iKey" }, Main.instance.InventoryGetNames(0));
		Assert.Null(Main.ui.GetSelectInventory());
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void HeroCommandsMoveTurnAnimateAndSpeak()
	{
		NewGame();
		// primary is the active hero, secondary the other one; XY commands take 800x600 points.
		Play("setPlayer vasly\nwaitMoveXY primary 200 500 secondary 300 500\nwaitMove secondary table", 12);
		Near(-2, -2, "vasly");
		Near(0, -4.5f, "petka");
		Play("jump petka chair\njumpXY vasly 900 500\npos table 1 -3\nturn petka BL\nbaseAction vasly wave");
		Near(-5, -2, "petka");
		Near(5, -2, "vasly");
		Near(1, -3, "table");
		Assert.True(Playing("petka", "BL"));
		Assert.True(Playing("vasly", "wave"));
		// The move commands do not wait, so the script ends within 0.2 s while both heroes are
		// still walking east and west.
		Play("moveXY petka 700 500\nmove vasly chair", 0.2f);
		Assert.False(Main.scene.IsPlayScenario());
		Assert.True(Playing("petka", "W-E") && Playing("vasly", "W-W"));
		// switch hides a shown hero, and shows a hidden one (hiding his cut-scene copy).
		Play("switch petka");
		Assert.False(Find("Things").Find("petka").gameObject.activeSelf);
		Play("switch petka");
		Assert.True(Find("Things").Find("petka").gameObject.activeSelf);
		Assert.True(Main.scene.PlayScenario("speakBegin petka\nwaitSpeak petka 1001\nspeakEnd petka"));
		Run("wait 0.2");
		Assert.True(Playing("petka", "S_BL") || Playing("petka", "S_F"));
		Assert.Contains("gui Label: Petka: Hello, Vasily Ivanovich!", Run("print"));
		Run("wait 3");
		Assert.DoesNotContain("Hello", Run("print"));
		Assert.False(Main.scene.IsPlayScenario());
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void FadersSavesSceneChangesAndAchievements()
	{
		NewGame();
		Assert.True(Main.scene.PlayScenario("waitFader loading\ndefine FADED"));
		Run("wait 0.2");
		Assert.Contains("Loading...", Run("print"));
		Run("wait 5");
		Assert.True(Defined("FADED"));
		Assert.DoesNotContain("Loading...", Run("print"));
		// lockSave stops every save until unlockSave.
		File.Delete(Path.Combine(Saves, "states.xml"));
		Play("lockSave\nsaveScene");
		Assert.False(File.Exists(Path.Combine(Saves, "states.xml")));
		Play("unlockSave\nunlockingAchievement WelcomeBack\nsaveScene");
		string saved = File.ReadAllText(Path.Combine(Saves, "states.xml"));
		Assert.Contains("<name>WelcomeBack</name>\n      <idAchievement>ACHIEVEMENT_ID_01</idAchievement>\n      <steps>1</steps>\n      <currentStep>1</currentStep>", saved);
		// loadScene: the fader, then the script ends and its post-action saves and loads the location.
		Play("loadScene Location02\ndefine NEVER", 3);
		Assert.Equal("Location02", Main.scene.GetLocationName());
		Assert.False(Defined("NEVER"));
		Assert.Contains("<sceneName>Location01</sceneName>", File.ReadAllText(Path.Combine(Saves, "states.xml")));
		// mainMenu unloads the game and keeps the save; unloadScene also wipes it.
		Play("mainMenu", 1);
		Assert.Null(Main.scene);
		Assert.Contains("MainMenu", Run("print"));
		Assert.Contains("ContinueGame", Run("print"));
		// The click at 640,410 is expected to hit ContinueGame, which restores Location02 from the
		// kept save.
		Run("click 640 410", "wait 3");
		Assert.Equal("Location02", Main.scene.GetLocationName());
		Play("unloadScene", 1);
		Assert.Null(Main.scene);
		// unloadScene wipes the save, so continuing is no longer offered.
		Assert.False(Main.instance.CanContinueGame());
		Assert.Equal("", Errors.ToString());
	}
}
