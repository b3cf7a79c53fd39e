/*
 * When played, sets the paused flag on every listed State to m_pause, so the same event can pause
 * (the default) or resume a group of states.
 */
using System;
using UnityEngine;

namespace bounce
{
    [Serializable]
    public class PauseStates : TimedEvent
    {
        public State[] m_states;

        public bool m_pause = true;

        public override void play()
        {
            base.play();

            for (int i = 0; i < m_states.Length; ++i)
            {
                m_states[i].m_bPaused = m_pause;
            }
        }
    }
}
