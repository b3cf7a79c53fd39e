/*
 * Controls a player's body facing and head look-at, each driven by a chosen target kind.
 * Activation records whether orienting is allowed yet, which depends on the match having started,
 * practice mode or an override. Update then turns the body and head toward their targets, and
 * deactivation hands facing back to movement. A body target that has no position falls back to
 * facing movement. When the player is stopped, the body can be set to follow the head target.
 */
using UnityEngine;

namespace bounce
{
    public class OrientToTarget : PlayerBehavior
    {
        public enum eTarget
        {
            FORWARD,
            BALL,
            COVERED_RIVAL,
            THROW_IN_TARGET,
            THROW_IN_THROWER,
            PASS_TARGET,
            TARGET_HOOP,
            COURT_EDGE,
            NONE,
            IN_HAND_BALL
        }

        [SerializeField]
        private eTarget m_eBodyTarget;
        [SerializeField]
        private eTarget m_eHeadTarget;
        [SerializeField]
        private bool m_bOrientBodyJustOnActivation = false;
        [SerializeField]
        private bool m_bOrientBodyToHeadTargetWhenStopped = false;

        /// <summary>
        /// Records whether orientation has been applied since activation; deactivate resets the
        /// player only when it is true.
        /// </summary>
        private bool m_bIsApplied = false;
        [SerializeField]
        private bool m_bApplyOnlyIfMatchStarted = true;

        public bool BodyOrientationEnabled { get; set; } = true;
        public bool HeadOrientationEnabled { get; set; } = true;

        public eTarget BodyTarget
        {
            get { return m_eBodyTarget; }
            set { m_eBodyTarget = value; }
        }
        public eTarget HeadTarget
        {
            get { return m_eHeadTarget; }
            set { m_eHeadTarget = value; }
        }

        #region Activation

        private bool CanBeApplied
        {
            get
            {
                // Always true when m_bApplyOnlyIfMatchStarted is off; otherwise it needs a started
                // match or practice mode.
                return !m_bApplyOnlyIfMatchStarted || StateMachineSingleton<GameplayManager>.Instance.isMatchStarted() || SceneSingleton<GameCommon>.Instance.isPractice();
            }
        }

        private bool IsStoppedOrStopping
        {
            // The player counts as stopped with no movement input or while movement is not
            // allowed.
            get { return UnityUtils.isZero(m_oPlayer.getInputVector()) || !m_oPlayer.isMechanicAllowed(eMechanics.MOVE); }
        }

        public override void activate()
        {
            base.activate();

            m_bIsApplied = CanBeApplied;

            // In orient-once mode the body turns here only if it is already allowed; otherwise the
            // first update that can apply it does the turn.
            if (m_bIsApplied && m_bOrientBodyJustOnActivation && BodyOrientationEnabled)
            {
                updateBodyOrientation();
            }
        }

        public override void deactivate()
        {
            base.deactivate();

            if (m_bIsApplied)
            {
                m_oPlayer.setFacingMovement(true, null);
                m_oPlayer.m_oLookAt.LookAt(null, Vector3.zero);
                m_bIsApplied = false;
            }
        }

        #endregion

        public override void update()
        {
            base.update();

            if (CanBeApplied)
            {
                // In orient-once mode the body is updated only until the first successful
                // application; the head keeps updating every frame.
                if (!m_bOrientBodyJustOnActivation || !m_bIsApplied)
                {
                    if (BodyOrientationEnabled)
                    {
                        updateBodyOrientation();
                    }
                }

                if (HeadOrientationEnabled)
                {
                    updateHeadOrientation();
                }

                m_bIsApplied = true;
            }
        }

        #region Update Orientation

        private void updateBodyOrientation()
        {
            // When stopped, and with the option enabled, the body faces the head target instead of
            // the body target.
            bool bOrientatingToHead = IsStoppedOrStopping && m_bOrientBodyToHeadTargetWhenStopped;
            eTarget eBodyTarget = bOrientatingToHead ? m_eHeadTarget : m_eBodyTarget;

            Vector2? v2TargetPosition = getTargetPosition(eBodyTarget);

            // A null position (FORWARD, NONE, an owned or missing ball, or an absent player
            // target) switches to facing movement and keeps the current heading.
            bool bFacingMovement = v2TargetPosition == null;

            m_oPlayer.setFacingMovement(bFacingMovement, null);


            Vector2 v2Direction = bFacingMovement ? getCurrentForwardDirection() : v2TargetPosition.Value - GameUtils.posXZ(m_oPlayer);

            m_oPlayer.setWantedForward(Utils.toVector3xz(v2Direction), false);
        }

        private void updateHeadOrientation()
        {
            IKLookAt oLookAt = m_oPlayer.m_oLookAt;
            switch (m_eHeadTarget)
            {
                case eTarget.FORWARD:
                    oLookAt.SetActive(false);
                    break;

                case eTarget.BALL:
                    // The look-at transform is cleared, and look-at is activated only while the
                    // ball exists and this player does not hold it.
                    oLookAt.LookAt(null, Vector3.zero);

                    if (!UnityUtils.isNullOrDestroyed(m_oBall) && m_oBall.PlayerOwner != m_oPlayer)
                    {
                        oLookAt.SetActive(true);
                    }
                    break;

                // COURT_EDGE leaves the head as it is; the edge is only used as a body target.
                case eTarget.COURT_EDGE:
                    break;

                default:
                    // The remaining kinds look at the resolved transform. NONE and IN_HAND_BALL
                    // resolve to null, which clears the look-at.
                    oLookAt.LookAt(getTargetTransform(m_eHeadTarget), getHeadTargetOffset(m_eHeadTarget));
                    break;
            }
        }

        private Vector2 getCurrentForwardDirection()
        {
            Vector2 v2Direction = m_oPlayer.m_vVelocity;
            // For example, a velocity of (0.6, 0.3) has a squared magnitude of 0.45, so the
            // transform's forward is used instead.
            if (v2Direction.SqrMagnitude() <= 0.5f)
            {
                v2Direction = m_oPlayer.getForward().toVector2xz();
            }
            return v2Direction;
        }

        private Vector2? getTargetPosition(eTarget _eTarget)
        {
            Vector2? v2TargetPosition;

            if (_eTarget == eTarget.COURT_EDGE)
            {
                // COURT_EDGE is a computed point rather than a transform: the court edge point
                // closest to the player.
                v2TargetPosition = SceneSingleton<CourtManager>.Instance.getClosestPointOnEdge(GameUtils.posXZ(m_oPlayer), 0f);
            }
            else
            {
                Transform oTarget = getTargetTransform(_eTarget);
                v2TargetPosition = oTarget == null ? null : (Vector2?)oTarget.posXZ();
            }

            return v2TargetPosition;
        }

        private Transform getTargetTransform(eTarget _eTarget)
        {
            Transform oTargetTransform;

            switch (_eTarget)
            {
                case eTarget.FORWARD:
                    oTargetTransform = null;
                    break;

                case eTarget.BALL:
                    // The ball is not a target while it is missing or held by this same player.
                    oTargetTransform = UnityUtils.isNullOrDestroyed(m_oBall) || m_oBall.PlayerOwner == m_oPlayer ? null : m_oBall.transform;
                    break;

                case eTarget.TARGET_HOOP:
                    oTargetTransform = m_oPlayer.m_oMyTeam.getRivalTeam().getHoopTransform();
                    break;

                case eTarget.COURT_EDGE:
                    oTargetTransform = null;
                    break;

                default:
                    oTargetTransform = getTargetPlayerTransform(m_oPlayer, m_oBall, _eTarget);
                    break;
            }

            return oTargetTransform;
        }

        private static Transform getTargetPlayerTransform(PlayerEntity _oPlayer, BallEntity _oBall, eTarget _eTarget)
        {
            PlayerEntity oTarget;

            switch (_eTarget)
            {
                case eTarget.COVERED_RIVAL:
                    oTarget = _oPlayer.GetTargetRival();
                    break;

                case eTarget.THROW_IN_TARGET:
                    oTarget = _oPlayer.GetThrowInTarget();
                    break;

                case eTarget.THROW_IN_THROWER:
                    oTarget = StateMachineSingleton<GameplayManager>.Instance.getThrowInThrower();
                    break;

                case eTarget.PASS_TARGET:
                    // The ball's current pass target takes priority; the player's own pass target
                    // is used only when the ball has none.
                    oTarget = _oBall.PassTarget == null ? _oPlayer.GetPassTarget() : _oBall.PassTarget;
                    break;

                default:
                    oTarget = null;
                    break;
            }

            return oTarget == null ? null : oTarget.transform;
        }

        private static Vector3 getHeadTargetOffset(eTarget _eTarget)
        {
            Vector3 vOffset;
            switch (_eTarget)
            {
                case eTarget.THROW_IN_THROWER:
                    // Player targets are looked at one unit above their origin; all other kinds
                    // use no offset.
                    vOffset = Vector3.up;
                    break;

                case eTarget.THROW_IN_TARGET:
                    vOffset = Vector3.up;
                    break;

                case eTarget.COVERED_RIVAL:
                    vOffset = Vector3.up;
                    break;

                case eTarget.PASS_TARGET:
                    vOffset = Vector3.up;
                    break;

                default:
                    vOffset = Vector3.zero;
                    break;
            }

            return vOffset;
        }

        #endregion
    }
}
