/*
 * Timed event carrying an editor-pause flag; its play only runs the base TimedEvent behaviour.
 */
using System;
using UnityEngine;

namespace bounce
{
    [System.Serializable]
    public class DebugTrigger : TimedEvent
    {
        public bool m_bPauseEditor;

        public override void play()
        {
            base.play();
        }
    }
}
