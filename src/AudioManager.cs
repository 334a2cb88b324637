/*
 * Holds one audio manager that lasts across scene loads and plays named sounds for the rest of the
 * game. The first instance to wake stores itself in the static field, and any later copy destroys
 * itself. Each surviving entry takes its clip's name: looping entries get their own AudioSource,
 * and the others are registered with AudioCenter and played by id. The sound and music mute flags
 * live in PlayerPrefs and are read again on every play call.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Sound {
    [HideInInspector]
    public string name;
    public AudioClip clip;

    [Range(0f, 1f)]
    public float volume;
    public bool loop;

    [HideInInspector]
    public int soundId;
    [HideInInspector]
    public AudioSource source;
}

public class AudioManager : MonoBehaviour {
    public Sound[] sounds;

    public static AudioManager instance;

    /// <summary>
    /// A duplicate returns straight after Destroy, so only the surviving instance sets up sounds
    /// and adds AudioSources.
    /// </summary>
    void Awake() {
        if(instance == null) {
            instance = this;
        } else {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        foreach (Sound sound in sounds) {
            // Lookups in Play and StopMusic match this clip asset name, so callers must pass clip
            // names such as "slam" or "crumble".
            sound.name = sound.clip.name;
            if (sound.loop) {
                sound.source = gameObject.AddComponent<AudioSource>();
                sound.source.clip = sound.clip;
                sound.source.volume = sound.volume;
                sound.source.loop = sound.loop;
            } else {
                // Non-looping entries never get an AudioSource, so their source stays null and
                // only soundId is used for them.
                sound.soundId = AudioCenter.loadSound(sound.name);
            }
        }
    }
    /// <summary>
    /// Muting only changes the stored flag, 1 for muted and 0 for not, and does not stop a sound
    /// that is already playing.
    /// </summary>
    public void MuteSound(bool mute) {
        PlayerPrefs.SetInt("sound", mute ? 1 : 0);
    }
    public void MuteMusic(bool mute) {
        PlayerPrefs.SetInt("music", mute ? 1 : 0);
    }
    /// <summary>
    /// A key that was never written counts as not muted.
    /// </summary>
    public bool IsSoundMuted() {
        if (PlayerPrefs.HasKey("sound")) {
            return PlayerPrefs.GetInt("sound") == 1;
        }
        return false;
    }
    public bool IsMusicMuted() {
        if (PlayerPrefs.HasKey("music")) {
            return PlayerPrefs.GetInt("music") == 1;
        }
        return false;
    }
    void Start() 
    {
        PlayMusic("wild_west");
    }
    /// <summary>
    /// Takes the first entry whose name matches. For one-shots the stored volume is scaled, so
    /// volume 0.8 with amplifier 0.5 plays at 0.4. Looping sounds ignore the amplifier and play at
    /// the source volume set in Awake.
    /// </summary>
    private void Play(string name, float volumeAmplifier) {
        Sound sound = Array.Find(sounds, sound => sound.name == name);
        if(sound == null) {
            Debug.LogWarning("Sound " + name + " not found!");
            return;
        }
        if (!sound.loop) {
            AudioCenter.playSound(sound.soundId, sound.volume * volumeAmplifier);
        } else {
            sound.source.Play();
        }
    }
    public void PlaySound(string name) {
        if (!IsSoundMuted()) {
            Play(name, 1f);
        }
    }
    public void PlaySound(string name, float volumeAmplifier) {
        if (!IsSoundMuted()) {
            Play(name, volumeAmplifier);
        }
    }
    /// <summary>
    /// Checked against the music flag, but a non-looping name would still be played as a one-shot.
    /// </summary>
    public void PlayMusic(string name) {
        if (!IsMusicMuted()) {
            Play(name, 1f);
        }
    }

    /// <summary>
    /// Searches looping entries only, since only they own an AudioSource to stop.
    /// </summary>
    public void StopMusic(string name) {
        Sound sound = Array.Find(sounds, sound => sound.name == name && sound.loop == true);
        if (sound == null) {
            Debug.LogWarning("Loop sound " + name + " not found!");
            return;
        }
        if (sound.source.isPlaying) {
            sound.source.Stop();
        } else {
            Debug.LogWarning("Loop sound " + name + " was found, but was not playing!");
        }
    }
}
