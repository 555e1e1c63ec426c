/*
 * Plays a named clip from Resources with a separate audio clip and optional JSON subtitles, then
 * decides what follows when playback ends or is skipped. Load has to run before Play: it stops
 * current playback, picks the audio, video and subtitle assets, and stores the uiShow target.
 * Update polls the player every frame. Once a clip is assigned but not playing, it calls click(),
 * which stops playback and either hides this control, shows a sibling control, or asks the fader
 * for "NewGame" or "Continue". The fader's event comes back through OnUIEvent. Subtitles are
 * matched against the player time on each frame.
 */
using UnityEngine;
using System.Runtime.Serialization;
using System.Collections.Generic;

#pragma warning disable 0649
public class Video : UIControl
{
    UnityEngine.Video.VideoClip videoClip;
    AudioClip audioClip;
    UnityEngine.Video.VideoPlayer videoPlayer;
    AudioSource audioPlayer;
    TextAsset subText;
    /// <summary>
    /// Null when the clip has no subtitle asset; Update then skips all subtitle handling.
    /// </summary>
    subtitles subtitlesVideo;

    public UnityEngine.UI.Text textSkip;

    public bool showTime = false;
    public double currentTime = 0;

    public  GameObject skip;

    /// <summary>
    /// Where click() leads once the video is done; null means only hide this control.
    /// </summary>
    string uiShow;


    /// <summary>
    /// Shape that JsonUtility fills from the subtitle asset: an object with a "subs" array.
    /// </summary>
    [System.Serializable]
    class subtitles
    {
        [DataMember]
        public List<subtitle> subs;
    }

    /// <summary>
    /// One subtitle, shown while the player time lies within startTime..stopTime inclusive; its id
    /// is hashed to look up the displayed string.
    /// </summary>
    [System.Serializable]
    class subtitle
    {
        [DataMember]
        public double startTime;
        [DataMember]
        public double stopTime;
        [DataMember]
        public string id;
    }

    void Awake()
    {
        videoPlayer = GetComponent<UnityEngine.Video.VideoPlayer>();
        audioPlayer = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Hiding stops playback and clears both players' clips, so the end check in Update (clip !=
    /// null) no longer calls click().
    /// </summary>
    public override void Show(bool show, bool attenuate = true)
    {
        base.Show(show, attenuate);

        if (!show)
        {
            Stop();
            videoPlayer.clip = null;
            audioPlayer.clip = null;
            videoClip = null;
            audioClip = null;
        }
        else
        {
            Main.ui.SetShowCursor(true);
            skip.gameObject.SetActive(true);
            videoPlayer = GetComponent<UnityEngine.Video.VideoPlayer>();
            audioPlayer = GetComponent<AudioSource>();
        }
    }

    /// <summary>
    /// Stops playback, then dispatches on uiShow. For "NewGame" and "Continue" the control stays
    /// shown and the fader receives the event name, which returns later through OnUIEvent. A
    /// non-null uiShow matching none of the three cases only stops playback.
    /// </summary>
    public void click()
    {
        Stop();
        if (uiShow != null)
        {
            if (uiShow == "MainMenu")
            {
                Show(false, true);
                videoPlayer.clip = null;
                GetControl("../" + uiShow).Show(true, true);
            }
            if (uiShow == "NewGame")
            {
                GetControl("../fader").GetComponent<UIFader>().Set(Utils.GetHashPositive("loading"), "NewGame");
            }
            if (uiShow == "Continue")
            {
                GetControl("../fader").GetComponent<UIFader>().Set(Utils.GetHashPositive("loading"), uiShow);
            }
        }
        else
        {
            Show(false, true);
            videoPlayer.clip = null;
        }
    }


    // A click skips the video to what follows its end (the skip button's call).
    public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
        click();
        return true;
    }

    public override bool OnUIEvent(string eventName)
    {
        switch (eventName)
        {
            case "Continue":
                Show(false, false);
                Main.instance.ContinueGame();
                if (Main.isMobile)
                {
                    // PlayerPrefs.GetInt returns 0 for a missing key, so the rating prompt keeps
                    // appearing on mobile until a nonzero "Rate" is stored.
                    int gaveFeedback = PlayerPrefs.GetInt("Rate");

                    if (gaveFeedback == 0)
                    {
                        GetControl("../RateUs").Show(true, true);
                    }
                }

                return true;

            case "NewGame":
                Show(false, true);
                videoPlayer.clip = null;
                Main.instance.NewGame();
                return true;
        }

        return false;
    }

    public void Load(string nameFile, string inUiShow = null)
    {
        audioPlayer.Pause();
        videoPlayer.Stop();
        audioPlayer.Stop();
        audioPlayer.clip = null;

        uiShow = inUiShow;

        string languageSuffix = "_EN";
        if (Main.instance.language == Main.Lang.RU) languageSuffix = "_RU";

        // For nameFile "intro", Videos/S/intro is tried first, then Videos/S/intro_RU or
        // Videos/S/intro_EN; every language other than RU uses _EN.
        audioClip = (Resources.Load("Videos/S/" + nameFile) as AudioClip) ?? (Resources.Load("Videos/S/" + nameFile + languageSuffix) as AudioClip);

        videoClip = Resources.Load("Videos/V/" + nameFile) as UnityEngine.Video.VideoClip;

        audioPlayer.clip = audioClip;
        videoPlayer.clip = videoClip;
        
        subText = Resources.Load("Videos/T/" + nameFile) as TextAsset;
        // With no asset under Videos/T, subText is null, reading .text throws, and the catch
        // leaves the video without subtitles.
        try
        {
            subtitlesVideo = JsonUtility.FromJson<subtitles>(subText.text);
        }
        catch (System.NullReferenceException)
        {
            subtitlesVideo = null;
        }
    }

    public void Update()
    {
        textSkip.text = Main.strings.GetString(Utils.GetHashPositive(textSkip.name));
        // Treats a clip that is still assigned but no longer playing as finished.
        if (!videoPlayer.isPlaying && videoPlayer.clip != null)
        {
            click();
        }

        if (showTime)
        {
            currentTime = videoPlayer.time;
        }

        if (subtitlesVideo == null)
            return;

        // The first entry whose range holds the time sets the subtitle and ends the loop, and each
        // non-matching entry before it calls Remove. With entries 0–2 and 3–5 at time 4, the first
        // removes and the second sets; if no range matches, the subtitle ends up removed.
        foreach (subtitle textSub in subtitlesVideo.subs)
        {
            if (videoPlayer.time >= textSub.startTime && videoPlayer.time <= textSub.stopTime)
            {
                Main.subtitles.SetT(Utils.GetHashPositive(textSub.id));
                break;
            }
            else
            {
                Main.subtitles.Remove();
            }
        }
    }

    public bool isPlaying()
    {
        return videoPlayer.isPlaying;
    }

    public void Play()
    {
        // Routes audio track 0 of the video through audioPlayer, which also starts the audio clip
        // chosen in Load.
        videoPlayer.audioOutputMode = UnityEngine.Video.VideoAudioOutputMode.AudioSource;
        videoPlayer.EnableAudioTrack(0, true);
        videoPlayer.SetTargetAudioSource(0, audioPlayer);
        videoPlayer.Prepare();

        videoPlayer.Play();
        audioPlayer.Play();
    }

    public bool IsPlay()
    {
        return videoPlayer.isPlaying;
    }

    public void Stop()
    {
        skip.gameObject.SetActive(false);
        Main.subtitles.Remove();
        videoPlayer.Stop();
        audioPlayer.Stop();
    }

    public void Skip()
    {
        Stop();
        Show(false, true);
    }

    /// <summary>
    /// Length in seconds of the clip chosen by Load; it needs Load to have found a video clip.
    /// </summary>
    public float getDuration()
    {
        return (float)videoClip.length;
    }
}
#pragma warning restore 0649
