/*
 * Runs a rebound jump. Activate aims the jump with calculateMotion at where the ball will be at
 * the jump's peak time. Each update then places the player on a vertical curve and a lateral lerp
 * toward a court-clamped end point. When the jump colliders report a body hit while the ball is a
 * live, unowned rebound, the player takes the ball and switches to the take-ball state. After the
 * catch, updatePass lets a human who pressed pass, or an AI with a clear lane, pass while
 * airborne. willSucceed reruns the aiming checks to predict whether the jump can reach the ball.
 */
using UnityEngine;

namespace bounce
{
    public class PlayerRebound : PlayerMechanic
    {
        [SerializeField] private float m_fDuration;
        [SerializeField] private AnimationCurve m_oCurveJump;
        [Header("Vertical")]
        [SerializeField] private float m_fMaxHeight = 1.5f;
        /// <summary>
        /// OnValidate sets this to the first point where the jump curve exceeds 0.9.
        /// calculateMotion predicts the ball's position at this time.
        /// </summary>
        [SerializeField] private float m_fMaxHeightTime;

        [SerializeField] private AnimationCurve m_oCurveLateral;
        [Header("Lateral")]
        [SerializeField] private float m_fMaxLateralMovement = 2.5f;

        [Header("Contact")]
        [SerializeField] private State m_oStateTakeBall;

        [Header("Pass")]
        [SerializeField] private PlayerAnimatorPlay m_oPass;
        [SerializeField] private State m_oStateJumpWithoutBall;
        [SerializeField] private State m_oStateFallWithoutBall;
        /// <summary>
        /// x and y are the open bounds of state time within which a pass may start.
        /// </summary>
        [SerializeField] private Vector2 m_v2MinMaxPassTime;
        /// <summary>
        /// Minimum state time that must pass between the catch and a pass.
        /// </summary>
        [SerializeField] private float m_fMinAfterGrabPassTime;
        [SerializeField] private OrientToTarget m_oOrientToTargetComponent;

        private Vector2 m_v2InitialPosition;
        private Vector2 m_v2FinalPosition;
        private Vector3 m_v3Forward;

        private bool m_bShouldSucceed;

        /// <summary>
        /// The last curve position. Update applies only each frame's change to the real position,
        /// so any offset from clamping is kept rather than overwritten.
        /// </summary>
        private Vector2 m_v2LastPositionCalculated;

        /// <summary>
        /// Latches true after the apex and stays true for the rest of the jump.
        /// </summary>
        private bool m_bFalling;

        /// <summary>
        /// Null until the ball is caught. A lifted comparison with null is false, so isPassTime
        /// returns false while this is null.
        /// </summary>
        private float? m_fBallTakenTimestamp;
        private bool m_bPassPressed;

        public override void activate()
        {
            base.activate();

            // Forced mode runs every step even when a check fails, so a direction and end point
            // are always set for the jump.
            calculateMotion(true);
            m_oPlayer.m_oPlayerColliderJump.setCollidersActive(true);
            m_oPlayer.resetBodyHit();

            m_v2LastPositionCalculated = GameUtils.posXZ(m_oPlayer);

            m_bFalling = false;
            m_fBallTakenTimestamp = null;
            m_bPassPressed = false;
            m_oPlayer.getMatchStats()?.addValue(eAwardStat.JUMP, 1);
        }

        private void calculateMotion(bool _bForceCalculate = false)
        {
            // Starts optimistic, and each failed check clears the flag. Without forcing, the first
            // failure returns early and leaves later fields as they were. That is enough for
            // willSucceed.
            m_bShouldSucceed = true;

            m_v2InitialPosition = GameUtils.posXZ(m_oPlayer);
            // The ball position m_fMaxHeightTime ahead, passed through GetOffsetBallPosition. The
            // remaining checks compare the player against this point.
            Vector3 v3OffsetBallPos = m_oPlayer.GetOffsetBallPosition(m_oBall.getBallPosAtTime(m_fMaxHeightTime, 100, 0, false));

            if (_bForceCalculate)
            {
                v3OffsetBallPos.DrawPoint(0.3f, Color.yellow, 2);
                v3OffsetBallPos.DrawPoint2(0.3f, Color.yellow, 2);
            }

            if (GameUtils.isPositionOverHoop(v3OffsetBallPos))
            {
                m_bShouldSucceed = false;

                if (!_bForceCalculate)
                    return;
            }

            Vector2 v2BallPosition = v3OffsetBallPos.toVector2xz();

            m_v3Forward = Utils.toVector3xz(v2BallPosition - m_v2InitialPosition);
            
            Vector3 v3OrientedOffset = getOrientedOffset(m_v3Forward);
            Vector2 vectorFromInitialPositionToBallLocation = v3OffsetBallPos.toVector2xz() - m_v2InitialPosition;
            
            if (_bForceCalculate)
            {
                m_oPlayer.setWantedForward(m_v3Forward, true);
            }

            // Ball height minus the hand offset must lie between m_fMaxHeight - 0.5 and
            // m_fMaxHeight. Example: with a max of 1.5, heights from 1.0 to 1.5 pass; 1.7 is too
            // high and 0.8 too low.
            float heightAtSampledTime = v3OffsetBallPos.y - v3OrientedOffset.y;

            if (heightAtSampledTime > m_fMaxHeight)
            {
                m_bShouldSucceed = false;

                if (_bForceCalculate)
                    DebugManager.log("Too high", eLogFlags.ALSAVIO);

                if (!_bForceCalculate)
                    return;
            }
            else if (heightAtSampledTime < m_fMaxHeight - 0.5f)
            {
                m_bShouldSucceed = false;

                if (_bForceCalculate)
                        DebugManager.log("Too low", eLogFlags.ALSAVIO);

                if (!_bForceCalculate)
                        return;
            }

            // The fraction of the total lateral travel the lateral curve has covered by the peak
            // time.
            float fLateralCurveTime = m_oCurveLateral.Evaluate(m_fMaxHeightTime / m_fDuration);

            // Calculate the maximum distance the player can move to the side in the sampled time
            float maxLateralMovementAtSampledTime = m_fMaxLateralMovement * fLateralCurveTime;

            // Direction where he moves in
            Vector2 vDirection = vectorFromInitialPositionToBallLocation.normalized;
            float vectorFromInitialPositionToBallLocationMagnitude = vectorFromInitialPositionToBallLocation.magnitude;
            // Fails when the ball is farther away than the player can travel sideways by the peak
            // time.
            if (vectorFromInitialPositionToBallLocationMagnitude > maxLateralMovementAtSampledTime)
            {
                m_bShouldSucceed = false;
                
                if (!_bForceCalculate)
                {
                    return;
                }
            }
            
            // Calculate the maximum distance that the direction allows and is below the max movement
            float fLateralMovementWantedByDirection = vectorFromInitialPositionToBallLocationMagnitude / fLateralCurveTime;

            // The end point is kept inside the court, with the player radius passed negated.
            m_v2FinalPosition = SceneSingleton<CourtManager>.Instance.clampPositionInsideCourt
                    ( (m_v2InitialPosition + vDirection * Mathf.Min(fLateralMovementWantedByDirection, m_fMaxLateralMovement)).toVector3xz()
                    , -m_oPlayer.m_oStats.m_fPlayerRadius
                    ).toVector2xz();
        }

        public override void update()
        {
            base.update();

            // Normalized jump progress. Clamping holds the curves at their end values once the
            // timer passes m_fDuration.
            float t = (m_oState.m_fTimer / m_fDuration);
            t = Mathf.Clamp01(t);

            float height = getHeight(t);

            // Falling starts on the first frame the curve height is below the player's current
            // height.
            m_bFalling = m_bFalling || height < m_oPlayer.transform.position.y;

            Vector2 v2Pos = getHorizontalPosition(t);
            // Only this frame's curve change is added to the actual position, which is then
            // clamped to the court with the curve height on top.
            Vector2 v2Move = v2Pos - m_v2LastPositionCalculated;
            
            m_v2LastPositionCalculated = v2Pos;
            m_oPlayer.setPosition(SceneSingleton<CourtManager>.Instance.clampPositionInsideCourt
                    ( (GameUtils.posXZ(m_oPlayer) + v2Move).toVector3xz()
                    , -m_oPlayer.m_oStats.m_fPlayerRadius
                    )
                + Vector3.up * height);

            // A catch needs a body hit, a rebound ball that is not goaltending, the ball in play,
            // and the ball not under external update.
            if (m_oPlayer.isBodyHit()
                && m_oBall.BallState == eBallState.Rebound
                && !m_oBall.isGoaltending()
                && StateMachineSingleton<GameplayManager>.Instance.BallInPlay
                && !m_oBall.m_bExternalUpdate)
            {
                // The hit and jump colliders are cleared first, so the catch is evaluated once. If
                // someone already owns the ball, nothing more happens.
                m_oPlayer.resetBodyHit();
                m_oPlayer.m_oPlayerColliderJump.setCollidersActive(false);
                if (m_oBall.PlayerOwner == null)
                {
                    SignalBus.AbstractFire(new ReboundEvent(m_oPlayer));
                    m_oStateTakeBall.changeToMe(false);
                    m_oBall.takeBall(m_oPlayer);
                    // Recording the catch time enables isPassTime and marks the pass target for
                    // humans.
                    m_fBallTakenTimestamp = m_oState.m_fTimer;
                    SceneSingleton<VFXManager>.Instance.playReceive();

                    // Rebound stats and the achievement are counted only for human teams.
                    if (m_oPlayer.m_oMyTeam.isHumanTeam())
                    {
                        m_oPlayer.getMatchStats()?.addValue(eAwardStat.REBOUND, 1);
                        StateMachineSingleton<AchievementsManager>.Instance.rebound();
                    }
                }
            }

            // Called every frame. isPassTime keeps it inactive until after a catch.
            updatePass();
        }

        public override void deactivate()
        {
            base.deactivate();

            m_oPlayer.m_oPlayerColliderJump.setCollidersActive(false);
            // Resets head and body orientation in case a pass left it aimed at the target.
            setOrientedToPass(false);
        }

        protected override bool isPassTargetMarked()
        {
            // Marked only after a catch, and only for humans.
            return m_fBallTakenTimestamp != null && m_oPlayer.isHuman();
        }

        public override bool willSucceed()
        {
            // Non-forced run: returns at the first failed check, but still overwrites the start,
            // forward and possibly end fields.
            calculateMotion(false);
            return m_bShouldSucceed;
        }

        protected override bool isUninterruptable()
        {
            return true;
        }

        private void setOrientedToPass(bool _bValue)
        {
            OrientToTarget.eTarget eTarget = _bValue ? OrientToTarget.eTarget.PASS_TARGET : OrientToTarget.eTarget.NONE;
            m_oOrientToTargetComponent.HeadTarget = eTarget;
            m_oOrientToTargetComponent.BodyTarget = eTarget;
        }

        private void updatePass()
        {
            // A pass press at any point in the jump, even before the catch, is remembered until a
            // pass happens.
            m_bPassPressed = m_bPassPressed || m_oPlayer.passPressed();
            
            if (isPassTime())
            {
                // Either an AI team with an acceptable target, or a latched human press.
                if (canAIPass() || m_bPassPressed)
                {
                    PlayerEntity oTarget = GameUtils.getPassTarget(m_oPlayer);
                    if (oTarget != null)
                    {
                        m_oPass.play();

                        // Switches to the falling or rising no-ball state depending on the jump
                        // phase.
                        if (m_bFalling)
                        {
                            m_oStateFallWithoutBall.changeToMe(false);
                        }
                        else
                        {
                            m_oStateJumpWithoutBall.changeToMe(false);
                        }

                        GameUtils.pass(m_oPlayer, oTarget);
                        TeamAI.onReboundPass(m_oPlayer.m_oMyTeam);
                        // Clearing the catch time closes isPassTime, so only one pass happens. The
                        // press latch is reset as well.
                        m_fBallTakenTimestamp = null;
                        m_bPassPressed = false;
                        setOrientedToPass(true);
                    }
                }
            }

            // Orientation toward the target lasts only while the ball is a pass in flight.
            if (m_oBall.BallState != eBallState.Pass)
                setOrientedToPass(false);
        }

        private bool isPassTime()
        {
            float fCurrTime = m_oState.m_fTimer;
            // Example: ball taken at 0.2, minimum after-grab time 0.1, window (0.25, 0.6). A pass
            // is allowed for timer values above 0.3 and below 0.6.
            return m_fBallTakenTimestamp < (fCurrTime - m_fMinAfterGrabPassTime)
                && fCurrTime > m_v2MinMaxPassTime.x
                && fCurrTime < m_v2MinMaxPassTime.y;
        }

        private bool canAIPass()
        {
            TeamEntity oTeam = m_oPlayer.m_oMyTeam;
            // Human teams never pass through this path; they rely on the latched press.
            return !oTeam.isHumanTeam()
                && TeamAI.canReboundPass(oTeam) 
                && isPassTargetAcceptable();
        }

        private (Vector3 _v3Start, Vector3 _v3End) getPotentialPassEnds(PlayerEntity _oPassTarget)
        {
            Vector3
                v3Start = m_oPlayer.transform.position,
                v3End = _oPassTarget.transform.position,
                v3Direction = (v3End - v3Start).normalized;

            // Both ends are raised 1 unit and pulled 0.4 toward each other, so the segment runs
            // between the two players at chest height.
            return ( v3Start + 1f * Vector3.up + v3Direction * 0.4f
                   , v3End   + 1f * Vector3.up - v3Direction * 0.4f );
        }

        private bool isPassTargetAcceptable()
        {
            bool bIsAcceptable = false;

            PlayerEntity oPassTarget = GameUtils.getPassTarget(m_oPlayer);
            if (oPassTarget != null)
            {
                var (v3PassStartPosition, v3PassEndPosition) = getPotentialPassEnds(oPassTarget);
                
                // Only the rival nearest to the pass segment is tested for blocking.
                PlayerEntity oNearestRivalToBallTrajectory = GameUtils.getNearestRivalToSegment(
                    oPassTarget, v3PassStartPosition, v3PassEndPosition, 0, out _, out _);

                // Acceptable when there is no nearest rival or its capsule does not overlap the
                // ball's swept capsule along the pass.
                bIsAcceptable = oNearestRivalToBallTrajectory == null ||
                    !isPassBlockedBy(oNearestRivalToBallTrajectory, v3PassStartPosition, v3PassEndPosition);
            }

            return bIsAcceptable;
        }

        private float getMinimumRequiredFreeDistanceToPass(PlayerEntity _oNearestRivalToBallTrajectory)
        {
            // Sum of the rival contact radius and the ball radius.
            return _oNearestRivalToBallTrajectory.m_oStats.m_fContactRadius + m_oBall.m_fRadius;
        }

        private bool isPassBlockedBy(PlayerEntity _oNearestRivalToBallTrajectory, Vector3 _v3PassStartPosition, Vector3 _v3PassEndPosition)
        {
            Vector3 v3RivalPosition = _oNearestRivalToBallTrajectory.transform.position;
            // The rival is a vertical capsule of contact radius whose axis stops one radius below
            // the contact height, so its top reaches that height. The ball sweeps a capsule of its
            // own radius along the pass segment.
            float fPlayerRadius = _oNearestRivalToBallTrajectory.m_oStats.m_fContactRadius,
                fCapsuleHeight = _oNearestRivalToBallTrajectory.m_oStats.m_fContactHeightBall - fPlayerRadius;

            return Math3d.CapsuleVsCapsuleCollision
                ( v3RivalPosition
                , v3RivalPosition + Vector3.up * fCapsuleHeight
                , fPlayerRadius
                , _v3PassStartPosition
                , _v3PassEndPosition
                , m_oBall.m_fRadius
                );
        }

        private Vector3 getOrientedOffset(Vector3 _v3Forward)
        {
            // The first animation's offset, rotated to face _v3Forward.
            return Matrix4x4.LookAt(Vector3.zero, _v3Forward, Vector3.up).MultiplyPoint(m_aoAnims[0].m_vOffset);
        }

        private Vector2 getHorizontalPosition(float _fJumpPercentage)
        {
            // The lateral curve value is the lerp factor from the start to the end position.
            return Vector2.Lerp(m_v2InitialPosition, m_v2FinalPosition, m_oCurveLateral.Evaluate(_fJumpPercentage));
        }

        private float getHeight(float _fJumpPercentage)
        {
            return m_oCurveJump.Evaluate(_fJumpPercentage) * m_fMaxHeight;
        }

        private Vector3 getPosition(float _fJumpPercentage)
        {
            return getHorizontalPosition(_fJumpPercentage).toVector3xz() + Vector3.up * getHeight(_fJumpPercentage);
        }

        private void OnValidate()
        {
            // Samples the curve every 0.01. If it never exceeds 0.9, the field keeps its previous
            // value. Example: first exceeding at 0.4 with a duration of 1.2 gives 0.48.
            for (float i = 0; i <= 1.0f; i += 0.01f)
            {
                if (m_oCurveJump.Evaluate(i) > 0.9f)
                {
                    m_fMaxHeightTime = i * m_fDuration;
                    break;
                }
            }
        }

        public bool isFall()
        {
            return m_bFalling;
        }
        
        public bool isLand()
        {
            // Landing needs the descent to have started, plus either a finished timer or a height
            // at or below 0.01.
            return m_bFalling && (m_oState.m_fTimer >= m_fDuration || m_oPlayer.transform.position.y <= 0.01f);
        }

        public void endMotion()
        {
            // After finishing, the ball owner goes to ball movement and anyone else to plain
            // movement.
            behaviorFinished();
            if (m_oBall.PlayerOwner == m_oPlayer)
            {
                m_oPlayer.toMoveBall(true);
            }
            else
            {
                m_oPlayer.toMove(true);
            }
        }
    }
}
