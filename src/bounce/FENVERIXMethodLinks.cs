using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    /// <summary>
    /// The links between states and events that events, behaviors and managers call.
    /// </summary>
    public static class FENVERIXUtils
    {
        /// <summary>
        /// Plays the timed events on _oObject (and below it with _bIncludeChildren). Unless
        /// notCancel, the delayed ones still waiting from an earlier play are dropped first.
        /// </summary>
        public static void playEvents(this GameObject _oObject, bool _bIncludeChildren = false, bool notCancel = false)
        {
            if (!notCancel) cancelEvents(_oObject, _bIncludeChildren);
            foreach (TimedEvent oEvent in getEvents(_oObject, _bIncludeChildren)) if (oEvent.enabled) playEvent(oEvent);
        }

        /// <summary>
        /// Drops the delayed plays still waiting for the timed events on _oObject.
        /// </summary>
        public static void cancelEvents(GameObject _oObject, bool _bIncludeChildren = false)
        {
            GameStateManager oManager = StateMachineSingleton<GameStateManager>.Instance;
            if (oManager == null) return;
            foreach (TimedEvent oEvent in getEvents(_oObject, _bIncludeChildren)) oManager.m_aoDelayedEvents.RemoveAll(o => o.m_oEvent == oEvent);
        }

        /// <summary>
        /// Plays the event now, or after its m_fTime through GameStateManager.
        /// </summary>
        public static void playEvent(TimedEvent _oEvent)
        {
            if (_oEvent.m_fTime > 0) StateMachineSingleton<GameStateManager>.Instance.addDelayedEvent(_oEvent, _oEvent.m_fTime);
            else _oEvent.play();
        }

        static TimedEvent[] getEvents(GameObject _oObject, bool _bIncludeChildren)
        {
            return _bIncludeChildren ? _oObject.GetComponentsInChildren<TimedEvent>(true) : _oObject.GetComponents<TimedEvent>();
        }

        /// <summary>
        /// Asks for the change from _oFrom to _oTarget (see State.changeState), or with _bStack
        /// stacks _oTarget on _oFrom at once.
        /// </summary>
        public static void changeState(State _oFrom, State _oTarget, State _oCaller = null, bool _bForce = false, bool _bStack = false)
        {
            State oFrom = _oFrom != null ? _oFrom : _oCaller;
            oFrom.changeState(_oTarget, oFrom, _bForce, _bStack);
        }

        /// <summary>
        /// Changes the parent of _oTarget to it; the caller, when given, is the state the change
        /// comes from, else the nearest running state above _oTarget, as the parents that do not
        /// run are entered on the way.
        /// </summary>
        public static void changeLonelyState(State _oTarget, State _oCaller = null, bool _bForce = false, bool _bStack = false)
        {
            State oFrom = _oCaller != null ? _oCaller : _oTarget.m_oParentState;
            while (_oCaller == null && !oFrom.m_bActive && oFrom.m_oParentState != null) oFrom = oFrom.m_oParentState;
            changeState(oFrom, _oTarget, null, _bForce, _bStack);
        }

        /// <summary>
        /// Adds the states held by _oContainer (the nearest states at or below it) to the children
        /// of _oParent, as if they were placed below it, and enters the first of them with
        /// _bChangeToFirst.
        /// </summary>
        public static void linkStates(State _oParent, GameObject _oContainer, bool _bChangeToFirst, bool _bForce)
        {
            var aoStates = new List<State>();
            collectStates(_oContainer.transform, aoStates);
            foreach (State oState in aoStates)
            {
                oState.m_oParentState = _oParent;
                // The states that no machine of the container drives are driven by the parent's.
                foreach (State oBelow in oState.GetComponentsInChildren<State>(true))
                {
                    if (oBelow.m_oStateMachine == null || !oBelow.m_oStateMachine.transform.IsChildOf(_oContainer.transform)) oBelow.m_oStateMachine = _oParent.m_oStateMachine;
                }
                if (!_oParent.m_aoChildStates.Contains(oState)) _oParent.m_aoChildStates.Add(oState);
            }
            if (_bChangeToFirst && aoStates.Count > 0) _oParent.changeState(aoStates[0], _oParent, _bForce);
        }

        /// <summary>
        /// Removes the states held by _oContainer from the children of _oParent. When one of them
        /// was running, the parent goes to _oNext, or to its first child.
        /// </summary>
        public static void unlinkStates(State _oParent, GameObject _oContainer, bool _bForce, State _oNext)
        {
            var aoStates = new List<State>();
            collectStates(_oContainer.transform, aoStates);
            bool bWasRunning = aoStates.Contains(_oParent.getActiveChildState());
            _oParent.m_aoChildStates.RemoveAll(aoStates.Contains);
            foreach (State oState in aoStates) oState.m_oParentState = null;
            State oNext = _oNext != null ? _oNext : (_oParent.m_aoChildStates.Count > 0 ? _oParent.m_aoChildStates[0] : null);
            if (bWasRunning && oNext != null) _oParent.changeState(oNext, _oParent, _bForce);
        }

        /// <summary>
        /// The nearest states at or below _oTransform: a state hides the states below it.
        /// </summary>
        internal static void collectStates(Transform _oTransform, List<State> _aoStates)
        {
            State oState = _oTransform.GetComponent<State>();
            if (oState != null)
            {
                _aoStates.Add(oState);
                return;
            }
            foreach (Transform oChild in _oTransform) collectStates(oChild, _aoStates);
        }
    }
}
