/*
 * Animates a scene object by swapping sprites. It feeds its animations list to the base class's
 * enumeration, reports the current animation's sprite count as the frame count, and sets the
 * SpriteRenderer's sprite for each new frame index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AnimatedSceneObject : BaseAnimatedSceneObject {

	[Serializable]
	public class SpriteAnimation : Animation {
		public Sprite[] sprites;
	}

	public List<SpriteAnimation> animations;

	private SpriteAnimation _currentAnimation = null;

	public override Animation currentAnimation {
		get { return _currentAnimation; }
		// Assigning an Animation that is not a SpriteAnimation throws InvalidCastException.
		set { _currentAnimation = (SpriteAnimation)value; }
	}

	public override IEnumerator GetEnumerator() {
		if(animations == null)
			animations = new List<SpriteAnimation>();
		for(int i = 0; i < animations.Count; i++)
			yield return animations[i];
	}

	/// <summary>
	/// Forgets the last applied index, so the frame is shown again once the animation resumes.
	/// </summary>
	protected override void InvalidateAnimation() {
		animatedFrameIndex = -1;
		base.InvalidateAnimation();
	}

	protected override void ValidateAnimation() {
		base.ValidateAnimation();
	}

	protected override int GetNumFrames() {
		if(_currentAnimation == null || _currentAnimation.sprites == null)
			return 0;
		return _currentAnimation.sprites.Length;
	}

	int animatedFrameIndex = -1;

	/// <summary>
	/// Repeat calls with the same index do nothing. An index outside the sprite array leaves the
	/// current sprite in place.
	/// </summary>
	protected override void ApplyFrame(int frameIndex) {
		if(animatedFrameIndex == frameIndex)
			return;
		animatedFrameIndex = frameIndex;

		Sprite sprite = null;
		if(frameIndex == -1)
			return;
		if(frameIndex < GetNumFrames()) {
			sprite = _currentAnimation.sprites[frameIndex];
		}
		if(sprite) {
			SpriteRenderer(true).sprite = sprite;
		}
	}
}
