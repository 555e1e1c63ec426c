using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

// The front end as a player clicks through it from the start: boot, main menu, video, fader, settings, credits and
// the small menus (points: LoadGame (640,180); ControlMenu Classic (496,360), Back (640,108); videoPanel Skip
// (1108,58); RateUs ImReadyNow (640,396), Later (640,324), NoThanks (640,252)).
public class MenuTests : GameTest
{
	static bool Shown(string path) { return null != GameObject.Find("/ui/" + path); }

	static int Id(string s) { return Utils.GetHashPositive(s); }

	string SaveFile(string name) { return Path.Combine(Saves, name); }

	// A save of Location01 that can be continued, the heroes at (1,-4) and (2,-4).
	void WriteSave(string name)
	{
		Directory.CreateDirectory(Saves);
		File.WriteAllText(SaveFile(name), "<StatesState><timeStamp>2024/01/02 03:04:05</timeStamp><currentSceneId>" + Id("Location01") +
			"</currentSceneId><globalValue/><sceneStates><StatesSceneState><sceneName>Location01</sceneName><completelyStored>true</completelyStored>" +
			"<xy><float>1</float><float>-4</float><float>2</float><float>-4</float></xy></StatesSceneState></sceneStates><skins/></StatesState>");
	}

	// Boots and skips the logo with a click: the main menu.
	void BootToMenu()
	{
		Boot();
		Run("click 640 360");
	}

	// The same with the host's option for the mobile scene.
	void BootMobileToMenu()
	{
		Host.Start(new[] { "--mobile", Resources, Saves });
		Run("click 640 360");
	}

	// From the main menu with no save: New game, the intro skipped, Location01 entered.
	void NewGame()
	{
		Run("click 640 468", "click 640 360", "wait 1.5");
	}

	// A new run of the program on the same save folder.
	void Restart()
	{
		Reset();
		BootToMenu();
	}

	[Fact]
	public void BootPlaysTheLogoThenShowsTheMainMenuWithContinueGrayed()
	{
		Boot();
		Assert.Contains("skip \"Skip\"", Run("wait 0.1", "print"));
		Assert.False(Shown("MainMenu"));
		Run("wait 3.2");
		Assert.False(Shown("Video"));
		Assert.True(Shown("MainMenu/MAIN/continueGameGrayed"));
		Assert.False(Shown("MainMenu/MAIN/ContinueGame"));
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void ClickOnSettingsOpensTheSettingsMenu()
	{
		BootToMenu();
		Run("click 640 353");
		Assert.True(Shown("MainMenu/SettingsMenu"));
		Assert.False(Shown("MainMenu/MAIN"));
	}

	// Modal controls hide what lies before them; hidden controls take no tap.
	[Fact]
	public void TapsGoToTheTopmostVisibleControl()
	{
		BootToMenu();
		Run("click 640 410", "wait 1");
		Assert.False(Shown("fader"));
		Run("click 640 295", "click 640 468", "wait 0.5");
		Assert.True(Shown("Credits/screen3"));
		Assert.False(Shown("Video"));
		Assert.True(Shown("MainMenu/MAIN"));
	}

	[Fact]
	public void MainMenuContinuesTheSavedGameThroughTheFader()
	{
		WriteSave("states.xml");
		Boot();
		Run("wait 3.2");
		Assert.True(Shown("MainMenu/MAIN/ContinueGame"));
		Assert.False(Shown("MainMenu/MAIN/continueGameGrayed"));
		Assert.True(Shown("MainMenu/LOGO/ENG"));
		Assert.False(Shown("MainMenu/LOGO/RUS"));
		Transform background = GameObject.Find("/ui/MainMenu/background").transform, moon = GameObject.Find("/ui/MainMenu/moon").transform;
		float x = background.localPosition.x, scale = moon.localScale.x;
		Run("click 640 410", "wait 0.2");
		Assert.NotEqual(x, background.localPosition.x);
		Assert.NotEqual(scale, moon.localScale.x);
		Assert.Contains("Text \"Loading...\"", Run("print"));
		Assert.Null(Main.scene);
		Run("wait 0.8");
		Assert.Equal("Location01", Main.instance.GetCurrentLocationName());
		Assert.NotNull(GameObject.Find("/Location01"));
		Assert.False(Shown("MainMenu"));
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void QuitGameEndsTheRun()
	{
		BootToMenu();
		Assert.False(Host.Execute("click 640 238", TextWriter.Null));
	}

	[Fact]
	public void NewGamePlaysTheIntroThenStartsInLocation01()
	{
		BootToMenu();
		Run("click 640 468");
		Assert.False(Shown("MainMenu"));
		Assert.True(Shown("Video/skip"));
		Assert.Contains("<interfaceType>1</interfaceType>", File.ReadAllText(SaveFile("settings.xml")));
		Run("wait 3.1");
		Assert.Contains("Text \"Loading...\"", Run("print"));
		Run("wait 1");
		Assert.False(Shown("Video"));
		Assert.Equal("Location01", Main.instance.GetCurrentLocationName());
		Assert.NotNull(GameObject.Find("/Location01/Things/petka"));
		string states = File.ReadAllText(SaveFile("states.xml"));
		Assert.Contains("<currentSceneId>0</currentSceneId>", states);
		Assert.Equal("SoberAlaska", Main.instance.GetAchievementName(Id("SoberAlaska")));
		Assert.Equal("", Errors.ToString());
	}

	// The logo skipped with a click leads to the main menu; a video with nothing after it shows its subtitles and hides.
	[Fact]
	public void VideosShowSubtitlesAndEndOrSkipToWhatFollows()
	{
		Boot();
		Run("wait 0.5", "click 640 360");
		Assert.True(Shown("MainMenu/MAIN"));
		Assert.False(Shown("Video"));
		Main.ui.ShowVideo("INTRO");
		Assert.Contains("gui Label: The Civil War.", Run("wait 0.5", "print"));
		Assert.Contains("gui Label: Somewhere near Lbishchensk...", Run("wait 1.5", "print"));
		string end = Run("wait 1.2", "print");
		Assert.False(Shown("Video"));
		Assert.DoesNotContain("gui Label", end);
		Assert.True(Shown("MainMenu/MAIN"));
		// A video that leads to Continue continues the game through the fader.
		Main.ui.ShowVideo("INTRO", "Continue");
		Run("wait 3.2", "wait 2");
		Assert.False(Shown("Video"));
		Assert.Equal("Location01", Main.instance.GetCurrentLocationName());
		Assert.Equal("", Errors.ToString());
	}

	// The background is picked by label (else the default), the tag is posted once the fade-in is done, Remove drops it.
	[Fact]
	public void FaderPostsItsEventWhenFadedInUnlessRemoved()
	{
		BootToMenu();
		Assert.Equal(0.5f, Main.ui.SetFader(Id("nothing"), "faderContinueGame"), 3);
		Run("wait 0.2");
		Main.ui.RemoveFader();
		Run("wait 1");
		Assert.False(Shown("fader"));
		Assert.Null(Main.scene);
		Assert.Equal(1.5f, Main.ui.SetFader(Id("loading"), "faderContinueGame"), 3);
		Assert.Contains("Text \"Loading...\"", Run("wait 0.3", "print"));
		Assert.Null(Main.scene);
		Run("wait 0.7");
		Assert.Equal("Location01", Main.instance.GetCurrentLocationName());
	}

	[Fact]
	public void SettingsMenuChangesTheSettingsAndWritesThemWhenItHides()
	{
		BootToMenu();
		Run("click 640 353");
		Assert.True(Shown("MainMenu/SettingsMenu/ContinueGameDisabled"));
		Assert.True(Shown("MainMenu/SettingsMenu/SaveGameDisabled"));
		Assert.False(Shown("MainMenu/SettingsMenu/SaveGame"));
		// Sign-in (on the Social stand-in, which answers false) swaps in the achievements list and the log-out.
		TextWriter stdout = System.Console.Out;
		StringWriter log = new StringWriter();
		System.Console.SetOut(log);
		try {
			Run("click 424 252", "click 424 180");
		} finally {
			System.Console.SetOut(stdout);
		}
		Assert.Contains("Authenticate: False", log.ToString());
		Assert.Contains("Social: achievements UI", log.ToString());
		Assert.False(Shown("MainMenu/SettingsMenu/GooglePlayIn"));
		Run("click 424 252");
		Assert.True(Shown("MainMenu/SettingsMenu/GooglePlayIn"));
		Assert.True(Shown("MainMenu/SettingsMenu/GooglePlayAch"));
		Assert.False(Shown("MainMenu/SettingsMenu/GooglePlayAchActiv"));
		// the defaults: volume 1, music and effects 0.5, voices 1 (sex 0)
		float[] defaults = { 1, 0.5f, 1, 0.5f };
		string[] sliders = { "X/VolumeSlider", "X1/MusicVolumeSlider", "X2/SexVolumeSlider", "X3/EfxVolumeSlider" };
		for (int i = 0; i < 4; i++)
			Assert.Equal(defaults[i], GameObject.Find("/ui/MainMenu/SettingsMenu/" + sliders[i]).GetComponent<UISlider>().GetValue(), 3);
		Run("click 856 612", "click 856 540", "click 856 396", "click 856 468");
		Assert.True(Shown("MainMenu/SettingsMenu/SubtitlesDisable"));
		Assert.True(Shown("InterfeceLeft"));
		string ru = Run("print");
		Assert.Contains("SubtitlesBack \"Субтитры\"", ru);
		Assert.True(Shown("MainMenu/LOGO/RUS"));
		Run("click 820 324", "press 820 252", "move 892 252");
		Assert.Equal(0.75f, Main.instance.SettingsGetMusicVolume(), 3);
		Run("release 892 252", "click 856 180", "click 820 108", "click 424 396");
		Assert.False(Shown("MainMenu/SettingsMenu"));
		Assert.True(Shown("MainMenu/MAIN"));
		Main.Settings s;
		using (FileStream f = File.OpenRead(SaveFile("settings.xml")))
			s = (Main.Settings)new XmlSerializer(typeof(Main.Settings)).Deserialize(f);
		Assert.Equal(0.25f, s.volume, 3);
		Assert.Equal(0.25f, s.musicVolume, 3);
		Assert.Equal(0.5f, s.sex, 3);
		Assert.Equal(0.75f, s.efxVolume, 3);
		Assert.False(s.subtitles);
		Assert.True(s.hintsActiveObject);
		Assert.Equal(Main.Lang.RU, s.language);
		Assert.Equal((int)UIInterfaceType.oldschool, s.interfaceType);
		Restart();
		Assert.Equal(Main.Lang.RU, Main.instance.SettingsGetLanguage());
		Assert.False(Main.instance.SettingsGetSubtitles());
		Assert.Equal(UIInterfaceType.oldschool, Main.instance.SettingsGetInterface());
		Assert.Equal(0.75f, Main.instance.SettingsGetMusicVolume(), 3);
		Assert.Contains("NewGame \"Новая игра\"", Run("wait 0.1", "print"));
		Assert.Equal("", Errors.ToString());
	}

	// In a game: Continue goes back to it; Quit game exports the location, writes states.xml and shows the main menu.
	[Fact]
	public void SettingsInAGameContinueOrQuitToTheMainMenu()
	{
		BootToMenu();
		NewGame();
		Run("rclick 640 600", "click 1072 166");
		Assert.True(Shown("MainMenu/SettingsMenu/ContinueGame"));
		Assert.True(Shown("MainMenu/SettingsMenu/SaveGame"));
		Run("click 424 612");
		Assert.False(Shown("MainMenu"));
		Assert.NotNull(Main.scene);
		Run("rclick 640 600", "click 1072 166", "click 424 396", "wait 0.1");
		Assert.Null(Main.scene);
		Assert.Null(GameObject.Find("/Location01"));
		Assert.True(Shown("MainMenu/MAIN"));
		Assert.Contains("<sceneName>Location01</sceneName>", File.ReadAllText(SaveFile("states.xml")));
		Assert.True(Shown("MainMenu/MAIN/ContinueGame"));
		// A new game after it runs no end script of the game left.
		Run("click 640 468", "click 554 324", "click 640 360", "wait 1.5");
		Assert.Equal("Location01", Main.instance.GetCurrentLocationName());
		Assert.False(Main.instance.VariablesFind(Id("L01_LEFT")));
		Assert.Equal("", Errors.ToString());
	}

	// Saved from the game with its thumbnail, saved again over its backup, then loaded back from the settings.
	[Fact]
	public void SaveMenuSavesToASlotWithItsThumbnailAndBackup()
	{
		BootToMenu();
		NewGame();
		Main.instance.StoreScreenshot();
		Run("wait 0.1", "rclick 640 600", "click 1072 166", "click 424 540");
		string slots = Run("print");
		Assert.Contains("Slot0 \"1. " + System.DateTime.Now.Year, slots);
		Assert.Contains("(Autosave)", slots);
		Assert.Contains("Slot2 \"3. Empty\"", slots);
		Run("click 640 540");
		Assert.True(Shown("MainMenu/SaveLoadMenu"));
		Run("click 640 396");
		Assert.False(Shown("MainMenu"));
		Assert.Contains("<sceneName>Location01</sceneName>", File.ReadAllText(SaveFile("statesC.xml")));
		byte[] png = File.ReadAllBytes(SaveFile("shot2.png"));
		Assert.Equal(340, png[18] * 256 + png[19]);
		Assert.Equal(190, png[22] * 256 + png[23]);
		Run("rclick 640 600", "click 1072 166", "click 424 540");
		Assert.Contains("Slot2 \"3. " + System.DateTime.Now.Year, Run("print"));
		Run("click 640 396");
		Assert.True(File.Exists(SaveFile("statesC.xml.1")));
		Run("rclick 640 600", "click 1072 166", "click 424 468", "click 640 396", "wait 1");
		Assert.False(Shown("MainMenu"));
		Assert.Equal(File.ReadAllText(SaveFile("statesC.xml")), File.ReadAllText(SaveFile("states.xml")));
		Assert.Equal(png, File.ReadAllBytes(SaveFile("shot0.png")));
		Assert.Equal("", Errors.ToString());
	}

	// From the main menu, a slot saved without a thumbnail: the heroes stand where the save has them.
	[Fact]
	public void LoadMenuLoadsASlotThroughTheFaderAndMakesItTheAutosave()
	{
		WriteSave("statesB.xml");
		File.WriteAllText(SaveFile("shot0.png"), "png");
		BootToMenu();
		Run("click 640 180");
		Assert.True(Shown("MainMenu/SaveLoadMenu/LoadText"));
		string slots = Run("print");
		Assert.Contains("Slot1 \"2. 2024/01/02 03:04:05\"", slots);
		Assert.Contains("Slot3 \"4. Empty\"", slots);
		// An empty slot takes the tap and does nothing: the main menu's Quit lies under "5. Empty".
		Assert.True(Host.Execute("click 640 252", TextWriter.Null));
		Assert.True(Shown("MainMenu/SaveLoadMenu"));
		Run("click 640 468", "wait 1");
		Assert.False(Shown("MainMenu"));
		Assert.Equal("Location01", Main.instance.GetCurrentLocationName());
		Assert.Equal(new Vector2(1, -4), (Vector2)GameObject.Find("/Location01/Things/petka").transform.position);
		Assert.Equal(new Vector2(2, -4), (Vector2)GameObject.Find("/Location01/Things/vasly").transform.position);
		Assert.Equal(File.ReadAllText(SaveFile("statesB.xml")), File.ReadAllText(SaveFile("states.xml")));
		Assert.False(File.Exists(SaveFile("shot0.png")));
		Assert.Equal("", Errors.ToString());
	}

	// Slot n is states + "ABCDEF"[n] (slot 0: states.xml); each save keeps 8 older copies, .1 the newest.
	[Fact]
	public void SlotFilesAndTheirBackups()
	{
		BootToMenu();
		for (int i = 0; i < 10; i++)
			Main.instance.StatesSave(1);
		Main.instance.StatesSave(5);
		Assert.True(File.Exists(SaveFile("statesB.xml")));
		Assert.True(File.Exists(SaveFile("statesF.xml")));
		Assert.False(File.Exists(SaveFile("statesA.xml")));
		for (int i = 1; i <= 8; i++)
			Assert.True(File.Exists(SaveFile("statesB.xml." + i)));
		Assert.False(File.Exists(SaveFile("statesB.xml.9")));
		Assert.False(File.Exists(SaveFile("statesF.xml.1")));
		Assert.True(Main.instance.StatesCanLoad(1));
		Assert.False(Main.instance.StatesCanLoad(2));
		Assert.Null(Main.instance.StatesLoadTimeStamp(2));
	}

	// What a game holds comes back from its slot: flags, values, inventory, hints, achievements and the location.
	[Fact]
	public void SavedStateLoadsBack()
	{
		BootToMenu();
		NewGame();
		Main.instance.VariablesAdd(Id("FLAG"));
		Main.instance.ValueAdd(Id("COUNT"), 7);
		Main.instance.InventoryAdd(Id("iKey"), 0);
		Main.instance.HintsClose(Id("HINT_1"));
		Assert.True(Main.instance.StatesExportScene() && Main.instance.StatesSave(3));
		Main.instance.InvalidateGame();
		Assert.False(Main.instance.VariablesFind(Id("FLAG")));
		Main.instance.LoadGame(3);
		Assert.True(Main.instance.VariablesFind(Id("FLAG")));
		Assert.True(Main.instance.ValuesFind(Id("COUNT"), 7));
		Assert.NotNull(Main.instance.InventoryFind(Id("iKey"), 0));
		Assert.Equal("Look into the suitcase.", Main.instance.HintsRead());
		Assert.Equal("Victory", Main.instance.GetAchievementName(Id("Victory")));
		Assert.Equal("Location01", Main.instance.GetCurrentLocationName());
		Assert.Equal("", Errors.ToString());
	}

	// From the main menu the quit page is skipped; a tap turns a page; the credits hide after the last one.
	[Fact]
	public void CreditsTurnPagesAndHideAfterTheLast()
	{
		BootToMenu();
		Run("click 640 295", "wait 0.1");
		Assert.True(Shown("Credits/screen2/ENG"));
		Assert.False(Shown("Credits/screen2/RUS"));
		Assert.False(Shown("Credits/screen1"));
		Run("click 640 360", "wait 0.1");
		Assert.True(Shown("Credits/screen3"));
		Assert.False(Shown("Credits/screen2"));
		Run("wait 2.2");
		Assert.False(Shown("Credits"));
		Assert.True(Shown("MainMenu/MAIN"));
	}

	[Fact]
	public void WaitCreditsShowsEveryPageUntilTheCreditsHide()
	{
		BootToMenu();
		NewGame();
		Main.scene.PlayScenario("waitCredits");
		Run("wait 0.1");
		Assert.True(Shown("Credits/screen1"));
		Run("click 640 360", "click 640 360", "wait 0.1");
		Assert.True(Shown("Credits/screen3"));
		Assert.True(Main.scene.IsPlayScenario());
		Run("click 640 360", "wait 0.2");
		Assert.False(Shown("Credits"));
		Assert.False(Main.scene.IsPlayScenario());
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void SureMenuAsksBeforeANewGameOverwritesTheSave()
	{
		WriteSave("states.xml");
		BootToMenu();
		Run("click 640 468");
		Assert.True(Shown("MainMenu/sureMenu"));
		Assert.False(Shown("MainMenu/MAIN"));
		Run("click 726 324");
		Assert.False(Shown("MainMenu/sureMenu"));
		Assert.True(Shown("MainMenu/MAIN"));
		Run("click 640 468", "click 554 324");
		Assert.False(Shown("MainMenu"));
		Assert.True(Shown("Video"));
		Run("click 640 360", "wait 1.5");
		Assert.Equal("Location01", Main.instance.GetCurrentLocationName());
		Assert.DoesNotContain("Location01", File.ReadAllText(SaveFile("states.xml")));
	}

	[Fact]
	public void PadMenuGoesBackToTheSettings()
	{
		BootToMenu();
		Run("click 640 353", "click 424 324");
		Assert.True(Shown("MainMenu/PadMenu"));
		Assert.False(Shown("MainMenu/SettingsMenu"));
		Run("click 640 108");
		Assert.False(Shown("MainMenu/PadMenu"));
		Assert.True(Shown("MainMenu/SettingsMenu"));
	}

	[Fact]
	public void IntroMenuGivesWayToTheMainMenuAfterFourSecondsOrATap()
	{
		BootToMenu();
		Main.ui.ShowIntroMenu();
		Run("wait 3.5");
		Assert.True(Shown("IntroMenu"));
		Run("wait 0.7");
		Assert.False(Shown("IntroMenu"));
		Assert.True(Shown("MainMenu/MAIN"));
		Main.ui.ShowIntroMenu();
		Run("click 640 468");
		Assert.False(Shown("IntroMenu"));
		Assert.True(Shown("MainMenu/MAIN"));
		Assert.False(Shown("Video"));
	}

	[Fact]
	public void InfoShowsItsTextUntilATap()
	{
		BootToMenu();
		NewGame();
		Main.ui.ShowInfo(Id("noHint"));
		Assert.Contains("gui Label: No more hints.", Run("wait 0.1", "print"));
		Run("click 640 600");
		Assert.False(Shown("Info"));
		Assert.DoesNotContain("No more hints.", Run("wait 0.1", "print"));
	}

	// Mobile: New game asks for the control scheme, which is saved; the intro panel plays until its Skip is tapped,
	// then a new game. With a save, New game asks first and its Yes goes the same way.
	[Fact]
	public void ControlMenuSavesTheSchemeAndTheVideoPanelStartsANewGame()
	{
		BootMobileToMenu();
		Run("click 640 468");
		Assert.True(Shown("MainMenu/ControlMenu"));
		Assert.False(Shown("Video"));
		Run("click 640 108");
		Assert.True(Shown("MainMenu/MAIN"));
		Assert.False(Shown("MainMenu/ControlMenu"));
		Run("click 640 468", "click 496 360", "wait 1");
		Assert.Contains("<interfaceType>0</interfaceType>", File.ReadAllText(SaveFile("settings.xml")));
		Assert.False(Shown("MainMenu"));
		Assert.True(Shown("videoPanel"));
		Assert.False(Shown("videoPanel/Skip"));
		Run("click 640 360");
		Assert.True(Shown("videoPanel/Skip"));
		Run("click 1108 58", "wait 1.5");
		Assert.False(Shown("videoPanel"));
		Assert.Equal("Location01", Main.instance.GetCurrentLocationName());
		Assert.True(File.Exists(SaveFile("states.xml")));
		Run("rclick 640 600", "click 1072 166", "click 424 396", "wait 0.1", "click 640 468", "click 554 324");
		Assert.True(Shown("MainMenu/ControlMenu"));
		Assert.False(Shown("Video"));
		Assert.Equal("", Errors.ToString());
	}

	// Mobile: Continue offers RateUs; Later only hides it, so it comes back on the next Continue; No thanks ends it.
	[Fact]
	public void RateUsShowsOnContinueOnMobileUntilAnswered()
	{
		WriteSave("states.xml");
		BootMobileToMenu();
		Run("click 640 410", "wait 1.5");
		Assert.Equal("Location01", Main.instance.GetCurrentLocationName());
		Assert.True(Shown("RateUs"));
		Run("click 640 324");
		Assert.False(Shown("RateUs"));
		Assert.Equal(0, PlayerPrefs.GetInt("Rate"));
		Run("rclick 640 600", "click 1072 166", "click 424 396", "wait 0.1", "click 640 410", "wait 1.5");
		Assert.True(Shown("RateUs"));
		Run("click 640 252");
		Assert.False(Shown("RateUs"));
		Assert.Equal(1, PlayerPrefs.GetInt("Rate"));
	}
}
