using System.Linq;
using System.Xml.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AchievementTests : GameTest
{
	// A new game registers the achievements; Steam's stand-in answers as configured by the test.
	void NewGame(bool steam)
	{
		SteamUserStats.AchievementsSet.Clear();
		SteamUserStats.Stats.Clear();
		SteamUserStats.StoreCount = 0;
		SteamManager.Initialized = steam;
		Boot();
		Run("wait 4", "click 640 468", "wait 5");
	}

	int SavedStep(string name)
	{
		XDocument states = XDocument.Load(System.IO.Path.Combine(Saves, "states.xml"));
		// Single throws when the name is missing or repeated in the save, which fails the test.
		return (int)states.Descendants("AchievementGame").Single(a => (string)a.Element("name") == name).Element("currentStep");
	}

	[Fact]
	public void UnlockingReportsToSteamAndCountsInTheSave()
	{
		try {
			NewGame(true);
			Main.scene.PlayScenario("unlockingAchievement Jump\nunlockingAchievement ScientificInterest\nunlockingAchievement ScientificInterest\nsaveScene");
			Run("wait 0.5");
			Assert.Equal(new[] { "ACHIEVEMENT_ID_15" }, SteamUserStats.AchievementsSet);
			// Jump was set as an achievement, while ScientificInterest went in as a stat: two
			// unlocks give 2.
			Assert.Equal(2, SteamUserStats.Stats["ACHIEVEMENT_ID_10"]);
			// One store per unlock: Jump once plus ScientificInterest twice gives 3.
			Assert.Equal(3, SteamUserStats.StoreCount);
			Assert.Equal(1, SavedStep("Jump"));
			Assert.Equal(2, SavedStep("ScientificInterest"));
			Assert.Equal("", Errors.ToString());
		} finally {
			// The flag is static, so it is reset even when an assert fails.
			SteamManager.Initialized = false;
		}
	}

	[Fact]
	public void StepsStopAtTheirCountAndReachSteamOnlyWhenItIsThere()
	{
		try {
			NewGame(false);
			Main.instance.Authorization();
			Main.instance.AchievementsUI();
			Assert.False(Main.instance.isAuthorization());
			// Without Steam the step is only counted.
			Main.scene.PlayScenario("unlockingAchievement IAmLocked");
			Run("wait 0.2");
			// The first IAmLocked step was counted with Steam off, so no stat was written.
			Assert.Empty(SteamUserStats.Stats);
			SteamManager.Initialized = true;
			// IAmLocked has 5 steps: the sixth unlock changes nothing; unknown names are ignored.
			Main.scene.PlayScenario(string.Concat(Enumerable.Repeat("unlockingAchievement IAmLocked\n", 5)) + "unlockingAchievement Nobody\nsaveScene");
			Run("wait 0.2");
			Assert.Equal(5, SteamUserStats.Stats["ACHIEVEMENT_ID_27"]);
			// Steps 2 to 5 store once each, giving 4; the sixth unlock and the unknown name store
			// nothing. The stat still carries the step counted offline, so it reads 5.
			Assert.Equal(4, SteamUserStats.StoreCount);
			Assert.Equal(5, SavedStep("IAmLocked"));
			Assert.Equal("", Errors.ToString());
		} finally {
			SteamManager.Initialized = false;
		}
	}

	[Fact]
	public void ToastSlidesInCountsAndGoes()
	{
		// Another panel's part of the same name is left alone.
		Text other = new GameObject("Text").AddComponent<Text>();
		// The stray Text named Text sits outside the panel, so the panel must look its parts up
		// under its own transform.
		GameObject panel = new GameObject("Panel");
		panel.AddComponent<RectTransform>().localPosition = new Vector3(0, 20, 0);
		foreach (string name in new[] { "BG", "circle", "cup" })
			Part(name, panel).AddComponent<Image>().color = new Color(1, 1, 1, name == "cup" ? 0 : 1);
		foreach (string name in new[] { "Text", "achievementUnlocked", "percent" })
			Part(name, panel).AddComponent<Text>();
		panel.AddComponent<AchievementPanel>().Init("Jump", 100);
		Run("wait 1.8");
		Assert.Equal("Jump", panel.transform.Find("Text").GetComponent<Text>().text);
		Assert.Equal("", other.text);
		// The panel starts at y 20 and has slid down to 0 or below after 1.8 s.
		Assert.True(panel.transform.localPosition.y <= 0);
		Run("wait 3.2");
		Assert.Equal("100%", GameObject.Find("percent").GetComponent<Text>().text);
		Assert.Equal(1f, GameObject.Find("circle").GetComponent<Image>().fillAmount);
		Run("wait 2");
		Assert.Equal("", GameObject.Find("percent").GetComponent<Text>().text);
		Assert.True(GameObject.Find("cup").GetComponent<Image>().color.a > 0.5f);
		Run("wait 5");
		// After 1.8 + 3.2 + 2 + 5 = 12 s, the panel has removed its own object.
		Assert.Null(GameObject.Find("Panel"));
		Assert.Equal("", Errors.ToString());
	}

	static GameObject Part(string name, GameObject panel)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(panel.transform);
		return go;
	}
}
