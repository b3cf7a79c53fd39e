/*
 * A sound event that starts m_oClip as a song through the AudioManager, looping by default, and
 * stores the returned source in m_oSource.
 */
using System;
using UnityEngine;

namespace bounce
{
    [Serializable]
    public class PlaySong : SoundEvent
    {
        public float m_fVolume = 1f;

        public AudioClip m_oClip;

        public bool m_bLoops = true;

        public override void play()
        {
            base.play();

            // With no clip nothing plays and m_oSource keeps its previous value.
            if (m_oClip != null)
            {
                m_oSource = SceneSingleton<AudioManager>.Instance.playSong(m_oClip, m_fVolume, m_bLoops);
            }
        }
    }
}
