/*
 * The main menu. On show it greys out Continue when no game can be continued, starts its music and
 * caches the background and moon controls, which the per-frame update scrolls and pulses. Taps
 * route to a new game, settings, credits, quit and load. Continue goes through a fader whose
 * "faderContinueGame" event comes back to OnUIEvent to start the game.
 */
using UnityEngine;

public class MainMenu : UIControl 
{
	public AudioClip 			music;
	
	UIControl		background;
	UIControl		moon;
	/// <summary>
	/// The background completes one scroll cycle every 50 seconds.
	/// </summary>
	const   float   backgroundSpeed = (1.0f / 50.0f);
	const   float   moonSpeed = 0.075f;
	const   float   moonPower = 0.25f;
	Texture3D volumeTexture;
	public TextAsset volumeNoise; 
	public Texture2D maskTexture;

	const int size = 128;
	const int depth = 32;

	override public void	Show(bool show, bool attenuate = true)
	{
		base.Show(show, attenuate);
		
		if (true == show)
		{
			if (Main.instance.CanContinueGame() == false)
			{
				GetControl("MAIN/continueGame").Show(false, true);
				GetControl("MAIN/continueGameGrayed").Show(true, true);
			}
			else
			{
				GetControl("MAIN/continueGame").Show(true, true);
				GetControl("MAIN/continueGameGrayed").Show(false, true);
			}

			Main.instance.MusicSetMusic(music);		
			
			// background and moon stay null until the first Show(true), so until then the update
			// animates nothing.
			background = GetControl("background");
			moon = GetControl("moon");
		}
	}
	
	override public void UpdateText()
	{
		base.UpdateText();
            
		if (Main.instance.language == Main.Lang.RU)
		{
			GetControl("LOGO/RUS").Show(true, false);
			GetControl("LOGO/ENG").Show(false, false);
		}
		else
		{
			GetControl("LOGO/RUS").Show(false, false);
			GetControl("LOGO/ENG").Show(true, false);
		}
	}
	
	override public void SceneObjectUpdate()
	{
		base.SceneObjectUpdate();	
		
		if (null != background)
		{
			// The fractional cycle position is offset by 25 seconds, so it is 0.5 at start. The
			// background shifts left by up to half its scaled sprite width, then jumps back.
			float	speed = (Main.instance.TimeSinceAppStart() + 25.0f) * backgroundSpeed;
			speed -= (int)speed;

			Vector3	vector = background.transform.localPosition;
			vector.x = -0.5f * speed * background.FindSpriteSize().x * background.transform.localScale.x;
			background.transform.localPosition = vector;
		}
		
		if (null != moon)
		{
			float	speed = Main.instance.TimeSinceAppStart() * moonSpeed;
			speed -= (int)speed;
            // Triangle wave over about 13.3 seconds (1 / 0.075): a cycle position of 0.25 gives
            // 0.5, and 0.5 gives the peak of 1.
            speed = 1.0f - Mathf.Abs(0.5f - speed) * 2.0f;
            speed = Utils.Delinearize(speed);
			// The eased value is centred on 0.5 and scaled by moonPower, so 1 gives a scale of
			// 1.125 and 0 gives 0.875.
			speed = 1.0f + (speed - 0.5f) * moonPower;
			Vector3	vector = moon.transform.localScale;			
			vector.x = speed;
			vector.y = speed;
			moon.transform.localScale = vector;
		}
	}

	public override bool OnUIEvent(string eventName)
	{
		switch (eventName)
		{
			// Raised by the fader started in the ContinueGame case. On mobile the sibling RateUs
			// control is then shown while the stored Rate preference is 0, which is also its value
			// when never set.
			case "faderContinueGame":
				Show (false, false);
				Main.instance.ContinueGame ();
			if(Main.isMobile)
			{
				int rate = PlayerPrefs.GetInt("Rate");
				if(rate == 0)
				{
					GetControl("../RateUs").Show (true, true);
				}
			}

				return true;
			default:
				break;
		}
		return false;	
	}

	override public bool	OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		switch(reciever.name) 
		{
			case "NewGame":
				GetControl("MAIN").Show(false, false);
				// A null current scene name starts a new game directly; any stored name goes
				// through sureMenu first.
				if (null == Main.instance.StatesFindCurrentSceneName())
				{
					// On mobile ControlMenu asks for the controls first and does the rest.
					if (Main.isMobile)
					{
						GetControl("ControlMenu").Show(true, true);
						break;
					}
					// Off mobile, the kiddy interface is stored and saved before the music stops
					// and the INTRO video plays with the NewGame event.
					GetControl("../MainMenu").Show(false, false);
					Main.instance.SettingsSetInterface(UIInterfaceType.kiddy);
					Main.instance.SettingsSave();
					Main.instance.MusicSetMusic(null);
					Main.ui.ShowVideo("INTRO", "NewGame");
				}
				else
				{
					GetControl("sureMenu").Show(true, true);
				}
				break;
			case "Settings":
				GetControl("MAIN").Show(false, false);
				GetControl("SettingsMenu").Show(true, true);
				break;
			case "ContinueGame":
				// Continuing is deferred: the fader shows its loading state and then raises
				// faderContinueGame.
				GetControl("../fader").GetComponent<UIFader>().Set(Utils.GetHashPositive("loading"), "faderContinueGame", true);
				break;
			case "Credits":
				// Begin(true) skips screen1 of the credits.
				GetControl<Credits>("../Credits").Begin(true);
				break;
			case "QuitGame":
				Application.Quit();
				break;
			case "LoadGame":
				GetControl<SaveLoadMenu>("SaveLoadMenu").SetLoadMode();
				GetControl("SaveLoadMenu").Show(true, true);
				break;
			default:
				break;
		}
		return true;
	}	
}
