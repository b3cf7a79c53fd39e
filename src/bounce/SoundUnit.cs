using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace bounce
{
    /// <summary>
    /// A sound as the game names it: one of its clips drawn at random, at its volume, with a pitch
    /// drawn from its range, on its mixer group (the sound group when none). AudioManager finds it
    /// by the asset's name.
    /// </summary>
    [CreateAssetMenu(fileName = "SoundUnit", menuName = "ScriptableObjects/SoundUnit", order = 1)]
    public class SoundUnit : ScriptableObject
    {
        public List<AudioClip> m_aoClips = new List<AudioClip>();
        public float m_fVolume = 1f;
        public Vector2 m_vPitchRange = Vector2.one;
        public AudioMixerGroup m_oGroup;

        /// <summary>
        /// Returns the new source, or null when the unit has no clip.
        /// </summary>
        public AudioSource play(float _fVolume = 1f, bool _bLoops = false)
        {
            return SceneSingleton<AudioManager>.Instance.playSoundUnit(this, _fVolume, _bLoops);
        }
    }
}
