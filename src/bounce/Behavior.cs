/*
 * Defines the unit of work that runs inside a state, and a behavior that nests another state
 * machine. A Behavior finds its owning State in Awake and runs initialize exactly once. It tracks
 * in m_bRunning whether it sits between activate and deactivate. UpdateMachine forwards its hooks
 * to another machine, so the nested machine advances only while this behavior's state calls it.
 * InterruptionData is the record that StateMachine queues for a requested change.
 */
using System;


using UnityEngine;

namespace bounce
{
    /// <summary>
    /// Work done while its state runs: the state activates it on entry, updates it each frame
    /// and deactivates it on exit. A disabled behavior is skipped.
    /// </summary>
    public class Behavior : FenveRixMonoBehaviour
    {
        [NonSerialized] public State m_oState;
        bool m_bInitialized;
        internal bool m_bRunning;

        public virtual void Awake()
        {
            // Passing true also searches inactive objects, and the search starts at this
            // GameObject itself, so a State on the same object counts as the owner.
            m_oState = GetComponentInParent<State>(true);
        }

        /// <summary>
        /// Runs once, at Start or on the first activation, whichever comes first.
        /// </summary>
        protected virtual void initialize() {}

        protected override void Start()
        {
            base.Start();
            initializeOnce();
        }

        void initializeOnce()
        {
            // The flag is set before initialize runs, so a call that comes back from inside
            // initialize does not run it a second time.
            if (m_bInitialized) return;
            m_bInitialized = true;
            initialize();
        }

        public virtual void activate()
        {
            initializeOnce();
            // isEnabledAndRunning reads this flag, and TransitionOnBehaviorEnds fires once it is
            // false.
            m_bRunning = true;
        }

        public virtual void deactivate()
        {
            m_bRunning = false;
        }

        public virtual void update() {}
        public virtual void fixedUpdate() {}
        public virtual void lateUpdate() {}

        public bool isEnabledAndRunning()
        {
            // A component that is disabled but still flagged as running counts as not running.
            return enabled && m_bRunning;
        }

        public override Color getLineColor() => new Color(0.9f, 0.6f, 0.1f);
    }

    [Serializable]
    public class InterruptionData
    {
        /// <summary>
        /// When m_oFrom is null, StateMachine.update enters m_oTarget without condition; otherwise
        /// it enters only while m_oFrom is still active.
        /// </summary>
        public State    m_oFrom;
        public State    m_oTarget;
    }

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

            // deactivate is not overridden, so leaving the state stops the forwarded updates but
            // does not deactivate the nested machine.
            if (m_bActivateMachine)
            {
                m_oMachine.get().activate();
            }
        }

        public override void update()
        {
            base.update();
            m_oMachine.get().update();
        }

        public override void fixedUpdate()
        {
            base.fixedUpdate();
            m_oMachine.get().fixedUpdate();
        }

        public override void lateUpdate()
        {
            base.lateUpdate();
            m_oMachine.get().lateUpdate();
        }
    }
}
