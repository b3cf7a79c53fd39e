/*
 * A sound event that plays m_oClip through the AudioManager with its volume and loop flag, and
 * stores the returned AudioSource in the inherited m_oSource.
 */
using System;
using UnityEngine;

namespace bounce
{
    [Serializable]
    public class PlayAudioClip : SoundEvent
    {
        public float m_fVolume = 1f;

        public AudioClip m_oClip;

        public bool m_bLoops;

        public override void play()
        {
            base.play();
            m_oSource = SceneSingleton<AudioManager>.Instance.playAudioClip(m_oClip, m_fVolume, m_bLoops, 1f, null, true);
        }
    }
}
