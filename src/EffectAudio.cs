using UnityEngine;

public class EffectAudio : MonoBehaviour {
    private AudioSource thisAudio;
    // Start is called before the first frame update
    void Start() {
        thisAudio = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update() {
        if (thisAudio == null) {
            return;
        }
        // Re-read every frame so settings changes reach sounds already playing.
        thisAudio.volume = Main.instance.SettingsGetEfxVolume();
    }
}
