/*
 * Timed event that writes a fixed float into an Animator parameter when played; the parameter name
 * is hashed to an ID once in initialize and reused by play.
 */
using UnityEngine;

namespace bounce
{
    public class AnimatorSetFloat : TimedEvent
    {
        public FENVERIXComponentAnimator m_oAnimator;
        public string m_sName;
        public float m_fValue;

        private int m_iID;

        override protected void initialize()
        {
            base.initialize();
            m_iID = Animator.StringToHash(m_sName);
        }

        public override void play()
        {
            base.play();
            m_oAnimator.get().SetFloat(m_iID, m_fValue);
        }
    }
}
