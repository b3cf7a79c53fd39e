/*
 * When played, invokes the serialized UnityEvent, running whatever listeners are assigned to it.
 */
using System;
using UnityEngine;

namespace bounce
{
    [System.Serializable]
    public class TimedUnityEvent : TimedEvent
    {
        public UnityEngine.Events.UnityEvent m_oEvent;

        override public void play()
        {
            base.play();
            m_oEvent.Invoke();
        }
    }
}
