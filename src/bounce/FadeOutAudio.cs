/*
 * A timed event that fades audio through the scene's AudioManager over m_fDuration. Its two flags
 * choose whether sounds, music or both fade.
 */
using UnityEngine;

namespace bounce
{
    public class FadeOutAudio : TimedEvent
    {
        [SerializeField]
        private bool m_bSounds = true;

        [SerializeField]
        private bool m_bMusic = true;

        [SerializeField]
        private float m_fDuration = 0.3f;

        public override void play()
        {
            base.play();

            // Both flags set picks the single combined fade. With both false nothing fades, though
            // base.play() still runs.
            if (m_bSounds && m_bMusic)
            {
                SceneSingleton<AudioManager>.Instance.fadeOutAll(m_fDuration);
            }
            else if (m_bSounds)
            {
                SceneSingleton<AudioManager>.Instance.fadeOutAllSounds(m_fDuration);
            }
            else if (m_bMusic)
            {
                SceneSingleton<AudioManager>.Instance.fadeOutAllMusic(m_fDuration);
            }
        }
    }
}
