/*
 * Keeps a computer player passing so the user can intercept. The ball owner passes on activate,
 * and each completed reception triggers another pass 0.65 seconds later. A block, an interception
 * or a player hit by the ball ends the step through next().
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    public class PracticeIntercept : PracticeBehavior
    {
        private CompositeDisposable m_oDisposables = new CompositeDisposable();

        public override void activate()
        {
            base.activate();

            SignalBus.Subscribe<BallBlockedEvent>(OnBallBlocked).AddTo(m_oDisposables);
            SignalBus.Subscribe<BallRecivedEvent>(OnPassDone).AddTo(m_oDisposables);
            SignalBus.Subscribe<BallInterceptedEvent>(OnBallIntercepted).AddTo(m_oDisposables);
            SignalBus.Subscribe<BallPlayerHitEvent>(OnBallIntercepted).AddTo(m_oDisposables);

            m_oPlayer.m_oPlayerIntercept.ForceSteal = true;

            // The user's collider stays off for the whole step and is turned back on in
            // deactivate.
            m_oPlayer.disableCollider();
            m_oBall.PlayerOwner.toPass();
        }


        void OnBallBlocked(BallBlockedEvent oEvent)
        {
            next();
        }


        /// <summary>
        /// Takes object so one handler can serve both BallInterceptedEvent and BallPlayerHitEvent.
        /// </summary>
        void OnBallIntercepted(object oEvent)
        {
            next();
        }

        void OnPassDone(BallRecivedEvent oEvent)
        {
            StartCoroutine(waitForPass());
        }

        IEnumerator waitForPass()
        {
            yield return new WaitForSeconds(0.65f);
            m_oBall.PlayerOwner.toPass();
        }

        public override void deactivate()
        {
            base.deactivate();
            m_oDisposables.Dispose();
            m_oPlayer.enableCollider();
        }
    }
}
