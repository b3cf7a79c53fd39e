/*
 * When played, starts the Animator state named m_sName by calling Animator.Play on the referenced
 * animator.
 */
using UnityEngine;

namespace bounce
{
    public class PlayAction : TimedEvent
    {
        public FENVERIXComponentAnimator m_oAnimator;
        public string m_sName;

        public override void play()
        {
            base.play();
            m_oAnimator.get().Play(m_sName);
        }
    }
}
