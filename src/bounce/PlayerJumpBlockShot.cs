/*
 * Jump block aimed at a jump shot, or at a shot ball already in flight. initialize expands
 * weighted deflection-angle entries into a runtime list, so a uniform random pick respects the
 * weights. activate finds the shooter, computes where to land with getFinalPosition and faces the
 * ball's origin. On a body hit with a rising shot ball, update frees the ball, deflects it at a
 * random angle and fires the block event and stats. The public getFinalPosition and canSucceed run
 * the same geometry for planning.
 */
using UnityEngine;
using System.Collections.Generic;

namespace bounce
{
    public class PlayerJumpBlockShot : PlayerJumpBlock {

        [System.Serializable]
        public class BallBlockData {
            /// <summary>
            /// Number of copies of this entry in the runtime list; 0 means it is never chosen.
            /// </summary>
            public int m_iWeight;
            /// <summary>
            /// Range the deflection angle is drawn from; the angle then gets a random sign.
            /// </summary>
            public Vector2 m_vMinMaxAngle;

            [System.NonSerialized]
            public float m_fProbability;
        }

        public List<BallBlockData> m_aoBallBlock = new List<BallBlockData>();

        List<BallBlockData> m_aoBallBlockRuntime = new List<BallBlockData>();

        protected override void initialize() {
            base.initialize();
            // Each entry is added m_iWeight times, e.g. weights 3 and 1 give four items and the
            // first is picked 3 times in 4.
            for (int i = 0; i < m_aoBallBlock.Count; ++i) {
                for (int j = 0; j < m_aoBallBlock[i].m_iWeight; ++j) {
                    m_aoBallBlockRuntime.Add(m_aoBallBlock[i]);
                }
            }
        }

        #region Methods
        public override void activate() {
            base.activate();

            Vector3 v3Position = m_oPlayer.transform.position;
            m_v2InitialPosition = UnityUtils.toVector2xz(v3Position);

            // Launched means the ball is in Shot state and no longer held.
            bool bIsBallLaunched = m_oBall.BallState == eBallState.Shot && !m_oBall.isInHands();
            PlayerEntity oShooter = getShooter(bIsBallLaunched);

            // With no shooter the player jumps straight up in place.
            if (oShooter == null) {
                m_v2FinalPosition = m_v2InitialPosition;
            } else {
                Vector3 v3BallOrigin = getBallOrigin(bIsBallLaunched, oShooter);
                m_v2FinalPosition = getFinalPosition(m_v2InitialPosition, v3BallOrigin, bIsBallLaunched,
                                                     oShooter, out Vector3 _, out bool _);
                // Faces the ball's origin so the jump's hand offset points toward the shot.
                Vector2 v2DirectionFromInitialToBallOrigin = (UnityUtils.toVector2xz(v3BallOrigin) - m_v2InitialPosition).normalized;
                m_oPlayer.setWantedForward(v2DirectionFromInitialToBallOrigin.toVector3xz(), true);
            }
        }

        public override void update() {
            base.update();

            // The hit is consumed here, so a hit that fails the checks below is not retried.
            if (!m_oPlayer.isBodyHit()) return;
            m_oPlayer.resetBodyHit();
            
            if (m_oBall.isInHands()) return;
            if (m_oBall.BallState == eBallState.Unblockable) return;

            // Colliders go off after any hit on a loose, blockable ball, even if the ball is
            // descending and no block follows.
            m_oPlayer.m_oPlayerColliderJump.setCollidersActive(false);

            // A falling ball is not blocked.
            if (m_oBall.m_v3Velocity.y < 0) return;

            if (m_oBall.BallState == eBallState.Shot) {
                m_oBall.BallState = eBallState.Free;
                blockBall();

                SceneSingleton<VFXManager>.Instance.playHit();
                SceneSingleton<RewiredManager>.Instance.vibrate(m_oPlayer.m_iPlayerId, eVibrate.STRONG);

                BallBlockedEvent block_event = new BallBlockedEvent(
                    isGroundBlock: false,
                    isDunkBlock: false,
                    isJumpBlock: true,
                    bIsPalmed: m_bPalmed,
                    isSteal: false,
                    isSmackBlock: false
                ) {
                    IsPriorityEvent = true
                };

                block_event.SetGroundBlock(false);

                FENVERIXUtils.playEvents(m_oPlayer.m_oBlockEvent);

                SignalBus.AbstractFire(block_event, true);

                if (m_oPlayer.m_oMyTeam.isHumanTeam()) {

                    if (m_oPlayer.isHuman()) {
                        int index = m_oPlayer.m_iIndexInTeam;
                        m_oPlayer.m_oMyTeam.m_aoAvatarStats[index].addValue(eAwardStat.BLOCK_SHOT, 1);
                        m_oPlayer.m_oMyTeam.checkTripleDouble(index);
                    }
                    m_oPlayer.getMatchStats()?.addValue(eAwardStat.BLOCK_SHOT, 1);
                    StateMachineSingleton<AchievementsManager>.Instance.block();
                }
            }
        }

        #endregion Methods

        /// <summary>
        /// Treats the ball's current position as the origin of a shot not yet launched, measured
        /// from the start point set by the last activate.
        /// </summary>
        public bool canSucceed(PlayerEntity _oShooter) {

            getFinalPosition(m_v2InitialPosition, m_oBall.transform.position, false,  _oShooter,
                             out Vector3 _v3WantedBallInterceptionPoint, out bool _bCanReachInterceptionPoint);
            return _bCanReachInterceptionPoint;
        }

        /// <summary>
        /// Picks shooter and ball origin the same way as activate. With no shooter, returns the
        /// start point as unreachable and reports the interception point as the raised hand
        /// position facing the ball.
        /// </summary>
        public Vector2 getFinalPosition(Vector2 _v2InitalPosition, out Vector3 _v3WantedBallInterceptionPoint,
                                        out bool _bCanReachInterceptionPoint) {
            Vector2 v2FinalPosition;
            bool bIsBallLaunched = m_oBall.BallState == eBallState.Shot && !m_oBall.isInHands();
            PlayerEntity oShooter = getShooter(bIsBallLaunched);
            if (oShooter == null) {
                v2FinalPosition = _v2InitalPosition;
                _bCanReachInterceptionPoint = false;
                _v3WantedBallInterceptionPoint = getJumpInterceptionPoint(_v2InitalPosition, GameUtils.posXZ(m_oBall) - _v2InitalPosition);
            } else {
                Vector3 v3BallOrigin = getBallOrigin(bIsBallLaunched, oShooter);
                v2FinalPosition = getFinalPosition(_v2InitalPosition, v3BallOrigin, bIsBallLaunched,
                                                   oShooter, out _v3WantedBallInterceptionPoint, out _bCanReachInterceptionPoint);
            }

            return v2FinalPosition;
        }

        Vector2 getFinalPosition(Vector2 _v2InitalPosition, Vector3 _v3BallOrigin, bool _bIsBallLaunched,
                                 PlayerEntity _oShooter, out Vector3 _v3WantedBallInterceptionPoint,
                                 out bool _bCanReachInterceptionPoint) {
            // Shot line: for a launched ball, from its hit position along its XZ velocity;
            // otherwise from the ball origin toward the rival hoop.
            Vector2 v2ShootStartPosition = _bIsBallLaunched ? m_oBall.m_vHitInitialPosition.xz() : _v3BallOrigin.toVector2xz();
            Vector2 v2InitialToShootStartDirection;

            if (!_bIsBallLaunched) v2InitialToShootStartDirection = GameUtils.getRivalHoopDirection(_oShooter);
            else {
                Vector2 v2BallVelocityXZ = m_oBall.m_v3Velocity.xz();
                v2InitialToShootStartDirection = v2BallVelocityXZ.normalized;
            }
            // Projects the jumper onto the shot line. E.g. perpendicular offset 1.2 (squared 1.44)
            // and apex reach 2 (squared 4) leave sqrt(2.56) = 1.6 of reach along the line, so a
            // projection of 5 samples the shot at 3.4.
            float fProjectPointInLineDistance = Math2D.projectPointInLineDistance(_v2InitalPosition, v2ShootStartPosition,
                                                                                  v2InitialToShootStartDirection);
            float fDiffBetweenDistancesToShootStartAndInterceptionPoint = Utils.sqrDistance((v2ShootStartPosition + (fProjectPointInLineDistance *
                                                                                                                     v2InitialToShootStartDirection)), _v2InitalPosition);
            float fCurrentMaxLateralMovement = MaxLateralMovementAtMaxHeight;
            float fSqrPlayerMovementMinusForwardDistance = Mathf.Max(0, (fCurrentMaxLateralMovement * fCurrentMaxLateralMovement) - fDiffBetweenDistancesToShootStartAndInterceptionPoint);
            // Offset the delta of the trajectory
            float fForwardMinusLateralMovement = Mathf.Max(0, fProjectPointInLineDistance - Mathf.Sqrt(fSqrPlayerMovementMinusForwardDistance));

            Vector3 v3ShootTarget = getShootTarget(_oShooter);
            // Interception point is the predicted ball position that far along the trajectory.
            _v3WantedBallInterceptionPoint = _bIsBallLaunched ? m_oBall.calculateShotPositionAtDistance(fForwardMinusLateralMovement) :
                m_oBall.calculateShotPositionAtDistance(_v3BallOrigin, v3ShootTarget, fForwardMinusLateralMovement);

            float fShootTargetRadiusAtCircle = getShootTargetRadius(_oShooter) * 2f;
            float fShootTargetRadiusSqr = fShootTargetRadiusAtCircle * fShootTargetRadiusAtCircle;

            // Near the hoop, within twice its radius in XZ, the target moves to where the shot
            // line enters that circle, keeping its height. If the shot starts inside the circle,
            // or no entry point exists, the jumper's own position is used.
            if (Utils.sqrDistanceXZ(_v3WantedBallInterceptionPoint, v3ShootTarget) < fShootTargetRadiusSqr) {
                Vector2 v2ShootStartPositionToTargetDirection = _v2InitalPosition; /* We are at the hoop already, so we don't translate */
                if (Utils.sqrDistance(v2ShootStartPosition, v3ShootTarget.xz()) >= fShootTargetRadiusSqr) {
                    v2ShootStartPositionToTargetDirection = (v2ShootStartPosition + (v2InitialToShootStartDirection * Math2D.getDistanceToCircleInLine(v2ShootStartPosition, v2InitialToShootStartDirection,
                                                                                                                                                       v3ShootTarget.xz(), fShootTargetRadiusAtCircle))) ?? _v2InitalPosition;
                }
                _v3WantedBallInterceptionPoint = UnityUtils.toYAt(Utils.toVector3xz(v2ShootStartPositionToTargetDirection), _v3WantedBallInterceptionPoint.y);
            }

            Vector2 v2FromInitialToShootDirection = (v2ShootStartPosition - _v2InitalPosition).normalized;
            // Subtracting the hand offset gives where the body must be; its XZ difference from the
            // start is the travel needed.
            Vector3 v3InterceptionPointDelta = _v3WantedBallInterceptionPoint - getPreJumpInterceptionPoint(Vector2.zero, v2FromInitialToShootDirection);
            Vector2 v2FinalVector = v3InterceptionPointDelta.toVector2xz() - _v2InitalPosition;
            Vector2 v2FinalVectorNormalized = v2FinalVector.normalized;

            // Needed travel as a share of apex reach, e.g. 1.5 over 2 gives 0.75.
            float fCompensationToMaxDistance = v2FinalVector.magnitude / MaxLateralMovementAtMaxHeight;

            // Reachable when that share is at most 1, the height fits within max jump height, and
            // the jumper lies ahead of the shot start along the line.
            _bCanReachInterceptionPoint = fCompensationToMaxDistance <= 1f && v3InterceptionPointDelta.y <= m_fMaxHeight && Math2D.projectPointInLineDistance(_v2InitalPosition, v2ShootStartPosition, v2InitialToShootStartDirection) > 0f;
            // The share is applied to the full lateral movement, so the apex lands on the target;
            // e.g. 0.75 of 2 gives 1.5.
            float fDistance = Mathf.Clamp01(fCompensationToMaxDistance) * getMaxLateralMovement();

            // Final point is kept inside the court with a margin of one player radius.
            return SceneSingleton<CourtManager>.Instance.clampPositionInsideCourt((_v2InitalPosition + (fDistance * v2FinalVectorNormalized)).toVector3xz(),
                                                                                 -m_oPlayer.m_oStats.m_fPlayerRadius).toVector2xz();
        }

        Vector3 getBallOrigin(bool _bIsBallLaunched, PlayerEntity _oShooter) {
            // A ball not yet launched is predicted at the shot's mean ascension time; a launched
            // ball uses where it is now.
            if (!_bIsBallLaunched) {
                return _oShooter.getBallPositionAtMeanShotAscensionTime();
            }
            return m_oBall.transform.position;
        }

        /// <summary>
        /// Target is the board of the team the shooter attacks.
        /// </summary>
        Vector3 getShootTarget(PlayerEntity _oShooter) { return _oShooter.m_oMyTeam.getRivalTeam().getBoardPosition(); }

        float getShootTargetRadius(PlayerEntity _oShooter) { return _oShooter.m_oMyTeam.getRivalTeam().getHoopRadius(); }

        /// <summary>
        /// A held ball belongs to its owner; a flying one to whoever touched it last.
        /// </summary>
        PlayerEntity getShooter(bool _bIsBallLaunched) {
            if (!_bIsBallLaunched)
                return m_oBall.PlayerOwner;
            return m_oBall.PlayerLastTouched;
        }

        void blockBall() {
            // Picks a weighted entry, draws an angle from its range, flips its sign half the time
            // and sends the ball along the rotated forward at speed 5.
            float fAngles = RandomUtils.range(RandomUtils.getRandomElement(m_aoBallBlockRuntime).m_vMinMaxAngle) * (RandomUtils.value() < 0.5f ? 1 : -1);
            DebugManager.log(string.Format("Angle {0}", fAngles), eLogFlags.ZENMEZO);
            GameUtils.shot(m_oBall, m_oPlayer, Utils.rotateClockwiseXZ(m_oPlayer.getForward(), fAngles) * 5);
        }
    }

}
