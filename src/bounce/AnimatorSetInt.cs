/*
 * Timed event that writes a fixed integer into an Animator parameter when played; the name is
 * hashed to an ID once in initialize and reused by play.
 */
using UnityEngine;

namespace bounce
{
    public class AnimatorSetInt : TimedEvent
    {
        public FENVERIXComponentAnimator m_oAnimator;
        public string m_sName;
        public int m_iValue;

        private int m_iID;

        override protected void initialize()
        {
            base.initialize();
            m_iID = Animator.StringToHash(m_sName);
        }

        public override void play()
        {
            base.play();
            m_oAnimator.get().SetInteger(m_iID, m_iValue);
        }
    }
}
