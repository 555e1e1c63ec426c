/*
 * Central game controller: a MonoBehaviour kept across scene loads that, on Awake, creates the
 * strings, subtitles, audio, speak, scenario and UI subsystems, loads user settings and the slot 0
 * save, and exposes the subsystems through static properties. One StatesState object holds all
 * progress and is written to and read from per-slot XML files in persistentDataPath. That progress
 * covers the current scene id, global flags and values, inventory, achievements, per-location
 * object records, hint bits and skins. Changing location goes through UnloadGame, which exports
 * the live scene into that state before destroying it, then LoadLocation, which instantiates a
 * prefab and runs OnLocationLoaded. Scene queries take a scene name: an empty name or the current
 * location acts on live objects, while any other name edits that location's stored five-int
 * records. Settings live in their own XML file and are applied to audio and interface when loaded.
 */
using UnityEngine;
using System.Text;
using System.IO;
using System.Xml.Serialization;

using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Steamworks;

[System.Serializable]
public class Main : MonoBehaviour
{
	/// <summary>
	/// User preferences serialized as a whole to settings.xml. musicVolume, efxVolume and sex hold
	/// the inverse of their slider values, since the getters return 1 minus the field.
	/// interfaceType holds a UIInterfaceType cast to int.
	/// </summary>
	[System.Serializable]
	public class Settings
	{
		public float volume;
		public float musicVolume;
		public float efxVolume;
		public bool subtitles;
		public Lang language;
		public int interfaceType;
		public bool hints;
		public bool hintsActiveObject;
		public float sex;
	};

	/// <summary>
	/// Saved record of one location, matched by sceneName. sceneObjects is a flat list of five-int
	/// records per object: id, visibility (1, 0 or -1), animation id or -1, then two ints that the
	/// state editors here initialize to 0 and -1. completelyStored is set only when the live scene
	/// was exported.
	/// </summary>
	[System.Serializable]
	public class StatesSceneState
	{
		public string sceneName;
		public bool completelyStored;
		public List<int> sceneObjects;
		public List<int> enableDialogs;
		public List<int> stopMult;
		public List<int> loopMult;
		public List<float> xy;
	};

	/// <summary>
	/// Achievement progress: steps is how many unlock calls complete it, currentStep counts those
	/// calls, and stepsSend counts successful reports from SendAndroid. The parameterless
	/// constructor lets XmlSerializer create instances.
	/// </summary>
	[System.Serializable]
	public class AchievementGame
	{
		public string name;
		public string idAchievement;
		public int steps;
		public int currentStep;
		public int stepsSend;

		public AchievementGame() { }

		public AchievementGame(string inName, string inIdAchievement, int inSteps)
		{
			name = inName;
			idAchievement = inIdAchievement;
			steps = inSteps;
		}
	};

	/// <summary>
	/// Entire game progress written to one slot file. inventoryObjects and inventoryID are parallel
	/// lists, so entry n of one belongs with entry n of the other. hints is a bit set with 32 hint
	/// indexes per uint, and currentSceneId is the positive hash of the location name.
	/// </summary>
	[System.Serializable]
	public class StatesState
	{
		public string timeStamp;
		public int currentSceneId;
		public List<int> globalVariables;
		public SerializableDictionary<int, int> globalValue;
		public List<int> inventoryObjects;
		public List<int> inventoryID;
		public List<AchievementGame> achievements;
		public List<StatesSceneState> sceneStates;
		public List<uint> hints;
		public SerializableDictionary<int, string> skins;
	};
	/// <summary>
	/// Width of one record in StatesSceneState.sceneObjects; every loop over that list advances by
	/// it.
	/// </summary>
	public enum Consts
	{
		numExportValues = 5
	};
	public enum Lang { RU, EN };

	bool test = false;
	bool authorization = false;
	private List<InventoryObject> objectTypes;
	private AudioSource sfxAudioSource;
	private AudioSource musicAudioSource;
	private AudioSource musicAudioSourceNew;
	/// <summary>
	/// Runtime music factor, kept in 0..1 by MusicSetVolume and multiplied with the settings slider
	/// in MusicApplyVolume; it is not saved.
	/// </summary>
	private float musicVolume = 1;
	// пользовательские настройки
	[SerializeField]
	Settings settings;
	const string settingsFileName = "settings";
	const string settingsFileExtension = ".xml";
	[SerializeField]
	public bool save = true;
	// игровые состояния
	const string fileName = "states";
	const string fileExtension = ".xml";
	/// <summary>
	/// Passed to Utils.BackupFile on every state save.
	/// </summary>
	const int maxFilesToBackup = 8;
	private string _storedEndScenario;
	StatesState state;

	public string storedEndScenario
	{
		get { return _storedEndScenario; }
		set { _storedEndScenario = value; }
	}
	[SerializeField]
	private bool mobileMode; 

	/// <summary>
	/// Copy of settings.language, refreshed by SettingsValidate and SettingsApplyLanguage;
	/// VariablesFind reads this copy.
	/// </summary>
	public Lang language;
	/// <summary>
	/// Set by LoadGame and cleared by StatesImportScene the first time it finds a stored location,
	/// so saved positions are restored once per load.
	/// </summary>
	public bool load = false;
	/// <summary>
	/// Static handles assigned in Awake after each subsystem is created, and null until then.
	/// sceneInterface is replaced on every location load and cleared by UnloadGame.
	/// </summary>
	static UIInterface uiInterface = null;
	static StringsInterface stringsInterface = null;
	static SubtitlesInterface subtitlesInterface = null;
	static SpeakInterface speakInterface = null;
	static AudioInterface audioInterface = null;
	static ScenarioInterface scenarioInterface = null;
	static Scene sceneInterface = null;
	static Main mainInterface = null;

	[SerializeField] 
	bool debugDraw = true;
	[SerializeField] 
	bool startScenarios = true;


	public bool GetDebugDraw() {
		return debugDraw;
	}

	
	public bool StartScenarios() {
		return startScenarios;
	}

	/// <summary>
	/// Returns false while no Main exists, so it can be queried before Awake.
	/// </summary>
	public static bool isMobile 
	{ 
		get 
		{ 
			if (null == instance)
				return false;
			return instance.mobileMode;
		} 
	}
	
	public static SceneInterface scene 
	{
		get
		{
			return sceneInterface; 
		}
	}
	
	public static UIInterface ui 
	{
		get
		{
			return uiInterface; 
		}
	}

	public static StringsInterface strings
	{
		get
		{
			return stringsInterface; 
		}
	}

	public static SubtitlesInterface subtitles
	{
		get
		{
			return subtitlesInterface; 
		}
	}

	public static SpeakInterface speak
	{
		get
		{
			return speakInterface; 
		}
	}
	
	public static AudioInterface audio
	{
		get
		{
			return audioInterface; 
		}
	}

	public static ScenarioInterface scenario
	{
		get
		{
			return scenarioInterface; 
		}
	}

	/// <summary>
	/// Uses the reference cached in Awake; before that it falls back to the GameObject named "main"
	/// and returns null when there is none.
	/// </summary>
	public static Main instance
	{
		get
		{
			if (null != mainInterface)
				return mainInterface;
			GameObject obj = GameObject.Find("main");
			if (null == obj)
				return null;
			return obj.GetComponent<Main>();
		}
	}

	/// <summary>
	/// Starts at 0, so the first Update always lays out the interface.
	/// </summary>
	private float lastScreenWidth;
	/// <summary>
	/// Set by UnloadGame and UnloadGameFalse from the location being left.
	/// </summary>
	private string previousLocationName;  
	private string currentLocationName;
	
	public string GetPreviousLocationName()
	{
		return previousLocationName;
	}

	/// <summary>
	/// Logs an error when a scenario or dialog is running, but unloads anyway.
	/// </summary>
	public void UnloadLocation()
	{
		if (scene != null)
		{
			if (scene.IsPlayScenario() || scene.Dialogs().IsPlay())
				Debug.LogError("LoadLocation on scenario/dialog active");
		}
		UnloadGame();
	}

	/// <summary>
	/// Loads the clip named after the hash from Resources/Sounds/MUSIC and plays it on the child
	/// Music source. Setting the clip already playing does nothing, so repeated calls don't restart
	/// the track. An unknown hash leaves the source with no clip.
	/// </summary>
	public void MusicSet(int hashMusic)
	{
		AudioClip clip = Resources.Load("Sounds/MUSIC/" + hashMusic) as AudioClip;
		if (clip != null)
		{
			if (music.musicAudioSource.clip != clip)
			{
				music.musicAudioSource.clip = clip;
				music.musicAudioSource.Play();
			}
		}
		else
		{
			music.musicAudioSource.clip = null;
		}
	}

	/// <summary>
	/// Turns the clip name back into the number MusicSet loaded it under: a clip named "12345"
	/// gives 12345, and no clip gives 0.
	/// </summary>
	public int MusicGet()
	{
		return music.musicAudioSource.clip == null ? 0 : Convert.ToInt32(music.musicAudioSource.clip.name);
	}

	/// <summary>
	/// The old scene is exported and destroyed first. The prefab Resources/Prefabs/&lt;name&gt; is
	/// then instantiated, renamed to name, and becomes the scene interface. A null or empty name
	/// only unloads.
	/// </summary>
	public void LoadLocation(string name)
	{
		if (scene != null)
		{
			if (scene.IsPlayScenario() || scene.Dialogs().IsPlay())
				Debug.LogError("LoadLocation on scenario/dialog active");
		}
		UnloadGame();
		if (!string.IsNullOrEmpty(name))
		{
			UnityEngine.Object prefab = Resources.Load("Prefabs/" + name);
			GameObject location = (GameObject)UnityEngine.Object.Instantiate(prefab);
			location.name = name;
			currentLocationName = name;
			sceneInterface = location.GetComponent<Scene>();
			// Comes after sceneInterface is set, since OnLocationLoaded reads it.
			OnLocationLoaded();
		}
	}

	public string GetCurrentLocationName()
	{
		return currentLocationName;
	}

	/// <summary>
	/// Only runs authentication; the achievement list is filled later by CreateAchievements.
	/// </summary>
	private void AchievementsInitialize() {
		Authorization ();
	}

	/// <summary>
	/// Registers 34 achievements in state.achievements. Most complete in one step, while
	/// ScientificInterest, RedRoom, Wonderland, Butthurt and IAmLocked need 4, 7, 5, 6 and 5 steps.
	/// Each call appends without checking for existing entries; NewGame calls it on a fresh state.
	/// </summary>
	public void CreateAchievements() {


		AddAchievement ("ACHIEVEMENT_ID_01", "WelcomeBack", 1);
		AddAchievement ("ACHIEVEMENT_ID_02", "Anomaly", 1);
		AddAchievement ("ACHIEVEMENT_ID_03", "DoubleForChapaya", 1);
		AddAchievement ("ACHIEVEMENT_ID_04", "Homesickness", 1);
		AddAchievement ("ACHIEVEMENT_ID_05", "Rastafari", 1);
		AddAchievement ("ACHIEVEMENT_ID_06", "Jackpot", 1);
		AddAchievement ("ACHIEVEMENT_ID_07", "MerryChristmas", 1);
		AddAchievement ("ACHIEVEMENT_ID_08", "Daring", 1);
		AddAchievement ("ACHIEVEMENT_ID_09", "Rhymer", 1);
		AddAchievement ("ACHIEVEMENT_ID_10", "ScientificInterest", 4);
		AddAchievement ("ACHIEVEMENT_ID_11", "RedRoom", 7);
		AddAchievement ("ACHIEVEMENT_ID_12", "FamiliarLandscape", 1);
		AddAchievement ("ACHIEVEMENT_ID_13", "HonestVictory", 1);
		AddAchievement ("ACHIEVEMENT_ID_14", "StripOfDeath", 1);
		AddAchievement ("ACHIEVEMENT_ID_15", "Jump", 1);
		AddAchievement ("ACHIEVEMENT_ID_16", "HuntingForMonkeys", 1);
		AddAchievement ("ACHIEVEMENT_ID_17", "ToTheOtherShore", 1);
		AddAchievement ("ACHIEVEMENT_ID_18", "BurnIt", 1);
		AddAchievement ("ACHIEVEMENT_ID_19", "ShaitanWall", 1);
		AddAchievement ("ACHIEVEMENT_ID_20", "EustaceAlexu", 1);
		AddAchievement ("ACHIEVEMENT_ID_21", "IVsRobot", 1);
		AddAchievement ("ACHIEVEMENT_ID_22", "TheDarwinPrize", 1);
		AddAchievement ("ACHIEVEMENT_ID_23", "AlmostRobinson", 1);
		AddAchievement ("ACHIEVEMENT_ID_24", "MrRabbitOrMrsRabbit", 1);
		AddAchievement ("ACHIEVEMENT_ID_25", "Wonderland", 5);
		AddAchievement ("ACHIEVEMENT_ID_26", "Butthurt", 6);
		AddAchievement ("ACHIEVEMENT_ID_27", "IAmLocked", 5);
		AddAchievement ("ACHIEVEMENT_ID_28", "HonestExchange", 1);
		AddAchievement ("ACHIEVEMENT_ID_29", "FromDuskTillDawn", 1);
		AddAchievement ("ACHIEVEMENT_ID_30", "LoveAtADistance", 1);
		AddAchievement ("ACHIEVEMENT_ID_31", "Auction", 1);
		AddAchievement ("ACHIEVEMENT_ID_32", "Victory", 1);
		AddAchievement ("ACHIEVEMENT_ID_33", "OnForeignShores", 1);
		AddAchievement ("ACHIEVEMENT_ID_34", "SoberAlaska", 1);

	}

	public bool isAuthorization()
	{
		return authorization;
	}

		
	public void LogOutSocial()
	{
	}



	private bool IsEmptyAchievements()
	{
		return state.achievements.Count == 0;
	}
	/// <summary>
	/// The int id is the positive hash of the achievement name; an id with no match is ignored.
	/// </summary>
	public void UnlockAchievement(int idAchievement) {
		string nameAchievement = GetAchievementName (idAchievement);
		if (nameAchievement != null) {
			UnlockingAchievement (nameAchievement);
		}
	}

	/// <summary>
	/// Two separate sign-ins. The Social API callback sets authorization asynchronously, and when
	/// Steam is initialized the persona name and build id are only logged.
	/// </summary>
	public void Authorization()
	{
		Social.localUser.Authenticate( (bool success) => {
			authorization = success;
			Debug.Log("Authenticate: " + success);
		});
		if (SteamManager.Initialized)
		{
			string name = SteamFriends.GetPersonaName();
			int AppId = SteamApps.GetAppBuildId();
			Debug.LogFormat("Your name {0}. This app id {1}",name, AppId);
			// Your name.
		}


	}
		
	/// <summary>
	/// Linear search comparing the id with Utils.GetHashPositive of each name; returns the first
	/// match, or null.
	/// </summary>
	public string GetAchievementName(int idAchievement)
	{
		foreach (var ach in state.achievements)
		{
			if (idAchievement == Utils.GetHashPositive(ach.name)) {
				return ach.name;
			}
		}
		return null;
	}


	public void AchievementsUI()
	{
		Social.ShowAchievementsUI();
	}

	/// <summary>
	/// Takes the id before the name, while the AchievementGame constructor takes the name first;
	/// the call passes them in the constructor's order.
	/// </summary>
	public void AddAchievement(string idAchievement, string nameAchievement, int steps = 1) {
		state.achievements.Add(new AchievementGame (nameAchievement, idAchievement, steps));
	}

	/// <summary>
	/// Advances progress by one step and returns early once currentStep reaches steps, so extra
	/// calls are ignored. On Steam, single-step achievements are unlocked directly, and multi-step
	/// ones push the step count as a stat: the third RedRoom call sets its stat to 3 of 7.
	/// StoreStats follows either way.
	/// </summary>
	public void UnlockingAchievement(string nameAchievement)
	{
		var ach = state.achievements.Find(n => n.name == nameAchievement);
		if (ach.currentStep >= ach.steps) {
			return;
		}
		ach.currentStep++;
		var percent = ach.currentStep * 100 / ach.steps;

		string idAchievement = ach.idAchievement;




		if (SteamManager.Initialized) {
			bool success;
			if (ach.steps == 1) {
				success = SteamUserStats.SetAchievement (idAchievement);
			} else {
				success = SteamUserStats.SetStat (idAchievement, ach.currentStep);
			}
			 
			SteamUserStats.StoreStats();
		}

		
	}

	/// <summary>
	/// The local variable refers to the same AchievementGame object as the argument, so the
	/// callback's stepsSend increment lands on the caller's entry. A single-step achievement is
	/// reported as 100 percent.
	/// </summary>
	public void SendAndroid(ref AchievementGame achievementGameIn)
	{
		AchievementGame achievementGame = achievementGameIn;

		if (achievementGame.steps == 1)
		{			

			Social.ReportProgress (achievementGame.idAchievement, 100, (success) => {
				if (success)
				{					
					achievementGame.stepsSend++;
					// шаг был отправлен успешно.
				}
			});
		} else {


		}
	}


	#region datapath
	private void Create(string text, float proc) {
	}
	#endregion


	#region hints

	void HintsInitialize()
	{
	}

	/// <summary>
	/// Grows state.hints with zero words until it covers index: index 70 needs (70 &gt;&gt; 5) + 1
	/// = 3 words. Creates the list if the loaded state had none.
	/// </summary>
	private void ValidateHint(int index)
	{
		int count = (index >> 5) + 1;
		if (null == state.hints)
			state.hints = new List<uint>();
		while (state.hints.Count < count)
			state.hints.Add(0);
	}

	/// <summary>
	/// Index 70 maps to word 2, bit 6. Returns true for an open hint, one whose bit Utils.ReadBit
	/// does not report. Indexes beyond the stored words count as open.
	/// </summary>
	private bool ReadHint(int index)
	{
		int elementIndex = index >> 5;
		int bitIndex = index & 31;
		if (null == state.hints || elementIndex < 0 || elementIndex >= state.hints.Count)
			return true;
		return !Utils.ReadBit(state.hints[elementIndex], bitIndex);
	}

	/// <summary>
	/// ValidateHint runs first so the word exists. The uint is copied out of the list, changed by
	/// ref and written back, because a List indexer returns a copy of a value type.
	/// </summary>
	private void CloseHint(int index)
	{
		ValidateHint(index);
		int elementIndex = index >> 5;
		int bitIndex = index & 31;
		uint value = state.hints[elementIndex];
		Utils.RaiseBit(ref value, bitIndex);
		state.hints[elementIndex] = value;
	}

	/// <summary>
	/// Scans indexes 0 to 2047 and returns the string of the first open one; with no stored bits
	/// that is index 0. Falls back to the translated "noHint" string when all of them are closed.
	/// </summary>
	public string HintsRead() // gets first hint, for storing current hints
	{
		for (int i = 0; i < 2048; ++i)
			if (ReadHint(i))
				return strings.GetStringByIndex(i);
		return strings.TranslateString("noHint");
	}

	/// <summary>
	/// Hint bit indexes share numbering with string indexes, which is how HintsRead turns the first
	/// open bit back into text.
	/// </summary>
	public void HintsClose(int id)
	{
		// This closes every string index from first to last for the id; an unknown id is only logged.
		int first = strings.GetFirstStringIndex(id);
		int last = strings.GetLastStringIndex(id);
		if (first < 0) {
			Debug.LogError("Main-Hints::HintsClose: id not found");
			return;
		}
		// закрываем все хинты, которые идут подряд
		for (int i = first; i <= last; ++i)
			CloseHint(i);
	}

#endregion
	/// <summary>
	/// Builds the inventory type list from the case's item sprites. The part of a sprite name
	/// before the first '_' names a type, and a new type starts whenever that prefix differs from
	/// the previous sprite's. Sprites "key_0", "key_1", "map_0" give the types key and map. Sprites
	/// with no '_' are skipped, and a prefix that reappears after another one is added again.
	/// </summary>
	private void InventoryInitialize(UI ui) {
		objectTypes = new List<InventoryObject>();
		Sprite[] items = ui.Case().GetItemSprites();
		if (items == null) {
			return;
		}
		string lastName = null;
		for (int index = 0; index < items.Length; index++) {
			string name = null;
			if (items [index].name.IndexOf ('_') >= 0) {
				name = items [index].name.Remove (items [index].name.IndexOf ('_'));
			}

			if ((name != null) && (lastName != name)) {
				lastName = name;
				InventoryObject newLoadedObject = new InventoryObject ();
				newLoadedObject.name = name;
				newLoadedObject.actions = new SceneObjectActions ();
				objectTypes.Add (newLoadedObject);
			}
		}

		// Default actions for each type come from the Texts/preInventory list, matched by type
		// name.
		Base.Scene.Delineation.Delineation load = new Base.Scene.Delineation.Delineation ();
		load.LoadList ("Texts/preInventory");
		for (int index = 0; index < objectTypes.Count; index++) {
			load.SetDefault (objectTypes [index].actions, objectTypes [index].name);
		}

	}
	public int InventoryGetTypesCount() {
		return objectTypes.Count;
	}
	public InventoryObject InventoryGetType(int n) {
		return objectTypes [n];
	}
	/// <summary>
	/// Compares the positive hash of each type name, searching from the last type back, so with
	/// repeated names the later entry wins; returns null when none matches.
	/// </summary>
	public InventoryObject InventoryFindType(int objectId) {
		for (int n = InventoryGetTypesCount () - 1; n >= 0; --n) {
			int id = Utils.GetHashPositive (InventoryGetType(n).name);
			if (objectId == id)
				return InventoryGetType (n);
		}
		return null;
	}

	/// <summary>
	/// Returns the type only when the exact object and inventory pair is stored.
	/// </summary>
	public InventoryObject InventoryFind(int objectId, int inventoryID) {
		for (int n = 0; n < state.inventoryObjects.Count; n++) {
			if (inventoryID == state.inventoryID [n] && objectId == state.inventoryObjects [n])
				return InventoryFindType(objectId);
		}
		return null;
	}
	/// <summary>
	/// A duplicate pair is ignored, as is an id with no type. idInventory is written on the shared
	/// type object, so it holds the inventory of the latest add.
	/// </summary>
	public void InventoryAdd(int objectId, int inventoryID) {
		if (InventoryFind (objectId, inventoryID) == null) {
			InventoryObject target = InventoryFindType (objectId);
			if (target != null) {
				target.idInventory = inventoryID;
				state.inventoryObjects.Add (objectId);
				state.inventoryID.Add (inventoryID);
				ui.ScrollCaseToEnd ();
			}
		}
	}
	/// <summary>
	/// The loop keeps the last matching position, so the newest copy of the object is removed
	/// whatever its inventory. Both parallel lists lose that index together.
	/// </summary>
	public void InventoryRemove(int objectId) {
		int index = -1;
		for (int n = 0; n < state.inventoryObjects.Count; n++) {
			if (objectId == state.inventoryObjects [n]) {
				index = n;
			}
		}
		if (index == -1) {
			Debug.LogWarning ("removeFromInventory not found");
			return;
		}
		state.inventoryObjects.RemoveAt (index);
		state.inventoryID.RemoveAt (index);
		ui.ScrollCaseToEnd ();
		ui.ValidateAction (objectId);
		ui.UpdateCase();
	}


	public int InventoryGetCount () {
		return state.inventoryObjects.Count;
	}

	public int InventoryGet(int n) {
		return state.inventoryObjects [n];
	}

	/// <summary>
	/// Type names, in stored order, of every object whose inventory id matches.
	/// </summary>
	public List<string> InventoryGetNames(int inventoryID) {
		List<string> result = new List<string>();
		for (int i = 0; i < state.inventoryObjects.Count; i++) {
			if (inventoryID == state.inventoryID [i]) {
				result.Add(InventoryFindType(state.inventoryObjects [i]).name);
			}
		}
		return result;
	}

	#region Audio
	/// <summary>
	/// Child Music component, fetched at the start of Awake because loading settings already sets
	/// its volume.
	/// </summary>
	private Music music;

	/// <summary>
	/// Creates the two looping sources on this object on first use and takes the third from the
	/// child Music component; once all three exist, calling again changes nothing.
	/// </summary>
	private void MusicValidate()
	{
		if (null == musicAudioSource)
		{
			musicAudioSource = gameObject.AddComponent<AudioSource>();
			musicAudioSource.loop = true;
		}
		if (null == sfxAudioSource)
		{
			sfxAudioSource = gameObject.AddComponent<AudioSource>();
			sfxAudioSource.loop = true;
		}
		if (null == musicAudioSourceNew)
		{
			Music music = GetComponentInChildren<Music>();
			musicAudioSourceNew = music.GetComponent<AudioSource>();
			musicAudioSourceNew.loop = true;
		}

	}

	private void MusicInitialize()
	{
		MusicValidate();
	}

	/// <summary>
	/// Each source restarts only when the location brings a different clip, so the same track keeps
	/// playing across locations.
	/// </summary>
	private void MusicOnLocationLoaded()
	{
		AudioClip musicClip = scene.GetMusic();
		AudioClip sfxClip = scene.GetSoundEffect();
		if (sfxClip != sfxAudioSource.clip)
		{
			sfxAudioSource.clip = sfxClip;
			sfxAudioSource.Play();
		}
		if (musicClip != musicAudioSource.clip)
		{
			musicAudioSource.clip = musicClip;
			musicAudioSource.Play();			
		}
	}
	
	/// <summary>
	/// Silences and clears the effect loop, then swaps the music only when the clip differs.
	/// </summary>
	public void MusicSetMusic(AudioClip music)
	{
		sfxAudioSource.Stop();
		sfxAudioSource.clip = null;
		if (music != musicAudioSource.clip)
		{
			musicAudioSource.clip = music;
			musicAudioSource.Play();			
		}
	}

	/// <summary>
	/// The final level is runtime factor times slider times 0.4. A factor of 1 with the default
	/// stored 0.5 gives a slider of 0.5 and a volume of 0.2. It is applied to this object's music
	/// source and to the Music component's source.
	/// </summary>
	public void MusicApplyVolume()
	{
		MusicValidate();
		float volume = musicVolume * SettingsGetMusicVolume();
		musicAudioSource.volume = volume*0.4f;
		music.musicAudioSource.volume = volume*0.4f;
	}

	public void MusicSetVolume(float volume)
	{
		musicVolume = Utils.Saturate(volume);
		MusicApplyVolume();
	}

	/// <summary>
	/// Sets musicAudioSourceNew directly, clamped by Utils.Saturate, without the slider or the 0.4
	/// factor, and stores nothing.
	/// </summary>
	public void MusicSetVolumeOnly(float volume)
	{
		float volumeNew = Utils.Saturate(volume);
		musicAudioSourceNew.volume = volumeNew;

	}

	#endregion

	#region settings
	
	/// <summary>
	/// Builds defaults only when no settings exist: full master volume, both sliders at half,
	/// subtitles and hints on, and the kiddy interface. On desktop the language defaults to English
	/// and Steam's "russian" or "english" switches it. On mobile it follows the system language,
	/// and any other system language keeps Lang.RU, the enum's zero value. The public language copy
	/// is refreshed in every case.
	/// </summary>
	private void SettingsValidate()
	{
		if (settings == null)
		{
			settings = new Settings();
			settings.volume = 1.0f;
			settings.musicVolume = 0.5f;
			settings.efxVolume = 0.5f;
			settings.subtitles = true;
			settings.hints = true;
			settings.interfaceType = (int)UIInterfaceType.kiddy;
			settings.hintsActiveObject = false;
			settings.sex = 0.0f;

			if (!Main.isMobile) {
				settings.language = Lang.EN;
				if (SteamManager.Initialized) {

					string language = SteamApps.GetCurrentGameLanguage();

					if (language == "russian") {
						settings.language = Lang.RU;
					}
					if (language == "english") {
						settings.language = Lang.EN;
					}
				}
			} else {
				if (Application.systemLanguage == SystemLanguage.English) {
					settings.language = Lang.EN;
				} 
				if (Application.systemLanguage == SystemLanguage.Russian) {
					settings.language = Lang.RU;
				}
			}

		}
		language = settings.language;
	}
	
	/// <summary>
	/// Discards the current settings so SettingsValidate rebuilds the defaults.
	/// </summary>
	private void SettingsInitialize()
	{
		settings = null;
		SettingsValidate();
	}
	
	public Lang SettingsGetLanguage()
	{
		return settings.language;
	}

	/// <summary>
	/// SettingsApplyLanguage then reloads strings and refreshes texts.
	/// </summary>
	public void SettingsSetLanguage(Lang value)
	{
		settings.language = value;
		SettingsApplyLanguage();
	}

	public void SettingsApplyLanguage()
	{
		language = settings.language;
		LoadStrings();
		Utils.UpdateText();
	}

	public bool SettingsGetActiveObject()
	{
		return settings.hintsActiveObject;
	}
	
	public void SettingsSetActiveObject(bool value)
	{
		settings.hintsActiveObject = value;
		SettingsApplySubtitles();
	}
	
	public void SettingsApplyActiveObject()
	{
		
	}

	public bool SettingsGetHints()
	{
		return settings.hints;
	}
	
	public void SettingsSetHints(bool value)
	{
		settings.hints = value;
		SettingsApplySubtitles();
	}
	
	public void SettingsApplySubtitles()
	{
		
	}
	
	public bool SettingsGetSubtitles()
	{
		return settings.subtitles;
	}
	
	public void SettingsSetSubtitles(bool value)
	{
		settings.subtitles = value;
		SettingsApplySubtitles();
	}

	public float SettingsGetVolume()
	{
		return settings.volume;
	}

	public void SettingsSetVolume(float value)
	{
		settings.volume = value;
		SettingsApplyVolume();
	}

	/// <summary>
	/// Stored inverted like the volume sliders: a slider at 0.3 stores 0.7.
	/// </summary>
	public float SettingsGetSexVolumeSlider()
	{
		return 1.0f-settings.sex;
	}

	public void SettingsSetSexVolumeSlider(float value)
	{
		settings.sex = 1.0f-value;
	}


	/// <summary>
	/// The slider value is 1 minus the stored value, so the default 0.5 reads as 0.5 and a slider
	/// set to 0.8 stores 0.2.
	/// </summary>
	public float SettingsGetMusicVolume()
	{
		return 1.0f-settings.musicVolume;
	}
	
	public void SettingsSetMusicVolume(float value)
	{
		settings.musicVolume = 1.0f-value;
		SettingsApplyVolume();
	}
	
	public float SettingsGetEfxVolume()
	{
		return 1.0f-settings.efxVolume;
	}
	
	public void SettingsSetEfxVolume(float value)
	{
		settings.efxVolume = 1.0f-value;
		SettingsApplyVolume();
	}
	
	/// <summary>
	/// Pushes volume to music and to every subsystem that exists. The null checks let it run from
	/// SettingsLoad in Awake, before the static interfaces are assigned.
	/// </summary>
	public void SettingsApplyVolume()
	{
		MusicApplyVolume();
		if (audio != null)
			audio.ApplyVolume();
		if (speak != null)
			speak.ApplyVolume();
		if (scene != null)
			scene.ApplyVolume();
	}
	
	/// <summary>
	/// Any stored value other than kiddy reads as oldschool.
	/// </summary>
	public UIInterfaceType SettingsGetInterface()
	{
		if (settings.interfaceType == (int)(UIInterfaceType.kiddy))
			return UIInterfaceType.kiddy;
		return UIInterfaceType.oldschool;
	}
	
	/// <summary>
	/// Only kiddy and oldschool are stored; any other type becomes oldschool.
	/// </summary>
	public void SettingsSetInterface(UIInterfaceType type)
	{
		settings.interfaceType = (int)(UIInterfaceType.oldschool);
		if (type == UIInterfaceType.kiddy)
			settings.interfaceType = (int)(UIInterfaceType.kiddy);
		SettingsApplyInterface();
	}
	
	/// <summary>
	/// ui is still null during Awake's SettingsLoad, so only later calls reach the UI.
	/// </summary>
	public void SettingsApplyInterface()
	{
		if (scene != null)
			scene.ApplyInterface();
		if (ui != null)
			ui.ApplyInterface();
	}

	/// <summary>
	/// FileMode.Create replaces any previous settings.xml entirely.
	/// </summary>
	public void SettingsSave()
	{		
		string privatePath = Application.persistentDataPath+"/";

		XmlSerializer s = new XmlSerializer(typeof(Settings));
		FileStream fs = new FileStream (privatePath + settingsFileName + settingsFileExtension, FileMode.Create); // for android and ios, uses persistentDataPath as path

		s.Serialize(fs, settings);
		fs.Close ();

	}
	
	/// <summary>
	/// A missing file leaves settings null, so SettingsValidate builds the defaults; a loaded file
	/// is used as read. Volume and interface are applied afterwards so the loaded values take
	/// effect.
	/// </summary>
	private void SettingsLoad()
	{
		settings = null;
		
		string privatePath = Application.persistentDataPath+"/";
		if (File.Exists(privatePath + settingsFileName + settingsFileExtension))
		{
		    using (StreamReader sr = new StreamReader(privatePath + settingsFileName + settingsFileExtension, Encoding.UTF8, true))
			{
				XmlSerializer x = new XmlSerializer(typeof(Settings));
			    settings = (Settings)x.Deserialize(sr);
			}
		}
		SettingsValidate();
		SettingsApplyVolume();
		SettingsApplyInterface();
	}
	#endregion
	
	#region states
	
	/// <summary>
	/// Only drops the reference; StatesValidate must follow before any state access.
	/// </summary>
	private void StatesInvalidate()
	{
		state = null;
	}
	
	/// <summary>
	/// Fills every list so later code can add to them without null checks; a state that is not null
	/// is left as it is.
	/// </summary>
	private void StatesValidate()
	{
		if (state == null)
		{
			state = new StatesState();

			state.globalVariables = new List<int>();
			state.globalValue = new SerializableDictionary<int, int> ();
			state.inventoryObjects = new List<int>();
			state.inventoryID = new List<int>();
			state.achievements = new List<AchievementGame> ();
			state.sceneStates = new List<StatesSceneState>();
			state.hints = new List<uint>();
			state.skins = new SerializableDictionary<int, string> ();
		}
	}


	/// <summary>
	/// Skins are kept per controller id and applied to the scene by StatesImportSkin.
	/// </summary>
	public void StatesSetSkin(int controllerId, string skin) {
		state.skins [controllerId] = skin;

	}

	/// <summary>
	/// Iterates a copy, so the loop is unaffected if state.skins changes during LoadSkin.
	/// </summary>
	public void StatesImportSkin() {
		Dictionary<int, string> skins = state.skins.ToDictionary (entry => entry.Key, entry => entry.Value);
		foreach (KeyValuePair<int, string> skin in skins) {
			scene.LoadSkin (skin.Key, skin.Value);
		}
	}
	
	private void StatesInitialize()
	{
		StatesInvalidate();
		StatesValidate();
	}

	/// <summary>
	/// Finds the location whose name hashes to currentSceneId. Only locations with a scene-state
	/// entry can match, so a state without entries gives null.
	/// </summary>
	public string StatesFindCurrentSceneName()
	{
		foreach (var loc in state.sceneStates)
		{
			if (state.currentSceneId == Utils.GetHashPositive(loc.sceneName)) {
				return loc.sceneName;
			}
		}
		return null;
	}

	/// <summary>
	/// Get-or-create: an unknown name gets a new entry with empty lists and completelyStored false,
	/// added to the state.
	/// </summary>
	private StatesSceneState StatesGetSceneState(string sceneName)
	{
		foreach (var loc in state.sceneStates)
		{
			if (sceneName == loc.sceneName)
				return loc;
		}
		
		StatesSceneState n = new StatesSceneState();
		state.sceneStates.Add(n);
		n.sceneName = sceneName;
		n.stopMult = new List<int>();
		n.loopMult = new List<int>();
		n.sceneObjects = new List<int>();
		n.enableDialogs = new List<int> ();
		n.xy = new List<float>();
		return n;
	}
	
	/// <summary>
	/// Lookup only; returns null instead of creating an entry.
	/// </summary>
	private StatesSceneState StatesFindSceneState(string sceneName)
	{
		foreach (var loc in state.sceneStates)
		{
			if (sceneName == loc.sceneName)
				return loc;
		}
		return null;
	}

	private StatesSceneState StatesGetSceneState()
	{
		return StatesGetSceneState(scene.GetLocationName());
	}

	private StatesSceneState StatesFindSceneState()
	{
		return StatesFindSceneState(scene.GetLocationName());
	}

	/// <summary>
	/// Storing and saving are refused while a scenario or dialog plays; with no scene they are
	/// allowed.
	/// </summary>
	public bool StatesCanStoreOrSave()
	{
		if (scene != null)
		{
			if (scene.IsPlayScenario())
				return false;
			if (scene.Dialogs().IsPlay())
				return false;
		}
		return true;
	}

	/// <summary>
	/// Unlike StatesCanStoreOrSave, this needs a Scene object to be present.
	/// </summary>
	public bool StatesCanPlayGame()
	{
		if (null == GameObject.FindObjectOfType<Scene>())
			return false;
		if (scene.IsPlayScenario())
			return false;
		if (scene.Dialogs().IsPlay())
			return false;
		return true;
	}
	
	/// <summary>
	/// Snapshots the live scene into its record. Positions, MULT stop and loop lists, and object
	/// records are refilled from fresh lists, dialogs are exported into the existing list, and
	/// completelyStored is set. Refused when saving is off, with no scene, or during a scenario or
	/// dialog.
	/// </summary>
	public bool StatesExportScene()
	{
		if (!save)
			return false;
		if (scene == null)
			return false;
		if (!StatesCanStoreOrSave())
			return false;

		StatesSceneState n = StatesGetSceneState();
		n.completelyStored = true;
		
		n.sceneObjects = new List<int>();
		n.stopMult = new List<int>();
		n.loopMult = new List<int>();
		n.xy = new List<float>();
		scene.ExportXY(ref n.xy);
		scene.ExportMult(ref n.stopMult, ref n.loopMult);
		scene.Export(ref n.sceneObjects);
		scene.Dialogs().Export(ref n.enableDialogs);
		return true;
	}
	
	/// <summary>
	/// Restores the current location from its record if one exists. Positions come back only when
	/// load is set, that is, once after LoadGame. Returns false for a location that was never
	/// stored.
	/// </summary>
	public bool StatesImportScene()
	{
		
		StatesSceneState n = StatesFindSceneState();
		
		if (n != null)
		{
			scene.ImportMult(n.stopMult, n.loopMult);
			scene.Import(n.sceneObjects);
			if (instance.load == true) {
				instance.load = false;
				scene.ImportXY(n.xy);
			}
			scene.Dialogs().Import(n.enableDialogs);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// An empty name or the current location edits the live object: hiding clears it, and the
	/// controller is stopped and reset while the object is still active. That is before
	/// deactivation when hiding and after activation when showing. For another location, slot 1 of
	/// the record is set to 1 or 0, and a missing record is appended as id, visibility, -1, 0, -1.
	/// </summary>
	public void StatesToggleObject(string sceneName, int objectId, bool visible)
	{
		if (String.IsNullOrEmpty(sceneName) || (sceneName == scene.GetLocationName()))
		{
			SceneObject so = scene.FindSceneObject(objectId);
			if (null != so)
			{
				if (visible == false)
				{
					so.Clear();
				}
				ControllerObject controller = so.gameObject.GetComponent<ControllerObject>();
				if ((visible == false) && (controller != null)) {
					controller.Stop (false);
					controller.SetNormalAnimation ();
				}
				so.gameObject.SetActive(visible);
				if ((visible == true) && (controller != null)) {
					controller.Stop (false);
					controller.SetNormalAnimation ();
				}
			}
			// Runs even when the object was not found.
			ui.ValidateAction(0);
		} else {

			StatesSceneState n = StatesGetSceneState(sceneName);
			// The condition i + 4 < Count visits only complete five-int records.
			for (int i = 0; i + (int)Consts.numExportValues - 1 < n.sceneObjects.Count; i += (int)Consts.numExportValues) {
				if (objectId == n.sceneObjects [i]) {
					n.sceneObjects [i + 1] = (visible == true) ? 1 : 0;
					return;
				}
			}
			n.sceneObjects.Add (objectId);
			n.sceneObjects.Add (visible == true ? 1 : 0);
			n.sceneObjects.Add (-1);
			n.sceneObjects.Add (0);
			n.sceneObjects.Add (-1);
		}
	}
	
	/// <summary>
	/// A live object plays the animation and its PlayAnimation result is returned; a missing object
	/// gives 0. For another location, slot 2 takes the animation id, or a record id, -1,
	/// animationId, 0, -1 is appended; those paths return 0.
	/// </summary>
	public float StatesSetAnimation(string sceneName, int objectId, int animationId, int objectZOrder)
	{
		if (String.IsNullOrEmpty(sceneName) || sceneName == scene.GetLocationName())
		{
			SceneObject so = scene.FindSceneObject(objectId);

			if (so == null)
				return 0;
			return so.PlayAnimation(animationId);
		}
		StatesSceneState n = StatesGetSceneState(sceneName);
		for (int i = 0; i + (int)Consts.numExportValues - 1 < n.sceneObjects.Count; i += (int)Consts.numExportValues)
		{
			if (objectId == n.sceneObjects[i])
			{
				n.sceneObjects[i+2] = animationId;
				return 0;
			}
		}
		
		n.sceneObjects.Add(objectId);
		n.sceneObjects.Add(-1);
		n.sceneObjects.Add(animationId);
		n.sceneObjects.Add(0);
		n.sceneObjects.Add(-1);
		return 0;
	}

	public bool StatesSkipAnimation(int objectId)
	{
		SceneObject so = scene.FindSceneObject(objectId);
		
		if (so == null)
			return false;
		return so.SkipAnimation();
	}
	
	public bool StatesListenAnimation(int objectId)
	{
		SceneObject so = scene.FindSceneObject(objectId);
		
		if (so == null)
			return false;
		return so.ListenAnimation();
	}
	
	/// <summary>
	/// Acts only on the current location; for other locations nothing is stored.
	/// </summary>
	public void StatesStopAnimationMULT(string sceneName, int objectId, int stopFrame)
	{
		if (String.IsNullOrEmpty(sceneName) || sceneName == scene.GetLocationName())
		{
			AnimatedMULT mult = scene.FindSceneObjectTrue(objectId) as AnimatedMULT;
			
			if (mult == null)
				return;

			mult.StopAnimation(stopFrame, false);
		}
	}

	/// <summary>
	/// Other locations return 0 and store nothing.
	/// </summary>
	public float StatesSetAnimationMULT(string sceneName, int objectId, int frameStart, int frameEnd, bool loop)
	{
		if (String.IsNullOrEmpty(sceneName) || sceneName == scene.GetLocationName())
		{
			AnimatedMULT mult = scene.FindSceneObjectTrue(objectId) as AnimatedMULT;
			
			if (mult == null)
				return 0;
			return mult.PlayAnimation(frameStart, frameEnd, loop, false);
		}
		return 0;
	}
	
	/// <summary>
	/// An empty name means the current location. Live objects answer from activeSelf, and stored
	/// records from slot 1 being 1, so an untouched -1 reads as hidden. Unknown objects or
	/// locations give false.
	/// </summary>
	public bool StatesGetToggleObject(string sceneName, int objectId)
	{
		if (String.IsNullOrEmpty(sceneName))
			sceneName = scene.GetLocationName();
		
		if (sceneName == scene.GetLocationName())
		{
			SceneObject so = scene.FindSceneObject(objectId);
			if (so == null)
				return false;
			return so.gameObject.activeSelf;
		}
		StatesSceneState n = StatesFindSceneState(sceneName);
		if (n != null)
		{
			for (int i = 0; i + (int)Consts.numExportValues - 1 < n.sceneObjects.Count; i += (int)Consts.numExportValues)
			{
				if (objectId == n.sceneObjects[i])
					return (1 == n.sceneObjects[i+1]);
			}
		}
		return false;
	}
	
	/// <summary>
	/// Live objects compare against the BaseAnimatedSceneObject's current animation, and stored
	/// records compare slot 2. A missing object, component, location or record gives false.
	/// </summary>
	public bool StatesGetAnimation(string sceneName, int objectId, int animationId)
	{
		if (String.IsNullOrEmpty(sceneName))
			sceneName = scene.GetLocationName();
		
		if (sceneName == scene.GetLocationName())
		{
			SceneObject so = scene.FindSceneObject(objectId);
			if (so == null)
				return false;
			BaseAnimatedSceneObject baso = so.gameObject.GetComponent<BaseAnimatedSceneObject>();
			if (baso == null)
				return false;
			return animationId == baso.GetCurrentAnimation();
		}
		StatesSceneState n = StatesFindSceneState(sceneName);
		if (n != null)
		{
			for (int i = 0; i + (int)Consts.numExportValues - 1 < n.sceneObjects.Count; i += (int)Consts.numExportValues)
			{
				if (objectId == n.sceneObjects[i])
					return (animationId == n.sceneObjects[i+2]);
			}
		}
		return false;
	}
	
	/// <summary>
	/// Only null falls back to the current location; an empty name is looked up as given.
	/// </summary>
	public bool StatesFindCompletelyStoredLocationState(string sceneName)
	{
		if (sceneName == null)
			sceneName = scene.GetLocationName();
		StatesSceneState n = StatesFindSceneState(sceneName);
		if (n != null)
			return n.completelyStored;
		return false;
	}

	/// <summary>
	/// Slot 0, and any negative slot, uses the plain name. Higher slots append one letter from the
	/// suffix string, so slot 1 gives "statesB" and slot 3 gives "statesD". Slots above 15 index
	/// past the string and throw IndexOutOfRangeException.
	/// </summary>
	private string StatesGetFileName(int slot) {
		
		string result = fileName;

		if (slot > 0) {
			string subfix = "ABCDEFGHIJKLMNOP";
			result += subfix[slot];
		}
		return result;

	}
	
	/// <summary>
	/// Backs up the slot file, stamps the local time and overwrites the XML. On desktop the capture
	/// taken by StoreScreenshot is written as shot&lt;slot&gt;.png; when no capture is pending the
	/// old image is deleted, so the slot shows no stale preview. Refused when saving is off or a
	/// scenario or dialog plays.
	/// </summary>
	public bool StatesSave(int slot = 0)
	{
		if (!save)
			return false;
		if (!StatesCanStoreOrSave())
			return false;

		string privatePath = Application.persistentDataPath + "/";
		string fileNameSlot = StatesGetFileName (slot); 

		Utils.BackupFile(privatePath, fileNameSlot, fileExtension, maxFilesToBackup);

		XmlSerializer s = new XmlSerializer(typeof(StatesState));
		FileStream fs = new FileStream (privatePath + fileNameSlot + fileExtension, FileMode.Create); // for android and ios, uses persistentDataPath as path

		// The stamp is set before serializing so that it goes into the file.
		state.timeStamp = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

		s.Serialize(fs, state);
		fs.Close ();

		if (!isMobile) {
			string screenshotPath = Application.persistentDataPath +  "/shot" + slot + ".png";

			if (screenshotBytes == null) {

				File.Delete(screenshotPath);

				return true;
			}

			fs = File.Open (screenshotPath, FileMode.Create);
			var binary = new BinaryWriter (fs);
			binary.Write (screenshotBytes);
			fs.Close ();
		}

		return true;
	}

	/// <summary>
	/// Writes exactly like StatesSave but skips the StatesCanStoreOrSave check, so it also writes
	/// while a scenario or dialog is running.
	/// </summary>
	public bool StatesSaveScenario(int slot = 0)
	{
		if (!save)
			return false;
		
		string privatePath = Application.persistentDataPath + "/";
		string fileNameSlot = StatesGetFileName (slot); 
		
		Utils.BackupFile(privatePath, fileNameSlot, fileExtension, maxFilesToBackup);
		
		XmlSerializer s = new XmlSerializer(typeof(StatesState));
		FileStream fs = new FileStream (privatePath + fileNameSlot + fileExtension, FileMode.Create); // for android and ios, uses persistentDataPath as path
		
		state.timeStamp = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
		
		s.Serialize(fs, state);
		fs.Close ();

		if (!isMobile) {
			string screenshotPath = Application.persistentDataPath +  "/shot" + slot + ".png";

			if (screenshotBytes == null) {
			
				File.Delete(screenshotPath);

				return true;
			}
			fs = File.Open (screenshotPath, FileMode.Create);
			var binary = new BinaryWriter (fs);
			binary.Write (screenshotBytes);
			fs.Close ();
		}
			
		return true;
	}
	
	/// <summary>
	/// True only when storing is allowed right now and the slot file exists.
	/// </summary>
	public bool StatesCanLoad(int slot)
	{
		if (!StatesCanStoreOrSave())
			return false;
		
		string privatePath = Application.persistentDataPath+"/";
		string fileNameSlot = StatesGetFileName (slot); 

		if (!File.Exists(privatePath + fileNameSlot + fileExtension))
			return false;
		return true;
	}

	/// <summary>
	/// Deserializes the whole slot just for its stamp; a missing file returns null, the stamp of a
	/// new StatesState.
	/// </summary>
	public string StatesLoadTimeStamp(int slot)
	{

		StatesState result = new StatesState();
		string privatePath = Application.persistentDataPath+"/";
		string fileNameSlot = StatesGetFileName (slot); 
		if (File.Exists(privatePath + fileNameSlot + fileExtension))
		{
			using (StreamReader sr = new StreamReader(privatePath + fileNameSlot + fileExtension, Encoding.UTF8, true))
			{
				XmlSerializer x = new XmlSerializer(typeof(StatesState));
				result = (StatesState)x.Deserialize(sr);
			}
		}
		return result.timeStamp;
	}
	/// <summary>
	/// Replaces state with the slot's file, or with a fresh empty state when the file is missing.
	/// </summary>
	private void StatesLoad(int slot = 0)
	{
		StatesInvalidate();
		string privatePath = Application.persistentDataPath+"/";
		string fileNameSlot = StatesGetFileName (slot); 
		if (File.Exists(privatePath + fileNameSlot + fileExtension))
		{
			using (StreamReader sr = new StreamReader(privatePath + fileNameSlot + fileExtension, Encoding.UTF8, true))
			{
				XmlSerializer x = new XmlSerializer(typeof(StatesState));
				state = (StatesState)x.Deserialize(sr);
			}
		}
		StatesValidate();
	}
	#endregion

	#region variables
	private void VariablesInitialize() {

	}

	/// <summary>
	/// Global flags form a set of ids; adding one that is already present does nothing.
	/// </summary>
	public void VariablesAdd(int id) {
		if (!VariablesFind (id))
			state.globalVariables.Add (id);
	}
	/// <summary>
	/// Removes the first occurrence; VariablesAdd keeps ids unique.
	/// </summary>
	public void VariablesRemove(int id) {
		state.globalVariables.Remove (id);
	}
	/// <summary>
	/// Two reserved ids, the hashes of "LANG_ENGLISH" and "PROJECT_MOBILE", answer from the current
	/// language and the platform instead of the list. Adding or removing them therefore never
	/// changes the result.
	/// </summary>
	public bool VariablesFind(int id) {

		if (Utils.GetHashPositive("LANG_ENGLISH") == id) {
			return Lang.EN == instance.language;
		}

		if (Utils.GetHashPositive("PROJECT_MOBILE") == id) {
			return isMobile;
		}
		
		foreach(int i in state.globalVariables)
		{
			if (id == i)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Sets or overwrites the value for the id, so each id keeps one value.
	/// </summary>
	public void ValueAdd(int inId, int inValue) {

		if (ValuesFind (inId)) {
			state.globalValue [inId] = inValue;
		} else {
			state.globalValue.Add (inId, inValue);
		}

	}

	/// <summary>
	/// True only when the id exists with exactly that value.
	/// </summary>
	public bool ValuesFind(int inId, int inValue) {

		foreach(var item in state.globalValue)
		{
			if (inId == item.Key && inValue == item.Value)
				return true;
		}
		return false;
	}

	public bool ValuesFind(int inId) {

		foreach(var item in state.globalValue)
		{
			if (inId == item.Key)
				return true;
		}
		return false;
	}

	#endregion

	#region engine

	/// <summary>
	/// Mirrors OnApplicationPause; pausedTime sums the time spent paused, and screenshotBytes holds
	/// the PNG waiting for the next save.
	/// </summary>
	private bool paused;
	private float pausedTime;
	private byte[] screenshotBytes;

	/// <summary>
	/// Clears PlayerPrefs, switches to the primary display's native resolution in fullscreen,
	/// disables sleep and keeps this object across scene loads. Main's own parts initialize next,
	/// settings before states, and the slot 0 save is loaded last. Only then are the subsystems
	/// published to the static properties and initialized. A Scene already present is treated as a
	/// loaded location; otherwise the logo video plays and leads to MainMenu.
	/// </summary>
	public void Awake()
	{
		PlayerPrefs.DeleteAll ();
		music = GetComponentInChildren<Music>();
		int width = 0;
		int height = 0;

		width = Display.displays[0].systemWidth;
		height = Display.displays[0].systemHeight;

		Resolution resolution = Screen.currentResolution;
        if (resolution.width != width || resolution.height != height) {
            Screen.SetResolution(width, height, true);
        }
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		DontDestroyOnLoad(this);
		mainInterface = this;

		Strings strings = Utils.FindOrCreatePrefabInstance<Strings>("strings");
		Subtitles subtitles = Utils.FindOrCreatePrefabInstance<Subtitles>("subtitles");
		Audio audio = Utils.FindOrCreatePrefabInstance<Audio>("audio");
		Speak speak = Utils.FindOrCreatePrefabInstance<Speak>("speak");
		Scenario scenario = Utils.FindOrCreatePrefabInstance<Scenario>("scenario");
		UI ui = Utils.FindOrCreatePrefabInstance<UI>("ui");
		
		// Settings come before states, and the inventory needs the UI instance created above.
		AchievementsInitialize ();
		SettingsInitialize();
		SettingsLoad();
		StatesInitialize();
		VariablesInitialize();
		HintsInitialize();
		InventoryInitialize(ui);
		MusicInitialize();
		StatesLoad();

		stringsInterface = strings;
		strings.Initialize();	
		subtitlesInterface = subtitles;
		subtitles.Initialize();	
		audioInterface = audio;
		audio.Initialize();	
		speakInterface = speak;
		speak.Initialize();	
		scenarioInterface = scenario;
		scenario.Initialize();	
		uiInterface = ui;
		ui.Initialize();

		// systemMemorySize is in megabytes. Below 400 the "Fastest" quality level is picked by
		// name, otherwise "Fantastic"; a name the project lacks leaves the level unchanged.
		if (SystemInfo.systemMemorySize < 400) {
			string[] names = QualitySettings.names;
			for (int i = 0; i < names.Length; ++i)
			{
				if (names[i] == "Fastest")
				{
					QualitySettings.SetQualityLevel(i, true);
				}
			}
		}

		if (SystemInfo.systemMemorySize >= 400) {
			string[] names = QualitySettings.names;
			for (int i = 0; i < names.Length; ++i)
			{
				if (names[i] == "Fantastic")
				{
					QualitySettings.SetQualityLevel(i, true);
				}
			}
		}


		sceneInterface = GameObject.FindObjectOfType<Scene>();
		
		if (null != sceneInterface)
		{
			OnLocationLoaded();
		}
		else
		{
			ui.ShowVideo("logo_v_mov", "MainMenu");
		}
	}

	void Start()
	{

	}
	
	/// <summary>
	/// Lays the interface out again only when the width changes. The right panel sits 1.95 units in
	/// from the right world extent and the left panel 0.15 units in from the left, both 0.8 below
	/// the top. The left panel is shown only when the active-object hint setting is on.
	/// </summary>
	void Update()
	{
		if (lastScreenWidth != Screen.width) {
			
			lastScreenWidth = Screen.width;

			Vector3 upRightPos = ui.Interface().transform.localPosition;
			upRightPos.x = ui.GetWorldExtents().x - 1.95f;
			upRightPos.y = ui.GetWorldExtents().y - 0.8f;
			ui.Interface().transform.localPosition = upRightPos;
			ui.Interface().Show(true, false);

			Vector3 upLeftPos = ui.InterfaceLeft().transform.localPosition;
			upLeftPos.x = -ui.GetWorldExtents().x + 0.15f;
			upLeftPos.y = ui.GetWorldExtents().y - 0.8f;
			ui.InterfaceLeft().transform.localPosition = upLeftPos;
			ui.InterfaceLeft().Show(Main.instance.SettingsGetActiveObject(), false);


		}
	}

	/// <summary>
	/// Static, so it works without an instance: it finds or creates the strings instance and
	/// initializes it again; SettingsApplyLanguage calls it after a language change.
	/// </summary>
	public static void LoadStrings()
	{
		Strings strings = Utils.FindOrCreatePrefabInstance<Strings>("strings");
		strings.Initialize();	
		stringsInterface = strings;
	}

	public void NewGame()
	{
		// A new game drops the last location's end scenario, and writes the empty state to slot 0
		// before achievements are registered, so the saved file has no achievement list.
		storedEndScenario = null;
		StatesInvalidate();
		StatesValidate();
		DeleteStoredScreenshot(0);
		StatesSave();
		CreateAchievements ();

		// With the empty state, ContinueGame finds no current location and starts Location01.
		ContinueGame();
	}
	/// <summary>
	/// Discards progress without starting play. The scene's export goes into the old state, which
	/// is then replaced by an empty one and saved to slot 0.
	/// </summary>
	public void InvalidateGame()
	{
		UnloadGame();
		StatesInvalidate();
		StatesValidate();
		DeleteStoredScreenshot(0);
		StatesSave();
	}

	/// <summary>
	/// Records and exports the current location like UnloadGame, but leaves the scene loaded.
	/// </summary>
	public void UnloadGameFalse()
	{
		if (null != sceneInterface)
		{
			previousLocationName = sceneInterface.GetLocationName();
			StatesExportScene();
		}
	}

	/// <summary>
	/// Export happens while the scene still exists. The object is then deactivated at once, because
	/// Destroy takes effect only at the end of the frame. Audio and speech are removed, and unused
	/// assets and garbage are collected.
	/// </summary>
	public void UnloadGame()
	{
		if (null != sceneInterface)
		{
			ui.SetFocusedObject(null, null);
			previousLocationName = sceneInterface.GetLocationName();
			StatesExportScene();
			sceneInterface.gameObject.SetActive(false);
			GameObject.Destroy(sceneInterface.gameObject);
			sceneInterface = null;
			ui.ApplyInterface();
		}
		if (audio != null)
			audio.Remove();
		if (speak != null)
			speak.Remove();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	/// <summary>
	/// Resumes at the location recorded in the state, or at Location01 when none is found.
	/// </summary>
	public void ContinueGame()
	{
		string currentLocation = StatesFindCurrentSceneName();
		if (string.IsNullOrEmpty(currentLocation))
			currentLocation = "Location01";
		LoadLocation(currentLocation);
		ui.ApplyInterface();
	}

	/// <summary>
	/// True once the state has a scene-state entry matching currentSceneId.
	/// </summary>
	public bool CanContinueGame()
	{
		string currentLocation = StatesFindCurrentSceneName();
		if (currentLocation == null) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// The current scene is exported into the old state before the slot replaces it. load makes
	/// StatesImportScene restore saved positions for the loaded location.
	/// </summary>
	public void LoadGame(int slot)
	{
		load = true;
		UnloadGame();
		StatesInvalidate();
		StatesLoad(slot);
		ContinueGame ();
	}

	/// <summary>
	/// Records the location as current by its hash and points strings at the location's first
	/// string. It then initializes the scene and reapplies music, volume and interface. It needs a
	/// MainCamera in the scene.
	/// </summary>
	private void OnLocationLoaded()
	{
		MainCamera camera = GameObject.FindObjectOfType<MainCamera>();
		camera.SetFloating(sceneInterface.FloatingCamera);
		state.currentSceneId = Utils.GetHashPositive(sceneInterface.GetLocationName());
		strings.SetFirstString(Utils.GetHashPositive(sceneInterface.GetLocationName()));
		sceneInterface.Initialize();
		MusicOnLocationLoaded();
		SettingsApplyVolume();
		ui.ApplyInterface();
	}
	
	public bool Paused()
	{
		return paused;
	}

	private float lastRealTimeWhenPaused = -1.0f;
	/// <summary>
	/// When pausing, the start time is kept; on resume the gap is added to pausedTime. The -1
	/// sentinel stops a resume without a prior pause from adding anything.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		paused = pause;
		
		if (pause)
		{
			
			lastRealTimeWhenPaused = Time.realtimeSinceStartup;
		}
		else
		{
			if (lastRealTimeWhenPaused >= 0.0f)
				pausedTime += (Time.realtimeSinceStartup-lastRealTimeWhenPaused);
			lastRealTimeWhenPaused = -1.0f;
		}
	}
	
	/// <summary>
	/// Real time minus paused time: paused at 100 s and resumed at 130 s, a call at 150 s returns
	/// 120.
	/// </summary>
	public float TimeSinceAppStart()
	{
		return Time.realtimeSinceStartup-pausedTime;
	}
	
	/// <summary>
	/// Clears the pending capture, so the next StatesSave deletes the slot's image.
	/// </summary>
	public void DeleteStoredScreenshot(int slot = 0)
	{
		screenshotBytes = null;
	}
	
	/// <summary>
	/// Waits for the end of the frame so ReadPixels reads the finished frame. The full screen is
	/// then downsampled to 340 by 190 with bilinear sampling, and the PNG bytes are kept for the
	/// next save. Texel (i, j) is at index i + j * 340 and samples at (i / 340, j / 190). Both
	/// textures are destroyed, and the given control, if any, is shown only after the capture.
	/// </summary>
	private IEnumerator TakeScreenshotEnumerator(int slot, UIControl uiControlToShow)
    {
        yield return new WaitForEndOfFrame();

		int width = Screen.width;
		int height = Screen.height;
		Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		texture.Apply();

		int scaledWidth = 340;
		int scaledHeight = 190;

		Texture2D scaledTexture = new Texture2D(scaledWidth, scaledHeight, TextureFormat.RGB24, false);
		
		Color[] texels = scaledTexture.GetPixels(0);
		for (int j = 0; j < scaledHeight; ++j)
			for (int i = 0; i < scaledWidth; ++i)
				texels[i+j*scaledWidth] = texture.GetPixelBilinear((float)i/scaledWidth, (float)j/scaledHeight);
		scaledTexture.SetPixels(texels, 0);
		scaledTexture.Apply();
		
		screenshotBytes = scaledTexture.EncodeToPNG();
		Destroy(texture);
		Destroy(scaledTexture);

		if (null != uiControlToShow)
			uiControlToShow.Show(true, true);
    }
    
	/// <summary>
	/// Desktop only; mobile keeps no preview.
	/// </summary>
	public void StoreScreenshot(int slot = 0) {
		if (!isMobile) {
			StartCoroutine(TakeScreenshotEnumerator(slot, null));
		}
	}

	/// <summary>
	/// On mobile the control is shown at once, with no capture.
	/// </summary>
	public void StoreScreenshotAndShowControl(UIControl uiControlToShow)
	{
		if (!isMobile) {
			StartCoroutine(TakeScreenshotEnumerator(0, uiControlToShow));
		} else {
			uiControlToShow.Show (true, true);
		}
	}

	/// <summary>
	/// This copies the chosen slot's save and screenshot (if it has one) over the autosave, slot 0.
	/// </summary>
	public void ReplaceAutoWithNewSlot(int slotToLoad) {
		// "/states.xml" is the slot 0 name from StatesGetFileName plus the file extension.
		if (slotToLoad != 0) {
			File.Delete (Application.persistentDataPath + "/shot0.png");
			File.Delete (Application.persistentDataPath + "/states.xml");
	
			if (File.Exists (Application.persistentDataPath + "/shot" + slotToLoad + ".png"))
				File.Copy (Application.persistentDataPath + "/shot" + slotToLoad + ".png", Application.persistentDataPath+"/shot0.png");
			File.Copy (Application.persistentDataPath +  "/" + StatesGetFileName(slotToLoad) + ".xml" , Application.persistentDataPath+"/states.xml");

		}
	}
	#endregion
}
