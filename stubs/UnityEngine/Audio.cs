// Stand-in for the Unity engine's audio (UnityEngine, UnityEngine.Audio): silent clips with a
// length, sources that play until that length has passed (on real time), the listener's volume and
// mixer snapshots that record which one was transitioned to last.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] bool playing;
        [NonSerialized] float startedAt, offset;

        public float time { get { return playing ? offset + Time.unscaledTime - startedAt : offset; } set { offset = value; startedAt = Time.unscaledTime; } }
        public bool isPlaying => playing && enabled && gameObject.activeInHierarchy && clip != null && (loop || time < clip.length);
        public void Play() { playing = true; startedAt = Time.unscaledTime; }
        public void Stop() { playing = false; offset = 0; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }
}

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode { Normal, UnscaledTime }

    public class AudioMixer : Object
    {
        public AudioMixerUpdateMode updateMode;
        /// <summary>Stand-in: the snapshot transitioned to last.</summary>
        public AudioMixerSnapshot snapshot;
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer;
        public void TransitionTo(float timeToReach) { if (audioMixer != null) audioMixer.snapshot = this; }
    }
}
