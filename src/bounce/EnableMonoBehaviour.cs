/*
 * When played, sets the referenced MonoBehaviour's enabled flag to m_bEnable, so one event type
 * can switch a component on or off.
 */
using System;
using UnityEngine;

namespace bounce
{
    [System.Serializable]
    public class EnableMonoBehaviour : TimedEvent
    {
        public MonoBehaviour m_oBehaviour;
        public bool m_bEnable = true;

        public override void play()
        {
            base.play();
            m_oBehaviour.enabled = m_bEnable;
        }
    }
}
