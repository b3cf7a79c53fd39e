/*
 * Base class for behaviours that drive one player. It resolves the player from the parent
 * hierarchy unless one was assigned, and caches the global ball. It can mark the pass target each
 * update, and it tracks a finished flag that lets uninterruptable subclasses refuse to exit until
 * they report completion.
 */
using UnityEngine;
using System;

namespace bounce
{
    public class PlayerBehavior : Behavior
    {
        bool m_bBehaviourFinished = false;

        [NonSerialized]
        public PlayerEntity m_oPlayer;
        protected BallEntity m_oBall;
        protected override void initialize()
        {
            base.initialize();
            if (m_oPlayer == null)
            {
                // A player assigned beforehand is kept; otherwise the nearest PlayerEntity in the
                // parents is used.
                m_oPlayer = transform.GetComponentInParent<PlayerEntity>();

            }
            m_oBall = GameUtils.ms_oBall;
        }
        public override void activate()
        {
            base.activate();

            // Each activation clears the finished flag, so an uninterruptable behaviour must call
            // behaviorFinished again before it can exit.
            m_bBehaviourFinished = false;
        }
        public override void update()
        {
            base.update();

            if (isPassTargetMarked())
            {
                markPassTarget();
            }
        }

        public override void deactivate()
        {
            base.deactivate();
            if (isUninterruptable() && m_bBehaviourFinished)
            {
                return;
            }
        }

        void markPassTarget()
        {
            PlayerEntity oPassTarget = GameUtils.getPassTarget(m_oPlayer);
            // Only players not under CPU control mark their pass target.
            if (oPassTarget != null && !m_oPlayer.isCpuControlled())
            {
                oPassTarget.markPassTarget();
            }
        }

        /// <summary>
        /// Subclasses return true to mark the pass target on every update.
        /// </summary>
        protected virtual bool isPassTargetMarked()
        {
            return false;
        }

        public void behaviorFinished()
        {
            m_bBehaviourFinished = true;
        }

        protected virtual bool isUninterruptable()
        {
            return false;
        }
        public bool canExit()
        {
            // Exiting is blocked only while the behaviour is uninterruptable and has not yet
            // called behaviorFinished.
            return !isUninterruptable() || m_bBehaviourFinished;
        }
    }
}
