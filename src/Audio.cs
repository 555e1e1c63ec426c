/*
 * Plays a one-off clip chosen by numeric id. FindClip prefers the current scene's scenario clip
 * and otherwise matches a positive hash of each clip name in the array. Set stops the previous
 * clip, adds an AudioSource if needed, and returns the clip length, or 0 when no clip matches.
 * ApplyVolume sets the volume on the music object's source.
 */
using UnityEngine;

public class Audio : MonoBehaviour, AudioInterface {
	public AudioClip[] clips;
    public GameObject music;

	public void Initialize() {
	}

	public AudioClip FindClip(int soundId) {
		if (Main.scene != null) {
			AudioClip scenarioClip = Main.scene.FindScenarioClip(soundId);
			if (null != scenarioClip) {
				return scenarioClip;
			}
		}

		for (int i = 0; i < clips.Length; i++) {
			if (soundId == Utils.GetHashPositive(clips[i].name)) {
				return clips[i];
			}
		}
		return null;
	}

	public float Set(int soundId) {
		Remove();

		AudioClip ac = FindClip(soundId);
		if (!ac) {
			return 0f;
		}
	
		AudioSource audio = gameObject.GetComponent<AudioSource>();
		if (null == audio) {
			audio = gameObject.AddComponent<AudioSource>();
		}
		
		ApplyVolume();
		
		audio.clip = ac;
		audio.Play();
		
		return ac.length;
	}

	public void Remove() {
		AudioSource audio = gameObject.GetComponent<AudioSource>();
		
		if (audio) {
			audio.Stop();
		}
	}

	public void ApplyVolume() {
        AudioSource audio = music.GetComponent<AudioSource>();
        if (null == audio) {
            audio = music.AddComponent<AudioSource>();
        }

        audio.volume = Main.instance.SettingsGetMusicVolume() * 0.8f;
    }
}
