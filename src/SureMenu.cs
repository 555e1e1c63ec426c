/*
 * Confirmation before a new game. No returns to MAIN. Yes on mobile opens ControlMenu. Elsewhere,
 * Yes hides the menus, forces the kiddy interface, saves settings, stops music and plays the INTRO
 * video with NewGame.
 */
using UnityEngine;

[AddComponentMenu("QuestEditor/Menus/SureMenu")]
public class SureMenu : UIControl
{
    public override void Show(bool show, bool attenuate = true)
    {
        base.Show(show, attenuate);
    }

    public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
        switch (reciever.name)
        {
            case "No":
                Show(false);
                GetControl("../MAIN").Show(true);
                return true;

            case "Yes":
                // The mobile branch returns early, so none of the new-game steps below run there.
                if (Main.isMobile)
                {
                    Show(false, false);
                    GetControl("../ControlMenu").Show(true, true);
                    return true;
                }
                GetControl("../").Show(false, false);
                Show(false, false);
                // The interface is set before SettingsSave, so the saved settings include kiddy.
                Main.instance.SettingsSetInterface(UIInterfaceType.kiddy);
                Main.instance.SettingsSave();
                Main.instance.MusicSetMusic(null);
                
                Main.ui.ShowVideo("INTRO", "NewGame");
                return true;

        }

        return true;
    }
}
