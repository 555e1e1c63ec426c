/*
 * Panel around a UIVideo child at "RUS/Video" that starts playback when shown. Any tap reveals the
 * Skip control. Tapping Skip, or the video no longer playing during SceneObjectUpdate, asks the
 * fader for "faderNewGame". OnUIEvent answers that event by stopping the video, hiding the panel
 * and starting a new game. Right clicks are consumed.
 */
using UnityEngine;

#pragma warning disable 0649
public class VideoPanel : UIControl
{
    UIVideo video;

    public VideoPanel()
    {
    }

    public override void Show(bool show, bool attenuate = true)
    {
        // The video is looked up here on each Show, so SceneObjectUpdate and OnUIEvent rely on
        // Show having run first.
        video = this.GetControl<UIVideo>("RUS/Video");
        video.Show(show, attenuate);
        if (show)
        {
            video.Play();
        }
        base.Show(show, attenuate);
    }


    public override bool OnRightMouseDownHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
        return true;
    }

    public override bool OnTapBeginHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
        GetControl("Skip").Show(true, true);

        switch (reciever.name)
        {
            case "Skip":
                GetControl("../fader").GetComponent<UIFader>().Set(Utils.GetHashPositive("loading"), "faderNewGame");
                return true;
            default:
                return true;
        }
    }

    public override bool OnUIEvent(string eventName)
    {
        switch (eventName)
        {
            case "faderNewGame":
                video.Stop();
                Show(false, false);
                Main.instance.NewGame();
                return true;
        }

        return false;
    }

    /// <summary>
    /// Once the video stops playing, this sends the fader the same "faderNewGame" request as the
    /// Skip button.
    /// </summary>
    public override void SceneObjectUpdate() 
    {
        if (!video.IsPlay())
        {
            GetControl("../fader").GetComponent<UIFader>().Set(Utils.GetHashPositive("loading"), "faderNewGame");
        }
    }
}
