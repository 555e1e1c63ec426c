using System.Linq;
using UnityEngine;
using Xunit;

// Starts a new game as the player does, then goes to Location12 (tests/data: music, effects, heroes and animated
// objects) as the map does.
public abstract class Location12Test : GameTest
{
	protected void Enter()
	{
		Boot();
		Run("wait 4", "click 640 468", "wait 5");
		Main.instance.LoadLocation("Location12");
		Run("wait 0.2");
	}

	protected static AudioSource Source(string name, string clip)
	{
		return Object.FindObjectsOfType<AudioSource>().FirstOrDefault(a => a.gameObject.name == name && a.clip != null && a.clip.name == clip);
	}

	protected static string Drawn() { return string.Join("|", GUI.Drawn); }

	protected string Problems() { return string.Join("\n", Errors.ToString().Split('\n').Where(l => !l.StartsWith("Warning:"))).Trim(); }
}

public class AudioTests : Location12Test
{
	[Fact]
	public void MusicAndEffectsPlayAtTheirVolumes()
	{
		Enter();
		// The location's music and effects on main's own sources; music at factor 1 x setting 0.5 x 0.4.
		Assert.True(Source("main", "music").isPlaying);
		Assert.Equal(0.2f, Source("main", "music").volume, 3);
		Assert.True(Source("main", "wind").isPlaying);

		Main.scene.PlayScenario("loadMusic 7\nsetMusicVolume 50\nwaitAudio knock");
		Run("wait 0.2");
		AudioSource music = Source("Music", "7");
		Assert.True(music.isPlaying);
		Assert.Equal(0.5f, music.volume, 3);
		Assert.Equal(7, Main.instance.MusicGet());
		// Scene.ScenarioClips' knock on the audio object, at 0.8 x the music setting; the script waits its 0.5 s.
		Assert.True(Source("audio", "knock").isPlaying);
		Assert.Equal(0.4f, Source("audio", "knock").volume, 3);
		Assert.True(Main.scene.IsPlayScenario());
		Run("wait 0.5");
		Assert.False(Main.scene.IsPlayScenario());

		// Audio.clips when the scene has no such clip; an unknown one stops the sound and plays nothing.
		Object.FindObjectOfType<Audio>().clips = new[] { Source("main", "wind").clip };
		Main.scene.PlayScenario("audio wind");
		Run("wait 0.1");
		Assert.True(Source("audio", "wind").isPlaying);
		Main.scene.PlayScenario("audio nothing");
		Run("wait 0.1");
		Assert.False(Object.FindObjectOfType<Audio>().GetComponent<AudioSource>().isPlaying);

		// Settings reach every source: music, the audio object, and (through EffectAudio) the scene's objects.
		Main.instance.SettingsSetMusicVolume(1f);
		Main.instance.SettingsSetEfxVolume(0.25f);
		Run("wait 0.1");
		Assert.Equal(0.4f, Source("main", "music").volume, 3);
		Assert.Equal(0.4f, GameObject.Find("main/Music").GetComponent<AudioSource>().volume, 3);
		Assert.Equal(0.8f, Object.FindObjectOfType<Audio>().GetComponent<AudioSource>().volume, 3);
		Assert.Equal(0.25f, GameObject.Find("cut").GetComponent<AudioSource>().volume, 3);
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void SpeechShowsSubtitlesAndTalks()
	{
		Enter();
		Speak speak = Object.FindObjectOfType<Speak>();
		Main.scene.PlayScenario("turn petka F\nwaitSpeak petka 1001");
		Run("wait 0.3");
		Assert.Contains("Label: Petka: Hello, Vasily Ivanovich!", Drawn());
		AudioSource voice = speak.GetComponent<AudioSource>();
		Assert.Equal("1001", voice.clip.name);
		Assert.True(voice.isPlaying);
		Assert.Equal("EchoMax", voice.outputAudioMixerGroup.name);
		// 1001 is loud: the talking frames (S_F1, S_F2) run; the silent CUT_LIPS keeps its frame (AnimationTests).
		AnimatorStateInfo state = GameObject.Find("petka/model").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
		Assert.True(state.IsName("S_F1") || state.IsName("S_F2"));
		// A click skips the line.
		Run("click 100 300", "wait 0.1");
		Assert.DoesNotContain("Label:", Drawn());
		Assert.False(voice.isPlaying);
		Assert.False(Main.scene.IsPlayScenario());

		// Without a clip the line lasts 0.08 s a character of "Vasily Ivanovich: Where is the machine gun?" (43).
		Main.scene.PlayScenario("waitSpeak vasly 1002");
		Run("wait 3.2");
		Assert.Contains("Label: Vasily Ivanovich: Where is the machine gun?", Drawn());
		Main.instance.SettingsSetSubtitles(false);
		Run("wait 0.1");
		Assert.DoesNotContain("Label:", Drawn());
		Run("wait 0.3");
		Assert.False(Main.scene.IsPlayScenario());

		// A speaker without a voice source times the line by its subtitle.
		Object.Destroy(voice);
		Run("wait 0.1");
		speak.Initialize();
		Main.instance.SettingsSetSubtitles(true);
		Main.scene.PlayScenario("waitSpeak vasly 1002");
		Run("wait 3.2");
		Assert.Contains("Label: Vasily Ivanovich: Where is the machine gun?", Drawn());
		Assert.True(Main.scene.IsPlayScenario());
		Run("wait 0.4");
		Assert.False(Main.scene.IsPlayScenario());
		Assert.Equal("", Problems());
	}

	[Fact]
	public void LongSubtitlesArePagedByTime()
	{
		Boot();
		Run("wait 4");
		// 1003 is word01..word57 (398 characters): three pages of about 170 characters widened to whole words,
		// each shown for a third of the length less 8 %.
		Main.subtitles.Set(0, 1003, 3f);
		Run("wait 0.5");
		Assert.Equal("Label: " + Words(1, 25), GUI.Drawn.Last());
		Run("wait 1");
		Assert.Equal("Label:  " + Words(26, 49), GUI.Drawn.Last());
		Run("wait 1.2");
		Assert.Equal("Label:  " + Words(50, 57), GUI.Drawn.Last());
		Run("wait 1");
		Assert.Equal("Label:  " + Words(50, 57), GUI.Drawn.Last());
		// Up to 340 characters the text is shown whole.
		Main.subtitles.Set("petka".GetHashPositive(), 1001, 0f);
		Run("wait 0.1");
		Assert.Equal("Label: Petka: Hello, Vasily Ivanovich!", GUI.Drawn.Last());
		// With no length the first page is shown.
		Main.subtitles.Set(0, 1003);
		Run("wait 0.1");
		Assert.Equal("Label: " + Words(1, 25), GUI.Drawn.Last());
		// The first page ends one character before word22's last letter, which a space follows: the word stays whole.
		Main.subtitles.Set("vasly".GetHashPositive(), 1003, 3f);
		Run("wait 0.5");
		Assert.Equal("Label: Vasily Ivanovich: " + Words(1, 22), GUI.Drawn.Last());
		Run("wait 1");
		Assert.StartsWith("Label:  " + Words(23, 46), GUI.Drawn.Last());
	}

	static string Words(int first, int last)
	{
		return string.Join(" ", Enumerable.Range(first, last - first + 1).Select(i => "word" + i.ToString("00")));
	}
}
