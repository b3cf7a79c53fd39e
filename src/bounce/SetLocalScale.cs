/*
 * When played, assigns m_vScale directly to the target transform's localScale, replacing its
 * current scale.
 */
using UnityEngine;

namespace bounce
{
    public class SetLocalScale : TimedEvent
    {
        public FENVERIXTransform m_oTarget;
        public Vector3 m_vScale;

        public override void play()
        {
            base.play();

            m_oTarget.get().localScale = m_vScale;
        }
    }
}
