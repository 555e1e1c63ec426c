/*
 * Gamepad settings panel. Its only handled tap is Back, which shows settingsMenu without a fade
 * and hides this panel. Every tap, handled or not, is reported as consumed.
 */
using UnityEngine;

[AddComponentMenu("QuestEditor/Menus/PadMenu")]
public class PadMenu : UIControl
{
    public override void SceneObjectInitialize()
    {
        base.SceneObjectInitialize();
    }

    public override void Show(bool show, bool attenuate = true)
    {
        base.Show(show, attenuate);
    }

    public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
        switch (reciever.name) 
        {
            case "Back":
                GetControl("../settingsMenu").Show(true, false);
                Show(false, false);
                return true;
        }

        return true;
    }
}
