/*
 * A timed event that, when played, asks the scene's AudioManager to fade out and stop the current
 * song over m_fFadeTime.
 */
using System;
using UnityEngine;

namespace bounce
{
    [Serializable]
    public class FadeOutAndStopCurrentSong : TimedEvent
    {
        [SerializeField]
        private AudioClip m_oNewSong;

        public float m_fFadeTime = 1f;

        public override void play()
        {
            base.play();
            SceneSingleton<AudioManager>.Instance.fadeOutAndStopCurrentSong(m_fFadeTime);
        }
    }
}
