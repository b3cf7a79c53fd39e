/*
 * When played, asks RewiredManager to lock inputs for m_time, which defaults to 0.1.
 */
using UnityEngine;

namespace bounce
{
    public class LockInputs : TimedEvent
    {
        public float m_time = 0.1f;

        public override void play()
        {
            base.play();
            SceneSingleton<RewiredManager>.Instance.LockInputs(m_time);
        }
    }
}
