/*
 * When played, switches to m_oTargetState, passing this event's m_oState and the force flag:
 * through FENVERIXUtils.changeState from m_oFromState when one is set, otherwise through
 * changeLonelyState.
 */
using UnityEngine;

namespace bounce
{
    public class changeState : TimedEvent
    {
        [Tooltip("if fromState is null, the parent of targetState object will changeState() to it")]
        public State m_oFromState;
        public State m_oTargetState;
        public bool m_bForce;

        public override void play()
        {
            base.play();
            if (m_oFromState != null)
            {
                FENVERIXUtils.changeState(m_oFromState, m_oTargetState, m_oState, m_bForce, false);
            }
            else
            {
                FENVERIXUtils.changeLonelyState(m_oTargetState, m_oState, m_bForce, false);
            }
        }
    }
}
