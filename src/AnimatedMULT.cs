/*
 * Plays a multi-object animation whose frames are read from JSON in fileMULT. PlayAnimation takes
 * 1-based frame numbers, stores them as a 0-based inclusive range and clears each frame's played
 * flag. Update turns elapsed time times frameRate into a frame index and applies every unplayed
 * frame up to it: first the sound from settings, then each sprite entry on the scene object with
 * that name, creating the object if it is not found. The played flag stops a frame from being
 * applied twice in one run. SceneObjectInitialize must run before PlayAnimation or Update, because
 * it builds objectAnimate, timeLine and countFrame.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

public class AnimatedMULT : SceneObject {

	[System.Serializable]
	public class Sprite {
		[DataMember]
		public string Name;
		[DataMember]
		public string FileName;
		[DataMember]
		public string FileNameTrue;
		[DataMember]
		public string FileName1;
		[DataMember]
		public string FileName2;
		[DataMember]
		public int Type;
		[DataMember]
		public float OffsetX;
		[DataMember]
		public float OffsetY;
		[DataMember]
		public string Path;
		[DataMember]
		public string Animation;
		[DataMember]
		public int Width;
		[DataMember]
		public int Height;
	}

	[System.Serializable]
	public class Frame {
		/// <summary>
		/// Set by ApplyFrame once a frame has been applied. PlayAnimation clears it, and so does a
		/// looping restart.
		/// </summary>
		public bool played;
		[DataMember]
		public List<Sprite> sprites;
		[DataMember]
		public int indexFrame;

		/// <summary>
		/// Stores the frame's own 0-based index and starts it with no sprite entries.
		/// </summary>
		public Frame(int index) {
			indexFrame = index;
			sprites = new List<Sprite>();
		}
	}

	[System.Serializable]
	public class TimeLine {
		[DataMember]
		public int framesCount;
		[DataMember]
		public Frame[] frames;

		/// <summary>
		/// Allocates count frames with indices 0 to count - 1.
		/// </summary>
		public TimeLine(int count) {
			framesCount = count;
			frames = new Frame[framesCount];
			for(int i = 0; i < framesCount; i++)
				frames[i] = new Frame(i);
		}
	}

	private int frameStop, frameSpeak1, frameSpeak2;
	private bool lipsing;

	/// <summary>
	/// Objects hidden by zero-size entries. Update deactivates and empties this list at the end of
	/// each call.
	/// </summary>
	private List<GameObject> objectAnimate;

	public TimeLine timeLine;

	/// <summary>
	/// 0-based inclusive frame range set by PlayAnimation.
	/// </summary>
	private int frameStart, frameEnd;
	private float startTime;
	private float pauseTime;
	private int countFrame;
	/// <summary>
	/// Last index passed to ApplyFrame, set even when the frame is then skipped as already played.
	/// </summary>
	public int animatedFrameIndex = -1;
	/// <summary>
	/// Frames per second, used to turn elapsed seconds into a frame index.
	/// </summary>
	public int frameRate = 8;
	public bool play = false;

	/// <summary>
	/// Time of the most recent stop, from Update or StopAnimation.
	/// </summary>
	public float timeStop;

	[System.Serializable]
	public class animSetting {
		public int startFrame, endFrame;
		public string name;
		public AudioClip audio;
		public string speach;
		public int endSpeach;
		public bool lipsing;
	}
	[Space, Header("AnimationMULT")]
	public TextAsset fileMULT;

	public UnityEngine.Sprite[] _sprites;

	public bool looping;

	public animSetting[] settings;

	[System.Serializable]
	public class Varible {
		public int defFrame, undefFrame;
		public string nameVarible;
	}

	public Varible varible;

	/// <summary>
	/// When set, PlayAnimation applies only the start frame and stops at once.
	/// </summary>
	public bool noFrameRate;

	[System.Serializable]
	public class ZOrder {
		public string name;
		public int index;
		public int frame;
	}

	/// <summary>
	/// Adds an EffectAudio component, then reads the timeline. countFrame comes from the JSON
	/// framesCount field, not from the length of the frames array.
	/// </summary>
	public override void SceneObjectInitialize() {
		gameObject.AddComponent<EffectAudio>();

		objectAnimate = new List<GameObject>();

		if(fileMULT == null)
			Debug.LogError("JSON file is missing: " + name);

		// Deserialize animation data from file
		try {
			timeLine = JsonUtility.FromJson<TimeLine>(fileMULT.text);
		} catch(System.Exception e) {
			Debug.LogError(e.ToString());
		}
		countFrame = timeLine.framesCount;
	}

	public void Update() {
		if(!play)
			return;

		// Example: PlayAnimation(5, 10) at 8 fps gives frameStart 4 and frameEnd 9. After 0.5 s
		// the index is 4 + 4 = 8; after 0.8 s it is (int)6.4 + 4 = 10, which is past the end.
		float currentFrame = (Main.instance.TimeSinceAppStart() - startTime) * frameRate;
		int indexFrame = (int)currentFrame;
		indexFrame += frameStart;
		// A looping animation that passes frameEnd restarts its clock and clears the played flags
		// for its range, then returns without applying a frame in that call.
		if(looping)
			if(indexFrame > frameEnd) {
				startTime = Main.instance.TimeSinceAppStart();
				for(int i = frameStart; i <= frameEnd; i++)
					timeLine.frames[i].played = false;
				return;
			}

		// Apply frames
		for(int i = frameStart; i < indexFrame; i++) {
			// Clamp end frame
			if(i > frameEnd)
				continue;

			// Skip frames on loop
			if(looping) {
				break;
			}

			// Play frame
			if(!timeLine.frames[i].played) {
				// AudioFrame must run before ApplyFrame. AudioFrame returns early on a played
				// frame, and ApplyFrame sets that flag.
				AudioFrame(i);
				ApplyFrame(i);
			}
		}

		// Frames between indexOld and new index, at least 1 frame
		// This is for framerate controlled animation
		if(indexFrame >= frameStart && indexFrame <= frameEnd) {
			// Play frame
			AudioFrame(indexFrame);
			// When not looping, a frame already applied by the catch-up loop is skipped by the
			// played checks. When looping, the catch-up loop breaks at once and this call
			// reapplies the current frame on every Update.
			ApplyFrame(indexFrame);
		}

		// Stop animation after played end frame
		if(indexFrame > frameEnd) {
			// The same stop sequence as the end of StopAnimation.
			play = false;
			startTime = Main.instance.TimeSinceAppStart();
			AudioSource audio = gameObject.GetComponent<AudioSource>();
			if(audio != null)
				audio.clip = null;
			timeStop = Main.instance.TimeSinceAppStart();
		}

		// Walks backwards so that RemoveAt does not shift entries not yet visited.
		for(int i = objectAnimate.Count - 1; i >= 0; i--) {
			GameObject go = objectAnimate[i];
			objectAnimate.RemoveAt(i);
			go.gameObject.SetActive(false);
		}
	}

	// index from 0, frame.from 1 (-1)
	private void ApplyFrame(int frameIndex, bool noPlayed = false) {
		// Applies one 0-based frame: it updates the variable, then points each entry's object at
		// its sprite or hides it.
		animatedFrameIndex = frameIndex;
		// noPlayed lets PlayAnimation force the start frame. Looping frames are reapplied without
		// the check.
		if(!looping && !noPlayed)
			if(timeLine.frames[frameIndex].played)
				return;
		timeLine.frames[frameIndex].played = true;

		// Example: defFrame 3 and undefFrame 6 set the variable on frames 3 to 5. Frame 6 leaves
		// it as is, and frames 7 and later clear it. The variable is keyed by the hash of its
		// name.
		if(frameIndex >= varible.defFrame && frameIndex < varible.undefFrame)
			if(!Main.instance.VariablesFind(varible.nameVarible.GetHashPositive()))
				Main.instance.VariablesAdd(varible.nameVarible.GetHashPositive());

		if(frameIndex > varible.undefFrame)
			if(Main.instance.VariablesFind(varible.nameVarible.GetHashPositive()))
				Main.instance.VariablesRemove(varible.nameVarible.GetHashPositive());

		for(int i = 0; i < timeLine.frames[frameIndex].sprites.Count; i++) {
			Sprite data = timeLine.frames[frameIndex].sprites[i];

			UnityEngine.Sprite sprite = null;

			// Sprite for Change
			var name = data.Name;
			var spriteFileName = data.FileName;

			// Find Object if Exists:
			SceneObject so = Main.scene.FindSceneObject(name.GetHashPositive());
			// The object is looked up by the hash of its name, created through CreateObj if
			// missing, and reactivated if inactive.
			GameObject go = null;
			if(so) {
				go = so.gameObject;
			}
			if(go == null) {
				go = CreateObj(name);
			} else if(!go.gameObject.activeSelf) {
				go.gameObject.SetActive(true);
			}
			// When the frame moves "Petka" or "Vich" and the scene has the matching controller,
			// that controller is toggled off in the current location.
			if(name == "Petka" && Main.scene.FindController("petka"))
				Main.instance.StatesToggleObject(Main.scene.GetLocationName(), "petka".GetHashPositive(), false);
			if(name == "Vich" && Main.scene.FindController("vasly"))
				Main.instance.StatesToggleObject(Main.scene.GetLocationName(), "vasly".GetHashPositive(), false);
			if(data.Width == 0 && data.Height == 0) {
				// Must be Finded Obj and Disable.
				objectAnimate.Add(go);
				go.gameObject.SetActive(false);
			} else {
				// Linear search by asset name. If nothing matches, the renderer keeps its sprite.
				for(int k = 0; k < _sprites.Length; k++) {
					if(_sprites[k].name == spriteFileName) {
						sprite = _sprites[k];
						break;
					}
				}
				if(sprite) {
					SpriteRenderer(go).sprite = sprite;
					Sorted sorted = go.GetComponent<Sorted>();
					// An object with a Sorted component, or one whose layer is not "front", is
					// moved to "things". A plain object already on "front" keeps that layer. The
					// whole scene is re-sorted once for each sprite applied.
					if(sorted != null || SpriteRenderer(go).sortingLayerName != "front") SpriteRenderer(go).sortingLayerName = "things";
					Main.scene.ZOrderSort();								//=============================================  ZORDER
				}
				if(go != null) {
					// Rebuilds the collider to fit the new sprite when dynamicCollider is set.
					MULTObject mo = go.GetComponent<MULTObject>();
					if(mo != null && mo.dynamicCollider) mo.GenerateCollider();
				}
			}
		}
	}

	/// <summary>
	/// Проверка звука анимации
	/// </summary>
	/// <param name="frameIndex">Index frame in animation.</param>
	private void AudioFrame(int frameIndex) {
		if(timeLine.frames[frameIndex].played)
			return;
		// Example: startFrame 5 matches frame index 4. Only the first matching setting is used, so
		// a matching entry with speech blocks any later match.
		foreach(animSetting item in settings) {
			// Sound
			if(item.startFrame - 1 == frameIndex) {
				if(item.speach == string.Empty)
					PlayAudio(item.name, item.audio);
				break;
			}
		}
	}

	/// <summary>
	/// Plays on the AudioSource of the named scene object, or on this object's own source if no
	/// object has that name.
	/// </summary>
	private void PlayAudio(string nameObj, AudioClip clipPlay) {
		GameObject go = null;
		SceneObject so = Main.scene.FindSceneObject(nameObj.GetHashPositive());
		if(so != null) go = Main.scene.FindSceneObject(nameObj.GetHashPositive()).gameObject;
		AudioSource audio = null;
		if(go == null) {
			audio = GetComponent<AudioSource>();
		} else {
			audio = go.GetComponent<AudioSource>();
		}
		audio.clip = clipPlay;
		audio.Play();
	}

	/// <summary>
	/// Создание объекта через MULTObject (сохранение в сцену)
	/// </summary>
	/// <param name="inName">Имя объекта, который создаем.</param>
	private GameObject CreateObj(string inName) {
		// Builds the object with a MULTObject, a SpriteRenderer and a silent AudioSource, places
		// it under the "Things" object, then initializes and sets it up, in that order.
		GameObject newSpriteObject = new GameObject(inName);
		MULTObject multObject = newSpriteObject.AddComponent<MULTObject>();
		multObject.ZOrderSort = true;

		newSpriteObject.AddComponent<SpriteRenderer>();
		AudioSource audio = newSpriteObject.AddComponent<AudioSource>();
		audio.playOnAwake = false;

		GameObject thingsFolder = GameObject.Find("Things");
		newSpriteObject.transform.parent = thingsFolder.transform;

		multObject.SceneObjectInitialize();

		multObject.SceneObjectSetup();

		return newSpriteObject;
	}

	protected SpriteRenderer SpriteRenderer(GameObject obj) {
		return obj.GetComponent<SpriteRenderer>();
	}

	/// <summary>
	/// Старт проигрывания анимации по параметрам
	/// </summary>
	/// <returns>Returns the animation.</returns>
	/// <param name="inFrameStart">Номер кадра, с которого начать.</param>
	/// <param name="inFrameEnd">Номер кадра, к которому идти.</param>
	/// <param name="floop">Повтор анимации.</param>
	/// <param name="lipsing">Если персонаж говорит, то "=true" .</param>
	public float PlayAnimation(int inFrameStart, int inFrameEnd, bool floop = false, bool lipsing = false) {
		// Example: PlayAnimation(5, 10) at 8 fps gives frameStart 4, frameEnd 9 and a return value
		// of 6 / 8 = 0.75 s.
		objectAnimate.Clear();

		frameStart = inFrameStart - 1;
		frameEnd = inFrameEnd - 1;

		// The start frame is applied here before the played flags are cleared below, so the first
		// Update applies it again.
		if(!noFrameRate)
			ApplyFrame(frameStart, true);

		// An end of -1 plays through to the last frame of the timeline.
		if(inFrameEnd == -1)
			frameEnd = countFrame - 1;

		this.looping = floop;
		startTime = Main.instance.TimeSinceAppStart();
		play = true;

		for(int i = frameStart; i <= frameEnd; i++)
			timeLine.frames[i].played = false;

		//Время проигрывания анимации.
		float animTime = 0f;
		animTime = (float)(frameEnd - frameStart + 1) / frameRate;
		// Without frame-rate playback the start frame is applied and playback stops immediately.
		if(noFrameRate) StopAnimation(inFrameStart);

		return animTime;
	}

	//stopFrame с единицы
	/// <summary>
	/// Останавливает последующее проигрывание MULT
	/// </summary>
	public void StopAnimation(int stopFrame, bool save = false) {
		// save, or a stopFrame of 0 or less, applies every frame from frameStart to the last frame
		// of the timeline, not just to frameEnd. Otherwise only the 1-based stopFrame is applied.
		// Frames already played are skipped unless looping.
		if(save) {
			for(int i = frameStart, endFrame = countFrame; i < endFrame; i++)
				ApplyFrame(i);
		} else {
			if(stopFrame > 0)
				ApplyFrame(stopFrame - 1);
			else {
				for(int i = frameStart, endFrame = countFrame; i < endFrame; i++)
					ApplyFrame(i);
			}
		}
		play = false;
		startTime = Main.instance.TimeSinceAppStart();
		AudioSource audio = gameObject.GetComponent<AudioSource>();
		if(audio != null)
			audio.clip = null;
		timeStop = Main.instance.TimeSinceAppStart();
	}
}
