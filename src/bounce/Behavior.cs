using System;


using UnityEngine;

namespace bounce
{
    /// <summary>
    /// Serialized pair of source and target states.
    /// </summary>
    [Serializable]
    public class InterruptionData
    {
        public State    m_oFrom;
        public State    m_oTarget;
    }

    /// <summary>
    /// Behavior that runs another machine inside it. The child is only activated when
    /// m_bActivateMachine is set, but it is updated either way.
    /// </summary>
    [Serializable]
    public class UpdateMachine : Behavior
    {
        // ================================================================ //
        // INSTANCE
        // ================================================================ //

        public bool                     m_bActivateMachine;
        public FENVERIXComponentStateMachine m_oMachine;


        // ================================================================ //
        // BEHAVIOUR
        // ================================================================ //
    
        public override void activate()
        {
            base.activate();

            if (m_bActivateMachine)
            {
                m_oMachine.get().activate();
            }
        }

        public override void update()
        {
            base.update();
            // The child machine updates after this behavior's own update.
            m_oMachine.get().update();
        }

        public override void fixedUpdate()
        {
            base.update();
            m_oMachine.get().fixedUpdate();
        }

        public override void lateUpdate()
        {
            base.update();
            m_oMachine.get().lateUpdate();
        }
    }
}
