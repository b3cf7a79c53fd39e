/*
 * When played, sets the referenced StateTransition's enabled flag to m_bEnable, letting a timed
 * event switch one transition on or off.
 */
using System;
using UnityEngine;

namespace bounce
{
    [System.Serializable]
    public class EnableTransition : TimedEvent
    {
        public StateTransition m_oTransition;
        public bool m_bEnable = true;

        public override void play()
        {
            base.play();
            m_oTransition.enabled = m_bEnable;
        }
    }
}
