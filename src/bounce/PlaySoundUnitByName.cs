/*
 * A sound event that asks the AudioManager to play the sound unit named m_sUnit and stores the
 * returned AudioSource in m_oSource.
 */
using System;
using UnityEngine;

namespace bounce
{
    [Serializable]
    public class PlaySoundUnitByName : SoundEvent
    {
        public string m_sUnit;

        public float m_fVolume = 1f;

        public bool m_bLoops;

        public override void play()
        {
            base.play();
            m_oSource = SceneSingleton<AudioManager>.Instance.playSoundUnitByName(m_sUnit, m_fVolume, m_bLoops);
        }
    }
}
