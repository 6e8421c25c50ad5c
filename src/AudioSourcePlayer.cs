using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sounds through copies of its own AudioSource, one per sound still playing, so several
/// sounds can overlap. Played without a clip, it plays the source's own clip.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioSourcePlayer : MonoBehaviour
{
    public AudioSource source;

    private readonly List<AudioSource> voices = new List<AudioSource>();

    void Awake()
    {
        if (source == null)
            source = GetComponent<AudioSource>();
    }

    public void Play(AudioClip clip = null, float volume = -1f)
    {
        if (clip == null)
        {
            source.Play();
            return;
        }
        Play(transform.position, clip, volume);
    }

    /// <summary>
    /// A volume of -1 keeps the source's own volume. Returns the source the clip plays on.
    /// </summary>
    public AudioSource Play(Vector3 position, AudioClip clip = null, float volume = -1f)
    {
        if (clip == null)
            clip = source.clip;
        AudioSource voice = voices.Find(v => v != null && !v.isPlaying);
        if (voice == null)
        {
            GameObject go = new GameObject("Voice");
            go.transform.SetParent(transform);
            voice = go.AddComponent<AudioSource>();
            voices.Add(voice);
        }
        voice.transform.position = position;
        voice.outputAudioMixerGroup = source.outputAudioMixerGroup;
        voice.clip = clip;
        voice.volume = volume < 0 ? source.volume : volume;
        voice.Play();
        return voice;
    }
}
