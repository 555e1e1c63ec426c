/*
 * Plays a voice line for a text id and animates the speaker from its loudness. Set stops the
 * previous line, records the speaking controller and an optional animated object, loads the clip
 * from a resource path derived from the text id, picks a mixer group, and returns the line's
 * duration. Without a clip, that duration is estimated from the subtitle length. Each Update
 * samples the spectrum to drive lips and frame changes, and it ends the line once playback has
 * stopped and the duration has passed. Initialize must run first to fetch the AudioSource.
 */
using System;
using System.Diagnostics;

using UnityEngine;
using UnityEngine.Audio;

public class Speak : MonoBehaviour, SpeakInterface {
    private float timeStarted = 0.0f;
    private float duration = 0.0f;
    private AudioSource audioSource;
    private const float subtitlesLengthModifier = 0.08f; // implies about 12 chars per second
    private const int subtitlesMinLength = 10; // minimum number of chars to speak for
    public AudioMixerGroup Echo;
    public AudioMixerGroup EchoMax;
    public AudioMixerGroup NoEcho;

    private bool isSpeaking = false;

    /// <summary>
    /// App time after which the next frame change may start.
    /// </summary>
    private float currTime;

    private int settingsIndex;
    /// <summary>
    /// The last random frame, kept so the same frame is not picked twice in a row.
    /// </summary>
    private int randomNum;
    private string nameMULT;

    ControllerObject current;
    AnimatedMULT objectMULT;

    public void Initialize() {
        audioSource = GetComponent<AudioSource>();
    }
    
    void Update() {
        if (Main.instance.Paused()) {
            return;
        }
        if (audioSource && audioSource.clip != null) {
            float[] data = new float[256];
            audioSource.GetSpectrumData(data, 0, FFTWindow.Rectangular);

            // Uses only the lowest of the 256 spectrum bins, scaled by 100.
            float levelSum = data[0] * 100;

            if (current != null) {
                current.speachLipsing(levelSum);
            }

            if (objectMULT != null) {
                int start = 1;
                // With settingsIndex of -1, frames come from the whole timeline; otherwise they come from that
                // settings entry.
                int end = objectMULT.timeLine.framesCount;
                if (settingsIndex != -1) {
                    start = objectMULT.settings[settingsIndex].startFrame;
                    end = objectMULT.settings[settingsIndex].endFrame;
                }
                // When loud and the previous frame has finished, this picks a frame from start+1
                // to end inclusive. A repeat returns from Update and skips the end-of-line check
                // for that frame. PlayAnimation's result is used as a delay added to the current
                // time.
                if (levelSum > 0.2 && Main.instance.TimeSinceAppStart() > currTime) {
                    int tempNum = UnityEngine.Random.Range(start + 1, end + 1);
                    if (tempNum == randomNum) {
                        return;
                    }
                    randomNum = tempNum;
                    currTime = objectMULT.PlayAnimation(randomNum, randomNum, true, false);
                    currTime += Main.instance.TimeSinceAppStart();
                }
                // Quiet audio returns to the start frame; levels between 0.01 and 0.2 change
                // nothing.
                if (levelSum < 0.01 && Main.instance.TimeSinceAppStart() > currTime) {
                    currTime = objectMULT.PlayAnimation(start, start, true, false);
                    currTime += Main.instance.TimeSinceAppStart();
                }
                
            }
        }

        // Both conditions are required, so a line with no clip still ends once its estimated
        // duration has elapsed.
        if (isSpeaking && (!audioSource || !audioSource.isPlaying) && Main.instance.TimeSinceAppStart() >= timeStarted + duration) {
            current = null;
            objectMULT = null;

            Remove();
        }
    }

    public void Remove() {
        isSpeaking = false;
        if (audioSource) {
            audioSource.Stop();
            audioSource.clip = null;
        }

        Resources.UnloadUnusedAssets();
    }

    public float Set(int objectId, int textId, int echo = 0,int inName = -1, int settingsIndex = -1) {
        // Remove clears isSpeaking, so it must run before isSpeaking is set to true.
        Remove();
        this.settingsIndex = settingsIndex;
        isSpeaking = true;

        
        // The cast yields null for objects that are not AnimatedMULT, and Update then skips frame
        // animation.
        objectMULT = Main.scene.FindSceneObjectTrue(inName) as AnimatedMULT;
        current = Main.scene.GetController(objectId);
        
        

        if (!audioSource) {
            UnityEngine.Debug.LogWarning("Speak: no audioSource component attached");
            // The estimate is 0.08 s per subtitle character with a minimum of 10 characters, so 25
            // characters give 2.0 s and 4 characters give 0.8 s.
            duration = subtitlesLengthModifier * Mathf.Max(Main.subtitles.Length(), subtitlesMinLength);
            timeStarted = Main.instance.TimeSinceAppStart();
            return duration;
        }

        string path = Main.strings.StringIDToSoundFilePath(textId);
        audioSource.clip = Resources.Load(path) as AudioClip;

        // An echo value of 1 selects Echo and 2 selects EchoMax; any other value selects NoEcho.
        if (echo == 1) {
            audioSource.outputAudioMixerGroup = Echo;
        }
        else if (echo == 2) {
            audioSource.outputAudioMixerGroup = EchoMax;
        }
        else {
            audioSource.outputAudioMixerGroup = NoEcho;
        }

        // A clip of near-zero length is treated as not loaded and falls back to the subtitle
        // estimate.
        if (null == audioSource.clip || audioSource.clip.length < Mathf.Epsilon) {
            UnityEngine.Debug.LogWarning("ScenarioAudio: audio not loaded " + path + " " + textId);
            duration = subtitlesLengthModifier * Mathf.Max(Main.subtitles.Length(), subtitlesMinLength);
            timeStarted = Main.instance.TimeSinceAppStart();
            return duration;
        }

        ApplyVolume();

        audioSource.Play();
        
        duration = audioSource.clip.length;
        timeStarted = Main.instance.TimeSinceAppStart();
        return duration;
    }

    public void ApplyVolume() {
        if (audioSource) {
            audioSource.volume = Main.instance.SettingsGetVolume();
        }
    }

    public bool IsPlaying() {
        // True while the source plays and its playback time is still before the clip's end.
        return audioSource && audioSource.isPlaying && audioSource.time < audioSource.clip.length;
    }
}
