/*
 * Runs a short lunge toward where a ball in flight will be and resolves any contact into a steal
 * or a deflection. activate fixes the start and end points and the duration, rolls steal versus
 * hit from a distance-based curve, faces and animates the player to one side, activates that
 * side's intercept colliders and turns off the main collider. update slides the player along the
 * line by elapsed time and checks for a body hit; a hit during a pass either hands the ball to the
 * player or knocks it away. If there is no steal, the player returns to moving when time runs out.
 * getScore ranks candidates with the same end-point math, and disableStuff restores the colliders.
 */
using System.Linq;
using UnityEngine;

namespace bounce
{
    public class PlayerIntercept : PlayerMechanic
    {
        [SerializeField]
        private float m_fMaxDistance = 1f;
        [SerializeField]
        private float m_fSpeed = 10f;
        [SerializeField]
        private float m_fDefaultDuration = 1f;

        [SerializeField]
        private AnimationCurve m_oStealByDistanceProbability;
        [SerializeField]
        private float m_fBlendStart = 0.1f;

        [SerializeField]
        private string m_sAnimationLeft = "interceptStartLeft";
        [SerializeField]
        private string m_sAnimationRight = "interceptStartRight";

        [SerializeField]
        private string m_sAnimationNoGrabLeft = "interceptGrabBallEndLeft";
        [SerializeField]
        private string m_sAnimationNoGrabRight = "interceptNoGrabBallEndRight";

        [SerializeField]
        private string m_sAnimationGrabLeft = "interceptGrabBallEndLeft";
        [SerializeField]
        private string m_sAnimationGrabRight = "interceptGrabBallEndRight";

        /// <summary>
        /// Rolled once per lunge; true only when the distance and time checks pass and the
        /// probability roll succeeds.
        /// </summary>
        private bool m_bStealOrThrow;

        private Vector2 m_v2InitialPlayerPosition;
        private Vector2 m_v2FinalPlayerPosition;

        private bool m_bLeftOrRight;

        /// <summary>
        /// Holds the last interpolated point, so each update adds only the change since the
        /// previous frame to the player's position.
        /// </summary>
        private Vector2 m_v2LastPositionCalculated;
        private float m_fDuration;

        private BallBlockedEvent m_ballBlockedEvent;
        private BallInterceptedEvent m_ballInterceptedEvent;

        /// <summary>
        /// Checked only in practice mode, where it turns one deflection into a steal and then
        /// resets itself.
        /// </summary>
        private bool m_bForceSteal;

        public bool ForceSteal
        {
            get { return m_bForceSteal; }
            set { m_bForceSteal = value; }
        }

        public override void activate()
        {
            base.activate();

            m_v2InitialPlayerPosition = m_oPlayer.m_vPosXZ;

            float fDistance, fIntersectionTime;
            m_v2FinalPlayerPosition = getFinalPosition(m_v2InitialPlayerPosition, out fDistance, out fIntersectionTime);
            m_fDuration = getDuration(fDistance, fIntersectionTime);
            bool bDistanceOk = isDistanceOk(fDistance);
            bool bTimeOk = isTimeOk(fIntersectionTime);

            m_bStealOrThrow = bDistanceOk && bTimeOk && getStealOrThrow(fDistance);

            m_oPlayer.setWantedForward(Utils.toVector3xz((m_v2FinalPlayerPosition - m_v2InitialPlayerPosition).normalized), true);

            // Side is chosen by the signed angle from the move direction to where the ball was
            // last touched: zero or negative gives the left animation, paired with the RIGHT side
            // colliders.
            float fRelativeAngle = Utils.signedAngle(m_oBall.m_vLastPlayerTouchedPosition - m_v2InitialPlayerPosition, m_v2FinalPlayerPosition - m_v2InitialPlayerPosition);
            m_bLeftOrRight = fRelativeAngle <= 0;

            GameUtils.playPlayerAnimation(m_oPlayer, m_bLeftOrRight ? m_sAnimationLeft : m_sAnimationRight, m_fBlendStart);

            m_oPlayer.m_oPlayerColliderIntercept.setSideCollidersActive(m_bLeftOrRight ? ePlayerColliderPartSide.RIGHT : ePlayerColliderPartSide.LEFT);

            // Any stale hit flag is cleared before the lunge so the first update cannot report an
            // earlier contact.
            m_oPlayer.resetBodyHit();
            m_oPlayer.disableCollider();

            m_v2LastPositionCalculated = m_v2InitialPlayerPosition;

            SceneSingleton<RewiredManager>.Instance.vibrate(m_oPlayer.m_iPlayerId, eVibrate.SOFT);

            string sLog = "Intercept " + (m_bStealOrThrow ? "Steal" : "Hit");
            DebugManager.log(string.Format("{0} -> {1} (xz: {2}, t: ,{3})", m_oPlayer.name, sLog, bDistanceOk, bTimeOk), eLogFlags.GAMEPLAY);
        }

        public override void update()
        {
            base.update();

            // Clamping keeps the player at the end point once the duration is exceeded. With the
            // default fields, MaximumDuration is 1 / 10 = 0.1 s while the look-ahead is 0.2 s, so
            // the duration is 0.1 s and isTimeOk fails.
            float fNormalizedTime = m_oState.m_fTimer / m_fDuration;
            fNormalizedTime = Mathf.Clamp01(fNormalizedTime);

            Vector2 v2ExpectedPlayerPosition = Vector2.Lerp(m_v2InitialPlayerPosition, m_v2FinalPlayerPosition, fNormalizedTime);

            Vector2 v2UpdateVelocity = v2ExpectedPlayerPosition - m_v2LastPositionCalculated;

            m_v2LastPositionCalculated = v2ExpectedPlayerPosition;

            m_oPlayer.setPosition(Utils.toVector3xz(m_oPlayer.m_vPosXZ + v2UpdateVelocity));
            // Velocity is derived from this frame's step so other systems see the lunge speed.
            m_oPlayer.m_vVelocity = v2UpdateVelocity / Time.deltaTime;

            // Only a steal returns true; after a deflection the lunge continues until its time
            // ends.
            if (!checkContact())
            {
                if (fNormalizedTime >= 1)
                {
                    behaviorFinished();
                    m_oPlayer.toMove(true);

                    GameUtils.playPlayerAnimation(m_oPlayer, m_bLeftOrRight ? m_sAnimationNoGrabLeft : m_sAnimationNoGrabRight, 0);
                }
            }
        }

        private bool checkContact()
        {
            if (m_oPlayer.isBodyHit())
            {
                disableStuff();
                // A body hit in any other ball state just restores the colliders.
                if (m_oBall.BallState == eBallState.Pass)
                {
                    SceneSingleton<RewiredManager>.Instance.vibrate(m_oPlayer.m_iPlayerId, eVibrate.MEDIUM);

                    if (m_bStealOrThrow)
                    {
                        m_oBall.takeBall(m_oPlayer);
                        m_oPlayer.toMoveBall(true);
                        GameUtils.playPlayerAnimation(m_oPlayer, m_bLeftOrRight ? m_sAnimationGrabLeft : m_sAnimationGrabRight, 0);
                        behaviorFinished();
                        return true;
                    }
                    else
                    {
                        if (SceneSingleton<GameCommon>.Instance.isPractice())
                        {
                            if (!ForceSteal)
                            {
                                // Practice deflection: the ball is sent in a reversed random
                                // horizontal direction at a quarter of its speed.
                                m_oBall.m_v3Velocity = -Utils.randomDirectionXZ(m_oBall.m_v3Velocity) * 0.25f;
                                m_oBall.executeShot(m_oPlayer, false, true);
                            }
                            else
                            {
                                m_bForceSteal = false;

                                m_oBall.takeBall(m_oPlayer);
                                m_oPlayer.toMoveBall(true);
                                GameUtils.playPlayerAnimation(m_oPlayer, m_bLeftOrRight ? m_sAnimationGrabLeft : m_sAnimationGrabRight, 0);
                                behaviorFinished();
                                return true;
                            }
                        }
                        else
                        {
                            // Match deflection: a random direction is flattened and normalized,
                            // shot with a random strength between 0.75 and 1, and the ball is
                            // freed while this player avoids picking it up.
                            Vector3 v3Direction = -Utils.randomDirectionXZ(m_oBall.m_v3Velocity);

                            v3Direction.y = 0;
                            GameUtils.shotTime(m_oBall, m_oPlayer, v3Direction.normalized, RandomUtils.range(0.75f, 1f));

                            m_oBall.BallState = eBallState.Free;
                            m_oPlayer.avoidGettingBall();
                        }
                        // The event carries the predicted ball time of the first receiving
                        // teammate of the last toucher, or 0 when none is receiving.
                        SignalBus.AbstractFire(new BallInterceptedEvent(m_oBall.PlayerLastTouched.m_oMyTeam.m_aoPlayers.Where(t => t.isReceiving()).Select(t => t.PlayerReceiving.m_fPredictedBallTime).FirstOrDefault()), true);

                        FENVERIXUtils.playEvents(m_oPlayer.m_oBlockEvent);
                        SceneSingleton<VFXManager>.Instance.playHit();

                        m_oPlayer.getMatchStats()?.addValue(eAwardStat.INTERCEPT, 1);
                    }
                }
            }

            return false;
        }

        public override void deactivate()
        {
            base.deactivate();
            disableStuff();
        }

        /// <summary>
        /// Returns the lunge distance when both checks pass, otherwise null. It also overwrites
        /// m_fDuration, which activate recomputes anyway.
        /// </summary>
        public float? getScore()
        {
            float fDistance;
            float fIntersectionTime;
            getFinalPosition(m_oPlayer.m_vPosXZ, out fDistance, out fIntersectionTime);
            m_fDuration = getDuration(fDistance, fIntersectionTime);

            return isDistanceOk(fDistance) && isTimeOk(fIntersectionTime) ? fDistance : default(float?);
        }

        /// <summary>
        /// The look-ahead is fixed at 0.2 s. Distance is capped at m_fMaxDistance, so isDistanceOk
        /// always passes for this result. Example: a predicted ball 2.5 m away with the default max
        /// of 1 gives an end point 1 m toward it.
        /// </summary>
        private Vector2 getFinalPosition(Vector2 _v2PlayerPosition, out float _fDistance, out float _fIntersectionTime)
        {
            _fIntersectionTime = 0.2f;

            Vector2 v2BallPosAtTime = Utils.xz(m_oBall.getBallPosAtTime(_fIntersectionTime, 100, 0, false));
            _fDistance = Mathf.Min(Utils.distance(v2BallPosAtTime, _v2PlayerPosition), m_fMaxDistance);
            Vector2 v2MoveDirection = v2BallPosAtTime - _v2PlayerPosition;

            return _v2PlayerPosition + v2MoveDirection.normalized * _fDistance;
        }

        private float getDuration(float _fDistance, float _fIntersectionTime)
        {
            if (!isDistanceOk(_fDistance))
            {
                return m_fDefaultDuration;
            }

            return Mathf.Min(_fIntersectionTime, MaximumDuration);
        }

        private bool isDistanceOk(float _fDistance)
        {
            return _fDistance <= m_fMaxDistance;
        }

        private bool isTimeOk(float _fIntersectionTime)
        {
            return _fIntersectionTime <= MaximumDuration;
        }

        /// <summary>
        /// Time to cover the full max distance at m_fSpeed; 0.1 s with the defaults.
        /// </summary>
        private float MaximumDuration
        {
            get { return m_fMaxDistance / m_fSpeed; }
        }

        /// <summary>
        /// The distance is scaled to 0–1 before the curve is sampled; for example, 0.5 m of a 1 m
        /// maximum reads the curve at 0.5 and uses the result as the steal probability.
        /// </summary>
        private bool getStealOrThrow(float _fDistance)
        {
            float fNormalizedDistance = _fDistance / m_fMaxDistance;

            return Utils.evaluateProbability(m_oStealByDistanceProbability.Evaluate(fNormalizedDistance));
        }

        private void disableStuff()
        {
            m_oPlayer.m_oPlayerColliderIntercept.setCollidersActive(false);

            m_oPlayer.resetBodyHit();
            m_oPlayer.enableCollider();
        }
    }
}
