/*
 * A timed event that, when played, runs the base play and then activates the machine held by
 * m_oMachine, or deactivates it when m_bValue is false.
 */
using UnityEngine;

namespace bounce
{
    public class ActivateMachine : TimedEvent
    {
        // ================================================================ //
        // INSTANCE METHODS
        // ================================================================ //

        public bool m_bValue = true;

        public FENVERIXComponentStateMachine m_oMachine;
        public override void play()
        {
            base.play();
            if (m_bValue) m_oMachine.get().activate();
            else m_oMachine.get().deactivate();
        }
    }
}
