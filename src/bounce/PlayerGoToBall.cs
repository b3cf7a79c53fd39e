/*
 * Chases the ball with an AI player and rates how suitable the player is for that chase. On
 * activation, a timer starts with a random delay taken from the difficulty stats; after it
 * finishes, update enables AI sprint, and deactivate turns both sprint and the trail off again.
 * Each frame updateMovement aims at the ball, or during a rebound at an estimated interception
 * point on the ball's ground path, then steers with the same evasion helpers as other movement
 * behaviors. getGoToBallCandidateScore reuses that interception estimate for rebounds.
 */
using System.Linq;
using UnityEngine;

namespace bounce
{
    public class PlayerGoToBall : PlayerBehavior
    {
        private Timer m_oSprintDelayTimer;

        public override void activate()
        {
            base.activate();

            m_oSprintDelayTimer.start(RandomUtils.range(m_oPlayer.DifficultyStats.m_v2GoToBallSprintDelay));
        }

        public override void deactivate()
        {
            base.deactivate();
            m_oPlayer.m_bAISprint = false;
            m_oPlayer.showTrail(false);
        }

        public override void update()
        {
            base.update();

            if (m_oSprintDelayTimer.isFinished())
            {
                m_oPlayer.m_bAISprint = true;
            }

            updateMovement();

            if (m_oPlayer.checkTransitionsToMoveBall())
            {
                m_oPlayer.toMoveBall(false);
            }
        }

        /// <summary>
        /// The units differ by ball state: squared distance to the first bounce for shots, squared
        /// distance to the ball by default, but plain distance for rebounds. For example, a player
        /// 3 m away scores 9 by default but about 3 during a rebound.
        /// </summary>
        public float getGoToBallCandidateScore()
        {
            Vector2 v2PlayerPos = m_oPlayer.m_vPosXZ;
            float fScore;

            switch (m_oBall.BallState)
            {
                case eBallState.Shot:
                    fScore = Utils.sqrDistance(v2PlayerPos, m_oBall.m_vFirstBounce);
                    break;

                case eBallState.Rebound:
                    fScore = getReboundGoToBallScore(v2PlayerPos);
                    break;

                default:
                    fScore = Utils.sqrDistance(v2PlayerPos, m_oBall.m_vPosXZ);
                    break;
            }

            return fScore;
        }

        private void updateMovement()
        {
            Vector2 v2PlayerPos = m_oPlayer.m_vPosXZ;
            Vector2 v2TargetPos = getTargetPosition(v2PlayerPos);
            Vector2 v2OriginalTarget = v2TargetPos;

            PlayerEntity poMinDistPlayer;
            EvasionUtils.getBestPointAroundPlayers(m_oPlayer, v2TargetPos, 0.025f, out v2TargetPos, out poMinDistPlayer);

            // Magic number
            float fMinRadius = EvasionUtils.getMinRadiusOccupationAware(m_oPlayer, v2TargetPos, 0.2f);

            // Speed and trail follow whether the player is actually sprinting, not the delay timer
            // directly.
            bool bSprinting = m_oPlayer.isSprinting();
            float fSpeed = m_oPlayer.getMaxSpeed(false, bSprinting);

            // Braking is off, so the player keeps running through the target as it moves with the
            // ball.
            m_oPlayer.updateVelocityToPoint(v2PlayerPos, v2TargetPos, fSpeed, false, fMinRadius);
            m_oPlayer.m_vVelocity *= EvasionUtils.getEvasionSpeedMultiplier(m_oPlayer, poMinDistPlayer, v2TargetPos, v2OriginalTarget);
            m_oPlayer.showTrail(bSprinting);
            m_oPlayer.updatePositionStep();
        }

        private Vector2 getTargetPosition(Vector2 _v2PlayerPosition)
        {
            Vector2 v2TargetPosition;

            if (m_oBall.BallState == eBallState.Rebound)
            {
                v2TargetPosition = getClosestPositionToBallTrajectory(_v2PlayerPosition);
            }
            else
            {
                v2TargetPosition = m_oBall.m_vPosXZ;
            }

            return v2TargetPosition;
        }

        /// <summary>
        /// Over the hoop, a valid position near the ball is used. Otherwise, for horizontal speeds
        /// above 0.1, fBS is the distance along the ball's direction to the player's projection,
        /// clamped at 0 so the point never falls behind the ball. The time the player needs to
        /// reach that point gives how far the ball travels meanwhile. If the ball would not yet
        /// reach the projection, and the player is more than 0.25 m from it, the projection itself
        /// is the target. Example: ball speed 4, player 3 m away at max speed 6 gives 0.5 s and 2
        /// m; with fBS 5, 2 &lt; 5, so the target is the projection. A slower ball leaves the
        /// target at the offset ball position.
        /// </summary>
        private Vector2 getClosestPositionToBallTrajectory(Vector2 _v2PlayerPosition)
        {
            Vector2 v2BallPos = m_oPlayer.GetOffsetBallPosition(m_oBall.m_vPosXZ);
            Vector2 v2Target = v2BallPos;

            if (GameUtils.isPositionOverHoop(m_oBall.transform.position))
            {
                v2Target = GameUtils.getClosestToBallValidPosition(_v2PlayerPosition, m_oBall.transform.position, 0);
            }
            else
            {
                Vector3 v3Direction = m_oBall.m_v3Velocity;
                Vector2 v2Direction = UnityUtils.toVector2xz(v3Direction);
                float fSpeed = v2Direction.magnitude;

                if (fSpeed > 0.1f)
                {
                    v2Direction /= fSpeed;

                    float fBS = Math2D.projectPointInLineDistance(_v2PlayerPosition, v2BallPos, v2Direction);

                    Vector2 v2InterceptTrajectoryPosition = v2BallPos + Mathf.Max(0, fBS) * v2Direction;

                    float fDistanceToInterceptionPoint = Utils.distance(_v2PlayerPosition, v2InterceptTrajectoryPosition);

                    float fMaxSpeed = m_oPlayer.getMaxSpeedWithoutBall();
                    float fEstimatedInterceptionTime = fDistanceToInterceptionPoint / fMaxSpeed;

                    float fEstimatePosition = fSpeed * fEstimatedInterceptionTime;

                    v2Target = v2BallPos + fEstimatePosition * v2Direction;

                    if (fEstimatePosition < fBS)
                    {
                        float fSqrDistanceToInterceptionPoint = Utils.sqrDistance(v2InterceptTrajectoryPosition, _v2PlayerPosition);

                        if (fSqrDistanceToInterceptionPoint > 0.0625f)
                        {
                            v2Target = v2InterceptTrajectoryPosition;
                        }
                    }
                }
            }

            return v2Target;
        }

        /// <summary>
        /// Mirrors the trajectory estimate above, without the hoop case or the 0.25 m check. If the
        /// ball reaches the projection point first, the score is the distance to where the ball
        /// will be. Otherwise it is the distance to the projection point plus the gap left when the
        /// player and ball close on each other.
        /// </summary>
        private float getReboundGoToBallScore(Vector2 _v2PlayerPosition)
        {
            Vector2 v2BallPos = m_oPlayer.GetOffsetBallPosition(m_oBall.m_vPosXZ);
            Vector2 v2Direction = UnityUtils.toVector2xz(m_oBall.m_v3Velocity);
            float fSpeed = v2Direction.magnitude;

            if (fSpeed < 0.1f)
            {
                return Utils.distance(_v2PlayerPosition, v2BallPos);
            }

            v2Direction /= fSpeed;

            float fBS = Math2D.projectPointInLineDistance(_v2PlayerPosition, v2BallPos, v2Direction);

            Vector2 v2InterceptTrajectoryPosition = v2BallPos + Mathf.Max(0, fBS) * v2Direction;

            float fDistanceToInterceptionPoint = Utils.distance(_v2PlayerPosition, v2InterceptTrajectoryPosition);

            float fMaxSpeed = m_oPlayer.getMaxSpeedWithoutBall();
            float fEstimatedInterceptionTime = fDistanceToInterceptionPoint / fMaxSpeed;

            float fEstimatePosition = fSpeed * fEstimatedInterceptionTime;

            Vector2 v2Target = v2BallPos + fEstimatePosition * v2Direction;

            if (fEstimatePosition >= fBS)
            {
                return Utils.distance(v2Target, _v2PlayerPosition);
            }

            float fPlayerInitialDistance = fBS - fEstimatePosition;

            return fDistanceToInterceptionPoint + getPlayerDistanceToInterceptionPoint(fPlayerInitialDistance, fMaxSpeed, fSpeed);
        }

        /// <summary>
        /// The player and ball close at the sum of their speeds, so the gap left after the player's
        /// share is d times ball speed over the sum. Example: d 2, player 6, ball 4 gives time 0.2
        /// and a pending 0.8.
        /// </summary>
        private float getPlayerDistanceToInterceptionPoint(float _fInitialPlayerDistance, float _fPlayerSpeed, float _fBallSpeed)
        {
            float fTime = _fInitialPlayerDistance / (_fPlayerSpeed + _fBallSpeed);
            float fPendingDistance = _fInitialPlayerDistance - _fPlayerSpeed * fTime;

            return fPendingDistance;
        }
    }
}
