/*
 * Animates a hoop's net when a ball scores, using three net clips and the animator's X and Y blend
 * floats. setBall stores the ball and picks a clip. Clean shots blend from the entry angle. Balls
 * whose Animation is "netblender01" play that clip with zeroed blend values. Any other ball plays
 * "netblender02" and lerps between the ball's two displacement vectors. It may also trigger score
 * effects. A coroutine then clears the stored ball, and isFinished reads that to tell callers when
 * another goal can be taken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    public class GoalNetUpdaterMaster : MonoBehaviour
    {
        private BallEntity m_oBall;
        public Transform m_oHoopBallSuccessTransform;
        public Animator m_oHoopAnimator;

        /// <summary>
        /// The hashes are computed once and shared by every instance, so SetFloat calls skip string
        /// lookups.
        /// </summary>
        private static readonly int X = Animator.StringToHash("X");
        private static readonly int Y = Animator.StringToHash("Y");
        private IEnumerator SetBall()
        {
            // The net counts as busy for 1.5 seconds; clearing the ball afterwards makes
            // isFinished return true.
            yield return new WaitForSeconds(1.5f);
            m_oBall = null;
        }

        public void PlayCleanShoot()
        {
            // Fixed blend values give the clean-shot animation without needing a ball or entry
            // angle.
            m_oHoopAnimator.SetFloat(X, 1);
            m_oHoopAnimator.SetFloat(Y, 0);
            Utils.play(m_oHoopAnimator, "netCleanBlender");
        }

        /// <summary>
        /// Starts the movement of the net when the ball hits the goal.
        /// </summary>
        /// <param name="_oBall">The BallEntity that collided with the goallining.</param>
        public void setBall(BallEntity _oBall, Vector2 v2BallEnterAngle)
        {
            //Check ball is not null.
            if (_oBall == null)
                return;

            m_oBall = _oBall;

            if (_oBall.m_bCleanShot)
            {
                DebugManager.log(v2BallEnterAngle.ToString(), eLogFlags.TALREFEN);
                // Taking the absolute value makes entries from either side give the same X blend.
                m_oHoopAnimator.SetFloat(X, Mathf.Abs(v2BallEnterAngle.x));
                m_oHoopAnimator.SetFloat(Y, v2BallEnterAngle.y);
                Utils.play(m_oHoopAnimator, "netCleanBlender");
            }
            else if (m_oBall.Animation == "netblender01")
            {
                DebugManager.log("WATER DROP", eLogFlags.TALREFEN);
                Utils.play(m_oHoopAnimator, "netblender01");
                m_oHoopAnimator.SetFloat(X, 0);
                m_oHoopAnimator.SetFloat(Y, 0);
                m_oBall.Animation = null;
            }
            else
            {
                Utils.play(m_oHoopAnimator, "netblender02");
                StartCoroutine(LerpNetAnimation());

            }

            // The score effect plays only for clean shots or while the last-touching player is
            // dunking, and playScore is told which.
            if (_oBall.m_bCleanShot || m_oBall.PlayerLastTouched.isInDunk())
            {

                SceneSingleton<VFXManager>.Instance.playScore(m_oBall.m_bCleanShot);
            }

            //release the ball.
            StartCoroutine(SetBall());
            m_oBall.Animation = null;
        }

        private IEnumerator LerpNetAnimation()
        {
            float elapsedTime = 0f;

            while (elapsedTime < .5f)
            {
                elapsedTime += Time.deltaTime;
                // This moves from top to ground displacement over half a second, so at 0.25 s it
                // is halfway. It finishes before SetBall clears m_oBall at 1.5 s.
                var result = Vector2.Lerp(m_oBall.m_v2TopDisplacement, m_oBall.m_v2ScoreHitGroundDisplacement,
                    elapsedTime / .5f);
                m_oHoopAnimator.SetFloat(X, result.x);
                m_oHoopAnimator.SetFloat(Y, result.y);
                yield return null;
            }
        }

        /// <summary>
        /// Returns true if net animation has finished, to know you can make another goal.
        /// </summary>
        /// <returns></returns>
        public bool isFinished()
        {
            return (m_oBall == null);
        }
    }
}
