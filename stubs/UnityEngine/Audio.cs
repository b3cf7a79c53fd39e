// Stand-in for the engine's audio: an AudioSource keeps its clip, volume, pitch, position, loop
// flag and mixer group, and whether it plays; an AudioClip keeps its name and length. Nothing is
// heard; the position advances each frame while the source plays (EngineLoop).
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>How the host and the tests make a clip: lengthSamples / frequency seconds long.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        /// <summary>Playback position in seconds; Stop puts it back at the start.</summary>
        public float time;
        public bool loop;
        public AudioMixerGroup outputAudioMixerGroup;

        /// <summary>The sources played and not yet seen stopped, which EngineLoop advances.</summary>
        internal static readonly System.Collections.Generic.List<AudioSource> s_aoPlayed = new System.Collections.Generic.List<AudioSource>();

        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; if (!s_aoPlayed.Contains(this)) s_aoPlayed.Add(this); }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; time = 0f; }

        /// <summary>The frame's seconds times the pitch of playing; a looping clip wraps, another stops at its end.</summary>
        internal void advance(float _fSeconds)
        {
            if (!isPlaying || clip == null) return;
            time += _fSeconds * pitch;
            if (time < clip.length) return;
            if (loop && clip.length > 0f) time %= clip.length;
            else Stop();
        }
    }
}
