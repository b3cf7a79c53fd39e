/*
 * Walks an AI player to their formation spot. Each update it takes the formation position, lets an
 * optional target modifier change it, and moves the point away from nearby players. It then picks
 * sprint or walk, scales speed by distance, and steps velocity and position. Arrival uses two
 * radii: the player stops within the enter radius and resumes only beyond the larger exit radius.
 * Human players, players holding the ball and jump balls are sent down other paths.
 */
using UnityEngine;

namespace bounce
{
    public class PlayerFollowFormation : PlayerBehavior
    {
        public interface ITargetModifier
        {
            bool modifyTarget(ref Vector2 _v2TargetPosition);

            /// <summary>
            /// Default radii pass through unchanged; implementers override them to change the radii
            /// when the target was modified.
            /// </summary>
            public float getExitRadius(float _fOriginalExitRadius, bool isDirty)
            {
                return _fOriginalExitRadius;
            }
            public float getEnterRadius(float _fOriginalEnterRadius, bool isDirty)
            {
                return _fOriginalEnterRadius;
            }
        }

        [SerializeField]
        private float m_fEnterRadius = 1.5f;

        [SerializeField]
        private float m_fExitRadius = 2.5f;
        [SerializeField]
        private float m_fDistanceToSprint = 3.0f;
        [SerializeField]
        private float m_fMinimumSprintTime = 0.75f;

        private State m_oNextStateForCPU;

        private ITargetModifier m_oTargetModifier;

        private bool m_bHasArrived;

        private Timer m_oSprintTimer;

        public ITargetModifier CurrentTargetModifier { set { m_oTargetModifier = value; } }

        public Vector2 LastDestination { get; private set; }

        public override void activate()
        {
            base.activate();

            // A player holding the ball switches to ball movement at once, and none of the setup
            // below runs.
            if (m_oPlayer.hasTheBall())
            {
                m_oPlayer.toMoveBall(false);
                return;
            }

            m_bHasArrived = false;
            // Ensures the exit radius is never below the enter radius, so the arrival hysteresis
            // cannot invert.
            m_fExitRadius = Mathf.Max(m_fEnterRadius, m_fExitRadius);

            // A pending CPU state is applied once, then cleared.
            if (m_oNextStateForCPU != null)
            {
                m_oPlayer.changeState(m_oNextStateForCPU);
                m_oNextStateForCPU = null;
            }
            m_oPlayer.setFacingMovement(false);
            m_oPlayer.setFacingTargetTransform(GameUtils.ms_oBall.transform);
        }

        public override void update()
        {
            base.update();

            if (m_oPlayer.isHuman())
            {
                m_oPlayer.toMove(false);
                return;
            }

            if (StateMachineSingleton<GameplayManager>.Instance.isInJumpBall())
            {
                m_oPlayer.stop(false);
                return;
            }


            Vector2 v2TargetPosition = m_oPlayer.GetFormationPosition().toVector2xz();
            bool bFormationModified = m_oTargetModifier?.modifyTarget(ref v2TargetPosition) ?? false;

            Vector2 v2OriginalTarget = v2TargetPosition;
            // Evasion may move the target off crowded spots. Either change marks the formation as
            // modified, which lets the modifier switch to its own radii.
            bool bHasAdjustedTarget = EvasionUtils.getBestPointAroundPlayers(m_oPlayer, v2TargetPosition, 0.025f, out v2TargetPosition, out PlayerEntity rival);
            bFormationModified |= bHasAdjustedTarget;

            LastDestination = v2TargetPosition;

            Vector2 v2Direction = v2TargetPosition - m_oPlayer.m_vPosXZ;
            float fDistance = v2Direction.magnitude;

            // Sprint starts beyond m_fDistanceToSprint. Once started, it holds until the minimum
            // sprint timer ends, which is restarted only when sprinting begins.
            bool bSprinting = fDistance > m_fDistanceToSprint || (m_oPlayer.m_bAISprint && !m_oSprintTimer.isFinished());
            if (!m_oPlayer.m_bAISprint && bSprinting)
            {
                m_oSprintTimer.start(m_fMinimumSprintTime);
            }
            m_oPlayer.m_bAISprint = bSprinting;

            // From here on, the player's actual sprint state drives the trail and the speed, not
            // just the AI request.
            bSprinting = m_oPlayer.isSprinting();
            m_oPlayer.showTrail(bSprinting);

            // Speed scales with distance to the unadjusted target, clamped to 0.5–1: 2 units gives
            // 0.5, 4 gives 0.8, and 6 or more gives 1.
            float fSpeedDecrement = Utils.distance(v2OriginalTarget, m_oPlayer.m_vPosXZ) / 5.0f;
            fSpeedDecrement = Mathf.Clamp(fSpeedDecrement, 0.5f, 1.0f);

            if (m_bHasArrived)
            {
                v2Direction = Vector2.zero;
                // While arrived, the player stays put with zero direction and zero speed factor
                // until the distance grows past the occupation-aware exit radius.
                m_bHasArrived = fDistance < EvasionUtils.getMinRadiusOccupationAware(m_oPlayer, v2TargetPosition, getExitRadius(bFormationModified));
                fSpeedDecrement = 0.0f;
            }
            else
            {
                m_bHasArrived = fDistance < EvasionUtils.getMinRadiusOccupationAware(m_oPlayer, v2TargetPosition, getEnterRadius(bFormationModified));
                v2Direction.Normalize();
            }
            // Arrival never counts while evasion has moved the target.
            m_bHasArrived = m_bHasArrived && !bHasAdjustedTarget;

            // The move vector's length is the distance, capped at 1, so it shrinks only in the
            // last unit before the target; for example, 0.4 away gives length 0.4.
            m_oPlayer.m_vMoveVector.setManually(v2Direction * Mathf.Min(fDistance, 1.0f));

            if (m_bHasArrived)
            {
                m_oPlayer.updateVelocityStepDecelerating(0.0f, m_oPlayer.m_oStats.DecelerationFollowFormation);
            }
            else
            {
                float fSpeed = GameUtils.limitSpeed(m_oPlayer.getMaxSpeedWithoutBall(bSprinting) * fSpeedDecrement * m_oPlayer.m_fBaseIntensityMultiplier);

                m_oPlayer.updateVelocityStepAtSpeed(v2Direction, fSpeed);
                // Speed is then scaled by the evasion multiplier, which depends on the rival found
                // and how far the target was moved.
                m_oPlayer.m_vVelocity *= EvasionUtils.getEvasionSpeedMultiplier(m_oPlayer, rival, v2TargetPosition, v2OriginalTarget);
            }

            m_oPlayer.updatePositionStep(true);
        }

        private float getEnterRadius(bool _bIsDirty)
        {
            // Without a modifier the serialized radius is used.
            return m_oTargetModifier?.getEnterRadius(m_fEnterRadius, _bIsDirty) ?? m_fEnterRadius;
        }

        private float getExitRadius(bool _bIsDirty)
        {
            float fExitRadius = m_oTargetModifier?.getExitRadius(m_fExitRadius, _bIsDirty) ?? m_fExitRadius;
            // Keeps the exit radius at or above the enter radius, even when a modifier returns
            // smaller values.
            return Mathf.Max(getEnterRadius(_bIsDirty), fExitRadius);
        }

        public override void deactivate()
        {
            base.deactivate();
            // Clears the AI sprint request and trail so they do not carry over into the next
            // behaviour.
            m_oPlayer.m_bAISprint = false;
            m_oPlayer.showTrail(false);
            m_oPlayer.m_oPlayerBallRotator?.ballInHands(false);
        }
    }
}
