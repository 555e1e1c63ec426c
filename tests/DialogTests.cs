using System.IO;
using Xunit;

// The sailor's dialog (tests/data/Resources/Scenarios/Location01/dialogs.xml): "Who are you?" enables "Where is your
// ship?", "Goodbye." ends it. Lines stack up from the bottom: the last at y 50, the one above at y 80, then y 115.
public class DialogTests : ItemTest
{
	const string Who = "gui Label: — Who are you?", Ship = "gui Label: — Where is your ship?", Bye = "gui Label: — Goodbye.";

	void Talk() { Run("click 424 504", "wait 1", "click 424 554", "wait 1"); }

	[Fact]
	public void DialogOpensPlaysALineAndComesBack()
	{
		NewGame();
		Talk();
		string screen = Run("print");
		Assert.Contains(Who, screen);
		Assert.Contains(Bye, screen);
		Assert.DoesNotContain(Ship, screen);
		Assert.False(Main.instance.StatesCanStoreOrSave());

		screen = Run("click 640 80", "wait 1", "print");
		Assert.True(Defined("ASKED_WHO"));
		Assert.Contains(Ship, screen);
		Assert.Contains(Who, screen);

		screen = Run("click 640 50", "wait 1", "print");
		Assert.True(Defined("SAID_BYE"));
		Assert.DoesNotContain("Dialog", screen);
		Assert.True(Main.instance.StatesCanStoreOrSave());
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void EnabledLinesAreSavedAndRestored()
	{
		NewGame();
		Talk();
		Run("click 640 80", "wait 1", "click 640 50", "wait 1");
		Play("saveScene");
		Assert.Contains("<enableDialogs>", File.ReadAllText(Path.Combine(Saves, "states.xml")));

		Main.instance.LoadGame(0);
		Run("wait 1");
		Assert.Contains(Ship, Run("wait 1", "click 424 504", "wait 1", "click 424 554", "wait 1", "print"));
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void ToggledLinesDecideWhatADialogOffers()
	{
		NewGame();
		// A range of lines in file order; a dialog with none enabled does not open.
		Play("toggleDialogItem sailor SAILOR_WHO SAILOR_BYE 0\nrunDialog sailor\nrunDialog nobody");
		Assert.False(Main.scene.Dialogs().IsPlay());
		Assert.DoesNotContain("Dialog", Run("print"));
		// Last line 0: the first line alone.
		Play("toggleDialogItem sailor SAILOR_SHIP 0 1\nrunDialog sailor");
		string screen = Run("print");
		Assert.Contains(Ship, screen);
		Assert.DoesNotContain(Who, screen);
		Assert.DoesNotContain(Bye, screen);
		// A line that is not an exit leaves the dialog going.
		Assert.Contains(Ship, Run("click 640 50", "wait 1", "print"));
		Assert.True(Defined("ASKED_SHIP"));
		Assert.Equal("", Errors.ToString());
	}
}
