/*
 * Base for scene objects that play named animations. Subclasses supply the animations through
 * GetEnumerator and override GetNumFrames and ApplyFrame. On each update the frame comes from
 * elapsed time times frameRate, or from the AudioSource position when the animation has a clip.
 * The animation ends when it runs past its last frame without looping, or when the audio stops.
 * Disabling stops the audio, and enabling resumes from frameIndex. Animations are addressed by the
 * positive hash of their name, and 0 means none.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BaseAnimatedSceneObject : SceneObject {

	/// <summary>
	/// frameRate is in frames per second. skip allows SkipAnimation to jump to the last frame of a
	/// non-looping animation.
	/// </summary>
	[Serializable]
	public class Animation {
		public string name;
		public bool loop;
		public bool skip;
		public AudioClip audioClip;
		public float frameRate = 8.0f;
	}

	private float startTime;

	/// <summary>
	/// Either an index, such as "2" for the third animation, or an animation name.
	/// </summary>
	public string startAnimation;

	public virtual Animation currentAnimation { get { return null; } set { } }

	/// <summary>
	/// Subclasses yield their animations here. GetAnimation, FindAnimation and GetNumAnimations
	/// walk this object with foreach.
	/// </summary>
	public virtual IEnumerator GetEnumerator() {
		return null;
	}

	public void OnDisable() {
		if(currentAnimation != null)
			InvalidateAnimation();
	}

	public void OnEnable() {
		if(currentAnimation != null)
			ValidateAnimation();
	}

	/// <summary>
	/// Gives unnamed animations the names "unnamed0", "unnamed1" and so on, then warns about any
	/// two names with the same hash, since lookups go by hash.
	/// </summary>
	public override void SceneObjectInitialize() {
		base.SceneObjectInitialize();

		currentAnimation = null;

		int index = 0;
		for(;;) {
			Animation animation = GetAnimation(index);
			if(animation == null)
				break;
			if(String.IsNullOrEmpty(animation.name))
				animation.name = "unnamed" + index;
			index++;
		}

		for(int i = 0;; i++) {
			Animation animation0 = GetAnimation(i);
			if(animation0 == null)
				break;
			for(int j = i + 1;; j++) {
				Animation animation1 = GetAnimation(j);
				if(animation1 == null)
					break;
				if(animation1.name.GetHashPositive() == animation0.name.GetHashPositive())
					Debug.LogErrorFormat("String hash collision in animation-names ({0},{1}) in {2}", animation0.name, animation1.name, this);
			}
		}

		// Only assigns the start animation. Playback begins in SceneObjectSetup or OnEnable.
		if(!String.IsNullOrEmpty(startAnimation)) {
			int animationIndex;
			Animation animation;
			if(Int32.TryParse(startAnimation, out animationIndex))
				animation = GetAnimation(animationIndex);
			else
				animation = FindAnimation(startAnimation);
			if(animation != null)
				AssignAnimation(animation);
		}

		line = gameObject.GetComponent<AnimateLine>();
		if(line != null) Debug.Log("AnimateLine");
	}

	/// <summary>
	/// Setup starts playback only on an active object. An inactive one waits for OnEnable.
	/// </summary>
	public override void SceneObjectSetup() {
		if(currentAnimation != null && gameObject.activeSelf)
			ValidateAnimation();
	}
	private AnimateLine line;

	public override void SceneObjectUpdate() {
		base.SceneObjectUpdate();

		if(currentAnimation != null) {
			if(!AdvanceAnimation())
				InvalidateAnimation();
		}

	}

	/// <summary>
	/// Last applied frame, or -1 when none has been applied yet.
	/// </summary>
	int frameIndex = -1;

	virtual protected int GetNumFrames() {
		return 0;
	}

	virtual protected void ApplyFrame(int frameIndex) {
	}

	/// <summary>
	/// Uses the same end rules as AdvanceAnimation but applies no frame.
	/// </summary>
	bool IsPlaying() {
		if(currentAnimation == null)
			return false;
		if(!currentAnimation.audioClip) {
			float frame = (Main.instance.TimeSinceAppStart() - startTime) * currentAnimation.frameRate;
			// Example: 4 frames at 8 fps end when frame reaches 5, at 0.625 s, so the last frame
			// stays up for two frame periods.
			if(frame >= GetNumFrames() + 1 && !currentAnimation.loop)
				return false;
		} else {
			AudioSource audioSource = AudioSource(false);
			if(audioSource == null)
				return false;
			if(!audioSource.isPlaying || audioSource.time + Mathf.Epsilon >= audioSource.clip.length)
				return false;
		}
		return true;
	}

	bool AdvanceAnimation() {
		if(currentAnimation == null)
			return false;

		bool isPlaying = true;

		float frame = 0;
		// Without a clip, time drives the frame, and a looping animation restarts its clock. With
		// a clip, the frame is time / length times the frame count. For example, 4 frames, a 2 s
		// clip and a time of 1.2 s give frame 2.4, shown as frame 2.
		if(!currentAnimation.audioClip) {
			frame = (Main.instance.TimeSinceAppStart() - startTime) * currentAnimation.frameRate;
			if(frame >= GetNumFrames() + 1) {
				if(!currentAnimation.loop)
					isPlaying = false;
				else {
					frame = 0;
					startTime = Main.instance.TimeSinceAppStart();
				}
			}
		} else {
			AudioSource audioSource = AudioSource(false);
			if(audioSource) {
				frame = GetNumFrames();
				if(!audioSource.isPlaying)
					isPlaying = false;
				else if(audioSource.clip.length > Mathf.Epsilon) {
					frame = (audioSource.time / audioSource.clip.length) * GetNumFrames();
				}
			}
		}

		frameIndex = Utils.Clamp((int)frame, 0, GetNumFrames() - 1);
		ApplyFrame(frameIndex);

		// Example: frame 2 of 4 gives t = 50, which places the object at the midpoint. Mathf.Lerp
		// clamps, so frames past the end stay at pointTwo.
		if(line != null) {
			float t = frame * 100 / GetNumFrames();
			transform.position = new Vector2(Mathf.Lerp(line.pointOne.x, line.pointTwo.x, t * 0.01f), Mathf.Lerp(line.pointOne.y, line.pointTwo.y, t * 0.01f));
		}

		return isPlaying;
	}

	/// <summary>
	/// Stops the clip and clears it from the source. The first call to AudioSource() adds the
	/// component if it is missing.
	/// </summary>
	protected virtual void InvalidateAnimation() {
		if(currentAnimation != null && currentAnimation.audioClip)
			AudioSource().Stop();
		if(AudioSource(false) && AudioSource().clip) {
			AudioSource().Stop();
			AudioSource().clip = null;
		}
	}

	/// <summary>
	/// Resumes from frameIndex. For example, frameIndex 3 at 8 fps moves startTime back 0.375 s, so
	/// the first frame computed is 3 again. With a clip, the playback position is set in proportion
	/// to the frame.
	/// </summary>
	protected virtual void ValidateAnimation() {
		if(currentAnimation.audioClip == null) {
			if(frameIndex >= 0 && currentAnimation.frameRate > Mathf.Epsilon) {
				startTime = Main.instance.TimeSinceAppStart() - frameIndex / currentAnimation.frameRate;
			} else {
				startTime = Main.instance.TimeSinceAppStart();
			}
		} else {
			AudioSource().clip = currentAnimation.audioClip;
			AudioSource().volume = Main.instance.SettingsGetVolume();
			AudioSource().loop = currentAnimation.loop;
			AudioSource().playOnAwake = false;
			if(frameIndex >= 0) {
				AudioSource().time = frameIndex * currentAnimation.audioClip.length / GetNumFrames();
			} else {
				AudioSource().time = 0;
			}
			AudioSource().Play();
		}
		// Applies the frame at once, without waiting for the next update.
		AdvanceAnimation();
	}

	/// <summary>
	/// Resets the clock and the frame without starting audio; callers must call ValidateAnimation
	/// for that. It returns the clip length, or (frames + 1) / frameRate, for example 5 / 8 = 0.625
	/// s, or 0 below 1 fps.
	/// </summary>
	float AssignAnimation(Animation newAnimation) {
		if(currentAnimation != null)
			InvalidateAnimation();
		currentAnimation = null;
		frameIndex = -1;
		startTime = Main.instance.TimeSinceAppStart();

		currentAnimation = newAnimation;
		if(currentAnimation == null)
			return 0;
		if(currentAnimation.audioClip != null)
			return currentAnimation.audioClip.length;
		if(currentAnimation.frameRate < 1.0f)
			return 0;
		return (GetNumFrames() + 1) / currentAnimation.frameRate;
	}

	public float PlayAnimation(Animation animation) {
		float animTime = AssignAnimation(animation);
		if(currentAnimation != null && gameObject.activeSelf)
			ValidateAnimation();
		return animTime;
	}

	public override float PlayAnimation(int animationId) {
		Animation animation = FindAnimation(animationId);
		// "next" picks the animation after the current one and wraps around. With none current it
		// picks index 1. An id that is not found and is not "next" clears the animation and
		// returns 0.
		if(animation == null && Utils.GetHashPositive("next") == animationId) {
			int i = 0;
			foreach(Animation animation0 in this) {
				if(currentAnimation == null || currentAnimation == animation0) {
					i = (i + 1) % GetNumAnimations();
					animation = GetAnimation(i);
					break;
				}
				i++;
			}
		}
		return PlayAnimation(animation);
	}

	/// <summary>
	/// Shows the last frame, then clears the current animation.
	/// </summary>
	public override bool SkipAnimation() {
		if(currentAnimation != null && !currentAnimation.loop && currentAnimation.skip) {
			if(GetNumFrames() > 0) {
				ApplyFrame(GetNumFrames() - 1);
			}
			AssignAnimation(null);
			return true;
		}
		return false;
	}

	public override bool ListenAnimation() {
		return IsPlaying();
	}

	public void ExportAnimation(ref int animationId, ref int frameIndex) {
		animationId = 0;
		frameIndex = 0;
		if(currentAnimation != null) {
			animationId = Utils.GetHashPositive(currentAnimation.name);
			frameIndex = this.frameIndex;
		}
	}

	public void ImportAnimation(int animationId, int frameIndex) {
		Animation animation = FindAnimation(animationId);
		if(animation != null) {
			AssignAnimation(animation);
			// The stored frame is used the next time ValidateAnimation runs.
			if(frameIndex >= 0) // -1 means 'don't change'
				this.frameIndex = frameIndex;
		}
	}

	protected Animation GetAnimation(int index) {
		int i = 0;
		foreach(Animation animation0 in this) {
			if(i == index)
				return animation0;
			i++;
		}
		return null;
	}

	protected Animation FindAnimation(string name) {
		if(name != null) {
			foreach(Animation animation in this) {
				if(animation.name == name)
					return animation;
			}
		}
		return null;
	}

	/// <summary>
	/// An id of 0 never matches, since 0 stands for no animation.
	/// </summary>
	protected Animation FindAnimation(int id) {
		if(id != 0) {
			foreach(Animation animation in this) {
				if(animation.name.GetHashPositive() == id)
					return animation;
			}
		}
		return null;
	}

	public int GetCurrentAnimation() {
		if(currentAnimation != null)
			return currentAnimation.name.GetHashPositive();
		return 0;
	}

	public int GetCurrentFrame() {
		return frameIndex;
	}

	/// <summary>
	/// Counts every entry, null ones included.
	/// </summary>
	protected int GetNumAnimations() {
		int n = 0;
		foreach(Animation animation in this) {
			if(animation == null)
				n++;
			else
				n++;
		}
		return n;
	}

	/// <summary>
	/// Adds the component when it is missing unless false is passed.
	/// </summary>
	protected AudioSource AudioSource(bool createIfNotExists = true) {
		AudioSource audioSource = gameObject.GetComponent<AudioSource>();
		if(audioSource == null && createIfNotExists) {
			audioSource = gameObject.AddComponent<AudioSource>();
		}
		return audioSource;
	}

	protected SpriteRenderer SpriteRenderer(bool createIfNotExists = true) {
		SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		if(spriteRenderer == null && createIfNotExists) {
			spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
		}
		return spriteRenderer;
	}
}
