using System;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    /// <summary>
    /// A node of the hierarchical state machine. Its behaviors, transitions and timed events are the
    /// components on its own GameObject; its child states are the nearest states below it. While
    /// active the component is enabled and one child (the top of its stack) is active; entering
    /// it enters its first child.
    /// </summary>
    public class State : FenveRixMonoBehaviour
    {
        // ================================================================ //
        // INSTANCE
        // ================================================================ //

        /// <summary>
        /// A change to this state is refused while an active sibling has a higher priority, unless
        /// it is forced.
        /// </summary>
        public int m_iInterruptPriority;

        /// <summary>
        /// A paused state neither counts time nor updates its behaviors, transitions or children.
        /// </summary>
        [NonSerialized] public bool m_bPaused;

        /// <summary>
        /// Seconds spent in the state since it was entered.
        /// </summary>
        [NonSerialized] public float m_fTimer;

        /// <summary>
        /// The machine whose queue carries the changes into this state: the nearest machine above
        /// it, or the state itself when it is a machine.
        /// </summary>
        [NonSerialized] public StateMachine m_oStateMachine;
        [NonSerialized] public State m_oParentState;

        [NonSerialized] public List<State> m_aoChildStates = new List<State>();
        List<State> m_aoStack = new List<State>();
        Behavior[] m_aoBehaviors = new Behavior[0];
        StateTransition[] m_aoTransitions = new StateTransition[0];
        TimedEvent[] m_aoEvents = new TimedEvent[0];
        ValidTargetStateHandler m_oTransitionFromValidator;
        State m_oEnterChild;
        State m_oPreviousState;
        bool m_bInitialized;
        internal bool m_bActive;

        // ================================================================ //
        // MONOBEHAVIOUR
        // ================================================================ //

        public virtual void Awake()
        {
            link();
            // A state is only enabled while it runs, so isActiveAndEnabled tells whether it runs.
            if (!m_bActive) enabled = false;
        }

        protected override void Start()
        {
            base.Start();
            if (!m_bInitialized) initialize();
        }

        public override Color getLineColor() => new Color(0.2f, 0.5f, 1f);

        // ================================================================ //
        // STATE
        // ================================================================ //

        /// <summary>
        /// Gathers the components and the child states. It runs by itself before the state is
        /// first entered; calling it again gathers them anew.
        /// </summary>
        public virtual void initialize()
        {
            m_bInitialized = true;
            link();
            m_aoBehaviors = GetComponents<Behavior>();
            m_aoTransitions = GetComponents<StateTransition>();
            m_aoEvents = GetComponents<TimedEvent>();
            foreach (Behavior oBehavior in m_aoBehaviors) if (oBehavior.m_oState == null) oBehavior.m_oState = this;
            foreach (TimedEvent oEvent in m_aoEvents) if (oEvent.m_oState == null) oEvent.m_oState = this;

            var aoFound = new List<State>();
            foreach (Transform oChild in transform) FENVERIXUtils.collectStates(oChild, aoFound);
            foreach (State oChild in aoFound)
            {
                oChild.link();
                if (!m_aoChildStates.Contains(oChild)) m_aoChildStates.Add(oChild);
            }
        }

        public virtual void activate()
        {
            if (!m_bInitialized) initialize();
            m_bActive = true;
            enabled = true;
            m_fTimer = 0;

            foreach (StateTransition oTransition in m_aoTransitions) oTransition.activate();
            foreach (Behavior oBehavior in m_aoBehaviors) if (oBehavior.enabled) oBehavior.activate();
            foreach (TimedEvent oEvent in m_aoEvents) if (oEvent.m_bStartOrEnd) FENVERIXUtils.playEvent(oEvent);

            State oFirst = m_oEnterChild != null ? m_oEnterChild : (m_aoChildStates.Count > 0 ? m_aoChildStates[0] : null);
            m_oEnterChild = null;
            if (oFirst != null && m_bActive) pushChild(oFirst);
        }

        public virtual void deactivate()
        {
            if (!m_bActive) return;
            popChildren(0);
            m_bActive = false;

            foreach (Behavior oBehavior in m_aoBehaviors) if (oBehavior.m_bRunning) oBehavior.deactivate();
            foreach (StateTransition oTransition in m_aoTransitions) oTransition.deactivate();
            foreach (TimedEvent oEvent in m_aoEvents) if (!oEvent.m_bStartOrEnd) FENVERIXUtils.playEvent(oEvent);

            enabled = false;
            GameStateManager oManager = StateMachineSingleton<GameStateManager>.Instance;
            if (oManager != null) oManager.checkCoroutine(this);
        }

        public virtual void update()
        {
            if (m_bPaused || !m_bActive) return;
            m_fTimer += Time.deltaTime;

            foreach (Behavior oBehavior in m_aoBehaviors) if (oBehavior.isEnabledAndRunning()) oBehavior.update();

            foreach (StateTransition oTransition in m_aoTransitions)
            {
                if (m_bActive && oTransition.enabled && oTransition.update())
                {
                    changeState(oTransition.m_oTargetState);
                    break;
                }
            }

            getActiveChildState()?.update();
        }

        public virtual void fixedUpdate()
        {
            if (m_bPaused || !m_bActive) return;
            foreach (Behavior oBehavior in m_aoBehaviors) if (oBehavior.isEnabledAndRunning()) oBehavior.fixedUpdate();
            getActiveChildState()?.fixedUpdate();
        }

        public virtual void lateUpdate()
        {
            if (m_bPaused || !m_bActive) return;
            foreach (Behavior oBehavior in m_aoBehaviors) if (oBehavior.isEnabledAndRunning()) oBehavior.lateUpdate();
            getActiveChildState()?.lateUpdate();
        }

        // ================================================================ //
        // CHANGES
        // ================================================================ //

        /// <summary>
        /// Asks for a change from _oFrom (this state when null) to _oTarget. The target's machine
        /// carries it out at the start of its next update, and drops it if _oFrom is no longer
        /// active then. With _bStack the target is stacked on _oFrom at once (stackState).
        /// </summary>
        public void changeState(State _oTarget, State _oFrom = null, bool _bForce = false, bool _bStack = false)
        {
            State oFrom = _oFrom != null ? _oFrom : this;
            if (_bStack)
            {
                oFrom.stackState(_oTarget, _bForce);
                return;
            }
            if (_oTarget == null || !_oTarget.accepts(oFrom, _bForce)) return;

            InterruptionData oData = new InterruptionData();
            oData.m_oFrom = oFrom;
            oData.m_oTarget = _oTarget;
            _oTarget.m_oStateMachine.queue(oData);
        }

        public void changeToMe(bool _bForce = false)
        {
            FENVERIXUtils.changeLonelyState(this, null, _bForce, false);
        }

        /// <summary>
        /// Enters _oTarget at once on top of this state, which stays active below it without being
        /// updated until popState.
        /// </summary>
        public void stackState(State _oTarget, bool _bForce = false)
        {
            State oParent = _oTarget.m_oParentState;
            if (!_oTarget.accepts(this, _bForce) || oParent == null || !oParent.m_bActive) return;
            oParent.pushChild(_oTarget);
        }

        /// <summary>
        /// Leaves this state and whatever is stacked on it. The state below it runs again; with
        /// nothing below, the parent enters its first child.
        /// </summary>
        public void popState()
        {
            State oParent = m_oParentState;
            int iIndex = oParent != null ? oParent.m_aoStack.IndexOf(this) : -1;
            if (iIndex < 0) return;
            oParent.popChildren(iIndex);
            if (oParent.m_aoStack.Count == 0 && oParent.m_aoChildStates.Count > 0) oParent.pushChild(oParent.m_aoChildStates[0]);
        }

        /// <summary>
        /// Goes back to the sibling that was running before this state was entered.
        /// </summary>
        public void BackToPreviousState()
        {
            if (m_oPreviousState != null) changeState(m_oPreviousState);
        }

        public void setTransitionFromValidator(ValidTargetStateHandler _oValidator)
        {
            m_oTransitionFromValidator = _oValidator;
        }

        public State getActiveChildState()
        {
            return m_aoStack.Count > 0 ? m_aoStack[m_aoStack.Count - 1] : null;
        }

        public T getActiveChildStateComponent<T>()
        {
            State oChild = getActiveChildState();
            return oChild != null ? oChild.GetComponent<T>() : default;
        }

        // Linked states keep the parent and machine that linkStates gave them.
        void link()
        {
            if (m_oStateMachine == null) m_oStateMachine = GetComponentInParent<StateMachine>(true);
            if (m_oParentState == null && transform.parent != null) m_oParentState = transform.parent.GetComponentInParent<State>(true);
        }

        // The target's validator has the last word; the priority rule gives way to _bForce.
        bool accepts(State _oFrom, bool _bForce)
        {
            if (m_oTransitionFromValidator != null && !m_oTransitionFromValidator(_oFrom)) return false;
            State oCurrent = m_oParentState != null ? m_oParentState.getActiveChildState() : null;
            return _bForce || oCurrent == null || oCurrent == this || m_iInterruptPriority >= oCurrent.m_iInterruptPriority;
        }

        /// <summary>
        /// Makes this state the only active child of its parent, entering the parents on the way
        /// when they are not active. Nothing happens when it already is the active child.
        /// </summary>
        internal void enter()
        {
            State oParent = m_oParentState;
            if (oParent == null || oParent.getActiveChildState() == this) return;
            if (!oParent.m_bActive)
            {
                oParent.m_oEnterChild = this;
                oParent.enter();
                return;
            }
            m_oPreviousState = oParent.getActiveChildState();
            oParent.popChildren(0);
            oParent.pushChild(this);
        }

        void pushChild(State _oChild)
        {
            m_aoStack.Add(_oChild);
            _oChild.activate();
        }

        protected void popChildren(int _iFrom)
        {
            while (m_aoStack.Count > _iFrom)
            {
                State oTop = m_aoStack[m_aoStack.Count - 1];
                m_aoStack.RemoveAt(m_aoStack.Count - 1);
                oTop.deactivate();
            }
        }
    }
}
