/*
 * Base for timed events that keep the AudioSource their playback returns, hidden from the
 * Inspector.
 */
using UnityEngine;

namespace bounce
{
    public class SoundEvent : TimedEvent
    {
        [HideInInspector]
        public AudioSource m_oSource;
    }
}
