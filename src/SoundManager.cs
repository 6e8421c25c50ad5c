/*
 * Singleton that routes game audio through mixer snapshots chosen from the player's stored FX and
 * music toggles and the pause state. Awake loads the toggles, mutes the listener and, one frame
 * later, syncs the menu toggle icons and applies the matching snapshot at once, which restores the
 * listener volume. Music plays on the main camera's AudioSource, while jingles switch to a
 * jingle-only snapshot and go back to the normal one when the clip ends. Snapshot changes go
 * through changeSnapshot or changeToPausedSnapshot, which pick a snapshot from the two toggles.
 */
using System.Collections;
using System.Collections.Generic;
using PeldeLix.Module;
using PeldeLix.Module.Cache;
using PeldeLix.Module.Invoke;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class SoundManager : MonoBehaviour {
    public static SoundManager Instance;
    public bool isPaused { get; private set; }

    [Header("Audio Mixer Groups")]
    public AudioMixerGroup masterGroup;
    public AudioMixerGroup musicGroup;
    public AudioMixerGroup fxGroup;
    public AudioMixerGroup jingleGroup;
    public AudioMixerGroup pauseGroup;
    [Header("Audio Mixer Snapshots")]
    public AudioMixerSnapshot AllSounds;
    public AudioMixerSnapshot NoSounds;
    public AudioMixerSnapshot FxOnly;
    public AudioMixerSnapshot MusicOnly;
    public AudioMixerSnapshot JingleOnly;
    [Header("Audio Mixer Paused Snapshots")]
    public AudioMixerSnapshot PausedAllSounds;
    public AudioMixerSnapshot PausedFxOnly;
    public AudioMixerSnapshot PausedMusicOnly;
    [Header("Musics")]
    public AudioClip homeMusic;
    public AudioClip inGameMusic;
    public float[] inGameMusicStartingTimes;
    [Header("Jingles")]
    public AudioSource jingleAudioSource;
    public AudioClip[] winJingles;
    public AudioClip[] lostJingles;
    [Header("Vars")]
    public float volume = 1.0f;
    public bool fxOn = true;
    /// <summary>
    /// DataCache key for the FX toggle, stored as 1 or 0 and read with a default of 1, so FX start
    /// on.
    /// </summary>
    private string fxEnabledKey = "FXSoundsEnabledKey";
    public bool musicOn = true;
    private string musicEnabledKey = "MusicSoundsEnabledKey";

    /// <summary>
    /// Used whenever a transition is requested with a negative duration.
    /// </summary>
    public float transitionDuration = 0.46875f;

    void Awake() {
        // A second instance leaves the first as the singleton and neither loads settings nor
        // starts the coroutine.
        if (Instance != null)
            return;

        Instance = this;
        isPaused = false;
        // Kept silent until the first snapshot is applied, which sets the volume back.
        AudioListener.volume = 0.0f;
        fxOn = DataCache.GetInt(fxEnabledKey, 1, false) == 0 ? false : true;
        musicOn = DataCache.GetInt(musicEnabledKey, 1, false) == 0 ? false : true;
        // Mixer transitions run on unscaled time, so they still progress when Time.timeScale is
        // changed, e.g. set to zero.
        masterGroup.audioMixer.updateMode = AudioMixerUpdateMode.UnscaledTime;
        StartCoroutine(ChangeSnapshotCoroutine());
    }

    public void startHomeMusic() {
        AudioSource audioSource = Camera.main.GetComponent<AudioSource>();
        audioSource.Stop();
        audioSource.outputAudioMixerGroup = musicGroup;
        audioSource.clip = homeMusic;
        audioSource.Play();
    }

    public void startInGameMusic() {
        AudioSource audioSource = Camera.main.GetComponent<AudioSource>();
        audioSource.Stop();
        audioSource.outputAudioMixerGroup = musicGroup;
        audioSource.clip = inGameMusic;
        // Starts playback at a time taken from inGameMusicStartingTimes.
        audioSource.time = inGameMusicStartingTimes.Random();
        audioSource.volume = 0.8f;
        audioSource.Play();
    }

    public void startWinJingle() {
        // Jingles follow the music toggle and are skipped when music is off.
        if (!musicOn)
            return;

        enableJingle();

        AudioSource audioSource = jingleAudioSource;
        audioSource.Stop();
        audioSource.outputAudioMixerGroup = jingleGroup;
        audioSource.clip = winJingles[UnityEngine.Random.Range(0, winJingles.Length)];
        audioSource.Play();

        // Once the clip ends, restores the snapshot from the toggles and, only in the Menu scene,
        // restarts the home music.
        Sequence.Create()
            .AddDelay(audioSource.clip.length)
            .AddMethod(() => {
                this.changeSnapshot(null);
                if (SceneManager.GetActiveScene().name != "Menu")
                    return;
                this.startHomeMusic();
            })
            .Run();
    }

    public void startLoseJingle() {
        if (!musicOn)
            return;

        enableJingle();

        AudioSource audioSource = jingleAudioSource;
        audioSource.Stop();
        audioSource.outputAudioMixerGroup = jingleGroup;
        audioSource.clip = lostJingles[UnityEngine.Random.Range(0, lostJingles.Length)];
        audioSource.Play();

        Sequence.Create()
            .AddDelay(audioSource.clip.length)
            .AddMethod(() => {
                this.changeSnapshot(null);
            })
            .Run();
    }

    public void enableJingle() {
        if (musicOn)
            changeSnapshot(JingleOnly, 0);
    }

    public void swapFX() {
        fxOn = !fxOn;
        DataCache.CacheValue(fxOn ? 1 : 0, fxEnabledKey);
        changeSnapshot(null);
    }

    public void swapMusic() {
        musicOn = !musicOn;
        DataCache.CacheValue(musicOn ? 1 : 0, musicEnabledKey);
        changeSnapshot(null);
    }

    IEnumerator ChangeSnapshotCoroutine() {
        // Waits one frame before reading GameManager's menu UI, then applies the snapshot with no
        // transition.
        yield return null;
        MenusUIManager uiManager = GameManager.Instance.menusUiManager;
        uiManager.FXImg.sprite = !fxOn ? uiManager.FXOff : uiManager.FXOn;
        uiManager.MusicImg.sprite = !musicOn ? uiManager.MusicOff : uiManager.MusicOn;
        this.changeSnapshot(0f);
    }

    public void changeSnapshot(float duration) {
        this.changeSnapshot(null, duration);
    }

    public void changeSnapshot(AudioMixerSnapshot snapshot) {
        this.changeSnapshot(snapshot, -1);
    }

    /// <summary>
    /// A null snapshot means pick from the toggles: both on gives AllSounds, only music MusicOnly,
    /// only FX FxOnly, neither NoSounds. A negative duration uses transitionDuration. While paused,
    /// a null snapshot is sent to the paused set with the default duration, and any duration passed
    /// in is dropped.
    /// </summary>
    public void changeSnapshot(AudioMixerSnapshot snapshot = null, float duration = -1) {
        if (isPaused && snapshot == null) {
            changeToPausedSnapshot(-1);
            return;
        }
        AudioMixerSnapshot _snapshot = snapshot;
        float _duration = duration < 0 ? transitionDuration : duration;

        if (_snapshot == null) {
            if (fxOn && musicOn) {
                _snapshot = this.AllSounds;
            } else if (!fxOn && musicOn) {
                _snapshot = this.MusicOnly;
            } else if (fxOn && !musicOn) {
                _snapshot = this.FxOnly;
            } else {
                _snapshot = this.NoSounds;
            }
        }

        _snapshot.TransitionTo(_duration);
        // This also lifts the listener volume that Awake set to zero.
        AudioListener.volume = volume;
    }

    /// <summary>
    /// Same choice as changeSnapshot, but from the paused snapshots; with both toggles off it
    /// reuses NoSounds.
    /// </summary>
    public void changeToPausedSnapshot(float duration = -1) {
        AudioMixerSnapshot _snapshot;
        if (fxOn && musicOn) {
            _snapshot = this.PausedAllSounds;
        } else if (!fxOn && musicOn) {
            _snapshot = this.PausedMusicOnly;
        } else if (fxOn && !musicOn) {
            _snapshot = this.PausedFxOnly;
        } else {
            _snapshot = this.NoSounds;
        }

        _snapshot.TransitionTo(duration < 0 ? transitionDuration : duration);
        AudioListener.volume = volume;
    }

    /// <summary>
    /// The flag is set first so that on unpause changeSnapshot does not send the call back to the
    /// paused set.
    /// </summary>
    public void SetPause(bool p, float duration = -1) {
        this.isPaused = p;
        if (p)
            changeToPausedSnapshot(duration);
        else
            changeSnapshot(duration);
    }
}
