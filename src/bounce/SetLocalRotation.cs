/*
 * Timed event holding a target transform and a rotation vector; play runs only the base behaviour.
 */
using UnityEngine;

namespace bounce
{
    public class SetLocalRotation : TimedEvent
    {
        public FENVERIXTransform m_oTarget;
        public Vector3 m_vRotation;

        public override void play()
        {
            base.play();
        }
    }
}
