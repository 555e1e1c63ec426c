/*
 * Plays a run of child screens named screen1, screen2 and so on, one after another, with the
 * attached audio source playing while the control is visible. Begin counts the screens, hides them
 * and primes the timer. The per-frame update then runs a 0-to-1 timer for each screen, scrolls
 * that screen's content and hides the whole control after the last screen. A tap jumps the timer
 * to its end.
 */
using UnityEngine;

public class Credits : UIControl 
{
	/// <summary>
	/// Count of consecutive screenN children found by Begin; currentFrame is a zero-based index
	/// into them and is -1 before the first screen.
	/// </summary>
	int numFrames;
	int currentFrame;
	/// <summary>
	/// Progress through the current screen, clamped to [Epsilon, 1]; a value of exactly 1 makes the
	/// next update advance.
	/// </summary>
	float time;
	
	override public void Show(bool show, bool attenuate = true)
	{
		base.Show(show, attenuate);
		if (show == false)
		{
			GetComponent<AudioSource>().Stop();
		}
		else 
		{
			GetComponent<AudioSource>().volume = Main.instance.SettingsGetVolume();
			GetComponent<AudioSource>().Play();
		}
	}

	public void	Begin(bool skipQuitScreen)
	{
		numFrames = 0;
		
		currentFrame = -1;

		// Starting at 0 instead of -1 skips screen1: with three screens, the first update hides
		// screen1 and shows screen2.
		if (skipQuitScreen == true)
			currentFrame++;
		
		while (null != GetControl("screen" + (numFrames + 1)))
		{
			numFrames++;
		}
			
		for (int i = 0; i < numFrames; i++)
		{
			GetControl("screen" + (i + 1)).Show(false, false);
		}
		
		// A value of 1 makes the very next update show the first screen to be played.
		time = 1.0f;
		
		Show(true, false);
	}
	
	override public void SceneObjectUpdate()
	{
		base.SceneObjectUpdate();
		
		if (false == Visible)
		{
			return;
		}
			
		if (1.0f == time)
		{
			// Past the last screen the whole control fades out; with no screens at all this
			// happens on the first update.
			if (currentFrame + 1 >= numFrames)
			{
				Show(false, true);
				return;
			}
			
			if (currentFrame >= 0)
			{	
				GetControl("screen" + (currentFrame + 1)).Show(false, true);
			}
			currentFrame++;
			
			time = 0.0f;

			GetControl("screen" + (currentFrame + 1)).Show(true, true);
			
			UIControl screen = GetControl("screen" + (currentFrame + 1));
			
			for (int i = 0; i < screen.transform.childCount; i++)
			{
				AnimatedSceneObject		control = screen.transform.GetChild(i).GetComponent<AnimatedSceneObject>();
				if (null != control)
				{
					control.PlayAnimation(Utils.GetHashPositive("PLAY"));
				}
			}
			
			screen = screen.GetControl("content");
			if (null != screen)
			{
				for (int i = 0; i < screen.transform.childCount; i++)
				{
					AnimatedSceneObject control = screen.transform.GetChild(i).GetComponent<AnimatedSceneObject>();
					if (null != control)
					{
						control.PlayAnimation(Utils.GetHashPositive("PLAY"));
					}
				}
			}
		}
		
		if (currentFrame >= 0 && currentFrame < numFrames)
		{
			// Every screenN needs a CreditsScreen component, since its frameRate and scroll are
			// read here.
			CreditsScreen	control = GetControl<CreditsScreen>("screen" + (currentFrame + 1));
			
			// With the default frameRate of 0.5 the timer reaches 1 after about two seconds.
			time += Time.smoothDeltaTime * control.frameRate;
			
			if (control.scroll > 0.0f)
			{
				Vector3	vector = control.GetControl("content").gameObject.transform.localPosition;
				// The content's y follows the timer: scroll 0.5 on a renderer 10 units tall puts
				// it at y = 5 when time is 1.
				vector.y = time * control.scroll * control.GetComponent<Renderer>().bounds.size.y;
				control.GetControl("content").gameObject.transform.localPosition = vector;
			}
		}
			
		// The lower bound keeps time above zero. The upper bound makes the exact comparison with
		// 1.0 succeed once a screen has run out.
		time = Utils.Clamp(time, Mathf.Epsilon, 1.0f);	
	}
	
	override public void UpdateText()
	{		
		base.UpdateText();
		
		bool	rus = Main.Lang.RU == Main.instance.language;
		int		j = 1;
		while (null != GetControl("screen" + j))
		{
			UIControl	ru = GetControl("screen" + j + "/RUS");
			UIControl	en = GetControl("screen" + j + "/ENG");
			if (null != ru)
			{
				ru.Show(rus, false);
			}
			if (null != en)
			{
				en.Show(!rus, false);
			}
			j++;
		}
	}
	
	/// <summary>
	/// Makes the next update advance to the following screen, or close the control after the last;
	/// OnTapHandler calls it for any tap.
	/// </summary>
	public void		Skip()
	{
		time = 1.0f;
	}
	
	public override bool OnUIEvent(string eventName)
	{
		switch (eventName)
		{
			default:
				break;
		}
		return false;	
	}
	
	override public bool	OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		Skip();
		return true;
	}	
}
