/*
 * Holds the machine that applies queued state changes, and the transition conditions that states
 * test. StateMachine extends State. At the start of each update, when neither paused nor inactive,
 * it drains m_aoInterruptionQueue and enters each target whose source is still active, then runs
 * State's own update. StateTransition is the base condition, and its update returns true when the
 * change to m_oTargetState should happen. The subclasses test passing at once, an animation
 * ending, a button or action, a behavior ending, a fade ending, a bool method found by reflection,
 * or another transition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    /// <summary>
    /// A state that carries out the changes asked of the states below it: they wait in
    /// m_aoInterruptionQueue until the start of its next update.
    /// </summary>
    public class StateMachine : State
    {
        /// <summary>
        /// NonSerialized, so the queue starts empty and is not saved with the scene.
        /// </summary>
        [NonSerialized] public List<InterruptionData> m_aoInterruptionQueue = new List<InterruptionData>();

        // Where a change asked while the queue is carried out goes; -1 outside that pass.
        int m_iInsertAt = -1;

        public override void update()
        {
            // A paused or inactive machine keeps its queue, and the changes wait until it runs
            // again.
            if (!m_bPaused && m_bActive)
            {
                // Changes asked while entering a state are carried out next in the same pass,
                // before the ones that were waiting. One whose source state was left meanwhile is
                // dropped.
                while (m_aoInterruptionQueue.Count > 0)
                {
                    InterruptionData oData = m_aoInterruptionQueue[0];
                    m_aoInterruptionQueue.RemoveAt(0);
                    // With m_iInsertAt at 0, queue() places new requests at the front in the order
                    // they are asked. For example, with [A, B] waiting, entering A asks for C and
                    // then D, which gives [C, D, B].
                    m_iInsertAt = 0;
                    // A change with a null m_oFrom is never dropped.
                    if (oData.m_oFrom == null || oData.m_oFrom.m_bActive) oData.m_oTarget.enter();
                }
                // Reset, so that changes asked outside this pass go to the back again.
                m_iInsertAt = -1;
            }
            base.update();
        }

        internal void queue(InterruptionData _oData)
        {
            // Outside the pass, requests are appended. Inside it, each one goes right after the
            // previous insertion, which keeps the order in which they were asked.
            if (m_iInsertAt < 0) m_aoInterruptionQueue.Add(_oData);
            else m_aoInterruptionQueue.Insert(m_iInsertAt++, _oData);
        }

        /// <summary>
        /// Drops the changes asked so far.
        /// </summary>
        public void cleanOnTransition()
        {
            m_aoInterruptionQueue.Clear();
            // Insert throws at an index past the end, so after clearing, an insertion point above
            // 0 must drop back to 0; a value of 0 or -1 is left as it is.
            if (m_iInsertAt > 0) m_iInsertAt = 0;
        }

        /// <summary>
        /// Leaves the running states below the machine, which keeps running, and drops the
        /// changes asked.
        /// </summary>
        public void resetStates()
        {
            popChildren(0);
            // Runs after the states are left, so changes queued while leaving them are cleared as
            // well.
            cleanOnTransition();
        }

        /// <summary>
        /// Starts the machine again from its first states.
        /// </summary>
        public void reset()
        {
            resetStates();
            // Activation comes after the reset, so the machine starts again with an empty queue.
            activate();
        }
    }

    public class MultiTransition : StateTransition
    {
        public State[] m_oPossibleTargetStates;
    }


    public class StateTransition : FenveRixMonoBehaviour
    {
        /// <summary>
        /// The attribute names the methods that an editor line header calls for its colour and its
        /// comment.
        /// </summary>
        [LineHeaderGroup("green", 2f, "getLineColor", "getComment", "setComment")]
        public State    m_oTargetState;
        
        // ================================================================ //
        // METHODS
        // ================================================================ //

        public virtual void activate(){}
        /// <summary>
        /// Hooks for transitions that prepare or undo per-state work, as
        /// TransitionOnSingletonMethod does when it binds its call.
        /// </summary>
        public virtual void deactivate(){}

        public virtual bool update()
        {
            // The base condition never fires.
            return false;
        }

        public override Color getLineColor() => new Color(0.1f, 0.9f, 0.1f);
    }

    public class TransitionAutomatic : StateTransition
    {
        // ================================================================ //
        // STATETRANSITION
        // ================================================================ //

        public override bool update()
        {
            // Fires whenever it is checked.
            return true;
        }
    }

    public class TransitionOnAnimationFinished : StateTransition
    {
        // ================================================================ //
        // INSTANCE
        // ================================================================ //

        public Animator m_oAnimator;

        // ================================================================ //
        // STATETRANSITION
        // ================================================================ //

        public override bool update()
        {
            // The integer part of normalizedTime counts completed loops, so a value above 1 means
            // the layer-0 state has played past its end at least once; at 1.2 it is 20% into a
            // second loop. The IsInTransition check keeps the condition from firing during a
            // blend.
            return m_oAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1 && !m_oAnimator.IsInTransition(0);
        }
    }

    public class TransitionOnAnyButtonPressed : StateTransition
    {
        // ================================================================ //
        // STATETRANSITION
        // ================================================================ //

        public override bool update()
        {

            // Checks the Rewired players in order and stops at the first one with any button newly
            // pressed this frame.
            for (int iPlayer = 0; iPlayer < Rewired.ReInput.players.playerCount; ++iPlayer)
            {
                if (Rewired.ReInput.players.GetPlayer(iPlayer).GetAnyButtonDown())
                {
                    return true;
                }
            }
           
            return false;
        }
    }

    public class TransitionOnBehaviorEnds : StateTransition
    {
        // ================================================================ //
        // INSTANCE
        // ================================================================ //

        public Behavior m_oBehavior;

        // ================================================================ //
        // STATETRANSITION
        // ================================================================ //

        public override bool update()
        {
            // Also fires when the behavior was never activated, since m_bRunning starts false.
            return !m_oBehavior.isEnabledAndRunning();
        }
    }

    public class TransitionOnButtonPressed : StateTransition
    {
        // ================================================================ //
        // INSTANCE
        // ================================================================ //

        public string   button;
        public bool     m_anyPlayer = true;
        public bool     m_anyController;
        public int      player;

        // ================================================================ //
        // STATETRANSITION
        // ================================================================ //

        public override bool update()
        {
            // Precedence runs from any controller, to any player (also chosen when player is -1),
            // to the single player index.
            if (m_anyController)
            {
                return SceneSingleton<RewiredManager>.Instance.GetActionDownAnyController(button);
            }

            if (m_anyPlayer || player == -1)
            {
                return SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer(button);
            }

            return SceneSingleton<RewiredManager>.Instance.GetActionDown(player, button);
        }
    }

    public class TransitionOnFadeFinished : StateTransition
    {
        // ================================================================ //
        // STATETRANSITION
        // ================================================================ //

        public override bool update()
        {
            return StateMachineSingleton<FadeManager>.Instance.IsFadeFinished();
        }
    }

    public class TransitionOnMethod : StateTransition
    {
        // ================================================================ //
        // INSTANCE ATTRIBUTES
        // ================================================================ //

        public FENVERIXComponentGeneric m_oFENVERIXComponent;
        public string               m_sMethod;
        public bool                 m_bResult;
        public bool                 m_bShowInherited;

        // ================================================================ //
        // STATETRANSITION
        // ================================================================ //

        public override bool update()
        {
            // Each check looks up a public method named m_sMethod on the component's runtime type,
            // calls it with no arguments and casts the result to bool. A missing method, a method
            // that takes arguments, or a result that is not a bool throws.
            return (bool)m_oFENVERIXComponent.get().GetType().GetMethod(m_sMethod).Invoke(m_oFENVERIXComponent.get(), null) == m_bResult;
        }
    }

    public class TransitionOnOtherTransition : StateTransition
    {
        // ================================================================ //
        // INSTANCE
        // ================================================================ //

        public StateTransition m_oOther;

        // ================================================================ //
        // STATETRANSITION
        // ================================================================ //

        public override bool update()
        {
            // Delegates the test, so several states can share one condition. The other
            // transition's activate is not called from here.
            return m_oOther.update();
        }
    }
}
