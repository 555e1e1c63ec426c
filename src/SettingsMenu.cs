/*
 * Settings panel that shows the current options, writes changes through Main.instance and leads to
 * the save/load, gamepad and main menus. Show swaps the enabled and disabled Continue and Save
 * buttons depending on whether a scene exists. It then refreshes the controls from stored settings
 * when visible, or saves settings when hidden. Toggle taps flip a setting and call UpdateControls,
 * so the on-screen pair matches the stored value. Sliders write their value on drag or tap.
 */
using UnityEngine;

[AddComponentMenu("QuestEditor/Menus/SettingsMenu")]
public class SettingsMenu : UIControl
{
    public override void SceneObjectInitialize()
    {
        base.SceneObjectInitialize();
    }

    public override void Show(bool show, bool attenuate = true)
    {
        base.Show(show, attenuate);
        // With no scene loaded there is nothing to continue or save, so the Disabled versions of
        // both buttons are shown.
        if (null == Main.scene)
        {
            GetControl("ContinueGame").Show(false);
            GetControl("SaveGame").Show(false);
            GetControl("ContinueGameDisabled").Show(true);
            GetControl("SaveGameDisabled").Show(true);
        }
        else
        {
            GetControl("ContinueGame").Show(true);
            GetControl("SaveGame").Show(true);
            GetControl("ContinueGameDisabled").Show(false);
            GetControl("SaveGameDisabled").Show(false);
        }

        // Visible is read after base.Show, so it reflects the new state. Hiding the panel is the
        // point where settings are written out.
        if (Visible)
        {
            UpdateControls();
        }
        else
        {
            Main.instance.SettingsSave();
        }
    }

    public void UpdateControls()
    {
        // The left interface follows the active-object setting straight away, without a fade.
        InterfeceLeft interfaceLeft = Main.ui.InterfaceLeft();
        {
            interfaceLeft.Show(Main.instance.SettingsGetActiveObject(), false);
        }

        // Each option is drawn as a pair of controls with exactly one shown. Tapping either
        // control in a pair flips the same setting.
        if (Main.instance.SettingsGetSubtitles()) {
			GetControl("SubtitlesEnable").Show(true);
			GetControl("SubtitlesDisable").Show(false);
        }
        else {
			GetControl("SubtitlesEnable").Show(false);
			GetControl("SubtitlesDisable").Show(true);
        }

        if (Main.instance.SettingsGetActiveObject()) {
			GetControl("ActiveObjectEnable").Show(true);
			GetControl("ActiveObjectDisable").Show(false);
        }
        else {
			GetControl("ActiveObjectEnable").Show(false);
			GetControl("ActiveObjectDisable").Show(true);
        }

        // Any language other than EN shows the RU control.
        if (Main.instance.SettingsGetLanguage() == Main.Lang.EN) {
			GetControl("LanguageRU").Show(false);
			GetControl("LanguageEN").Show(true);
        }
        else {
			GetControl("LanguageRU").Show(true);
			GetControl("LanguageEN").Show(false);
        }

        // The Interface button plays the classic animation for oldschool and the simple animation
        // for every other interface type.
        if (Main.instance.SettingsGetInterface() == UIInterfaceType.oldschool)
        {
            GetControl<UISpeedButton>("Interface").PlayAnimation(Utils.GetHashPositive("classic"));
        }
        else
        {
            GetControl<UISpeedButton>("Interface").PlayAnimation(Utils.GetHashPositive("simple"));
        }

        // The sliders sit inside the containers X to X3 and are set from the stored settings each
        // time the controls refresh.
        GetControl("X/VolumeSlider").GetComponent<UISlider>().SetValue(Main.instance.SettingsGetVolume());
        GetControl("X1/musicVolumeSlider").GetComponent<UISlider>().SetValue(Main.instance.SettingsGetMusicVolume());
        GetControl("X2/SexVolumeSlider").GetComponent<UISlider>().SetValue(Main.instance.SettingsGetSexVolumeSlider());
        GetControl("X3/EfxVolumeSlider").GetComponent<UISlider>().SetValue(Main.instance.SettingsGetEfxVolume());
    }

    /// <summary>
    /// Each drag writes the slider's current value at once. Paths not listed are still reported as
    /// handled.
    /// </summary>
    public override bool OnDragHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
        if ("X/VolumeSlider" == path)
        {
            float volumeValue = reciever.GetComponent<UISlider>().GetValue();
            Debug.Log(volumeValue);
            Main.instance.SettingsSetVolume(volumeValue);
            return true;
        }

        if ("X1/MusicVolumeSlider" == path)
        {
            float volumeValue = reciever.GetComponent<UISlider>().GetValue();
            Main.instance.SettingsSetMusicVolume(volumeValue);
            return true;
        }

        if ("X2/SexVolumeSlider" == path)
        {
            float volumeValue = reciever.GetComponent<UISlider>().GetValue();
            Main.instance.SettingsSetSexVolumeSlider(volumeValue);
            return true;
        }

        if ("X3/EfxVolumeSlider" == path)
        {
            float volumeValue = reciever.GetComponent<UISlider>().GetValue();
            Main.instance.SettingsSetEfxVolume(volumeValue);
            return true;
        }
        return true;
    }

    public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
        switch (reciever.name)
        {
            // Signing out swaps the signed-in pair of buttons for the sign-in pair.
            case "GooglePlayInActiv":

                Main.instance.LogOutSocial();
                GetControl("../SettingsMenu/GooglePlayInActiv").Show(false);
                GetControl("../SettingsMenu/GooglePlayAchActiv").Show(false);
                GetControl("../SettingsMenu/GooglePlayIn").Show(true);
                GetControl("../SettingsMenu/GooglePlayAch").Show(true);

                return true;

            case "GooglePlayAchActiv":

                Main.instance.AchievementsUI();

                return true;

            case "GooglePlayIn":

                // The signed-in buttons are shown as soon as Authorization returns. No result is
                // read here.
                Main.instance.Authorization();
                GetControl("../SettingsMenu/GooglePlayInActiv").Show(true);
                GetControl("../SettingsMenu/GooglePlayAchActiv").Show(true);
                GetControl("../SettingsMenu/GooglePlayIn").Show(false);
                GetControl("../SettingsMenu/GooglePlayAch").Show(false);

                return true;

            // Both language buttons toggle between EN and RU rather than selecting their own
            // language, because only one of the pair is visible at a time.
            case "LanguageEN":
                
                if (Main.instance.SettingsGetLanguage() == Main.Lang.EN)
                {
                    Main.instance.SettingsSetLanguage(Main.Lang.RU);
                }
                else
                {
                    Main.instance.SettingsSetLanguage(Main.Lang.EN);
                }

                UpdateControls();
                return true;

            case "LanguageRU":
            
                if (Main.instance.SettingsGetLanguage() == Main.Lang.EN)
                {
                    Main.instance.SettingsSetLanguage(Main.Lang.RU);
                }
                else
                {
                    Main.instance.SettingsSetLanguage(Main.Lang.EN);
                }

                UpdateControls();
                return true;

            // All three subtitle taps invert the setting and redraw the controls, so a tap always
            // lands on the visible half of the pair.
            case "SubtitlesBack":

                Main.instance.SettingsSetSubtitles(!Main.instance.SettingsGetSubtitles());
            	UpdateControls();
            
            	return true;

            case "SubtitlesEnable":

                Main.instance.SettingsSetSubtitles(!Main.instance.SettingsGetSubtitles());
            	UpdateControls();

            	return true;

            case "SubtitlesDisable":

                Main.instance.SettingsSetSubtitles(!Main.instance.SettingsGetSubtitles());
            	UpdateControls();

            	return true;

            // Works like the subtitles pair: either visible control inverts the active-object
            // setting.
            case "ActiveObjectEnable":

                Main.instance.SettingsSetActiveObject(!Main.instance.SettingsGetActiveObject());
            	UpdateControls();

            	return true;

            case "ActiveObjectDisable":

                Main.instance.SettingsSetActiveObject(!Main.instance.SettingsGetActiveObject());
            	UpdateControls();

            	return true;

            // Any interface type other than oldschool becomes oldschool, and oldschool becomes
            // kiddy.
            case "InterfaceBack":

                if (Main.instance.SettingsGetInterface() == UIInterfaceType.oldschool)
                {
                    Main.instance.SettingsSetInterface(UIInterfaceType.kiddy);
                }
                else
                {
                    Main.instance.SettingsSetInterface(UIInterfaceType.oldschool);
                }
                UpdateControls();

                return true;

            // MAIN is shown before the parent "../" is hidden without a fade.
            case "ContinueGame":
                Show(false);
                GetControl("../MAIN").Show(true);
                GetControl("../").Show(false, false);
                return true;

            case "QuitGame":
                // Order matters: unload first, then write slot 0 (autosave), then silence the
                // music. The main menu is shown anew, so Continue follows the new autosave.
                Main.instance.UnloadGame();
                Main.instance.StatesSave(0);
                Main.instance.MusicSet(Utils.GetHashPositive("NULL"));
                Show(false);
                GetControl("../").Show(true, false);
                GetControl("../MAIN").Show(true);
                return true;

            // A tap on a slider writes its value the same way a drag does.
            case "VolumeSlider":
            {
                    float volumeValue = reciever.GetComponent<UISlider>().GetValue();
                    Main.instance.SettingsSetVolume(volumeValue);


                }

                return true;

            case "MusicVolumeSlider":
            {
                    float volumeValue = reciever.GetComponent<UISlider>().GetValue();
                    Main.instance.SettingsSetMusicVolume(volumeValue);
                }
                return true;


            case "SexVolumeSlider":
                Main.instance.SettingsSetSexVolumeSlider(reciever.GetComponent<UISlider>().GetValue());
                return true;

            case "EfxVolumeSlider":
            {
                    float volumeValue = reciever.GetComponent<UISlider>().GetValue();
                    Main.instance.SettingsSetEfxVolume(volumeValue);
                }
                return true;
            // The mode must be set before Show, because SaveLoadMenu.Show reads it to label the
            // slots and enable their colliders.
            case "SaveGame":
                this.GetControl<SaveLoadMenu>("../SaveLoadMenu").SetSaveMode();
                GetControl("../SaveLoadMenu").Show(true);
                this.Show(false, false);
                return true;

            case "LoadGame":
                // Load mode lets the autosave slot be tapped and turns off empty slots.
                this.GetControl<SaveLoadMenu>("../SaveLoadMenu").SetLoadMode();
                GetControl("../SaveLoadMenu").Show(true);
                this.Show(false, false);
                return true;

            case "GamePadConfigurate":
                // PadMenu's Back button reverses this change.
                GetControl("../PadMenu").Show(true, false);
                Show(false, false);
                return true;
        }

        return true;
    }
}
