/*
 * Moves a player through a jump whose height follows one animation curve, while its ground
 * position slides from m_v2InitialPosition to m_v2FinalPosition along a second curve. Subclasses
 * set those two endpoints in their activate. After the anticipation delay, update repositions the
 * player every frame. It also lets a CPU player (cooldown, reach test and probability roll) or a
 * human pressing action3 switch once into the palm state. While receiving, it hands the ball to
 * the player and moves to the receive state. isFall, isLand and the IPlayerAutomated members
 * expose the jump's phase, remaining time and predicted positions to other code.
 */
using UnityEngine;

namespace bounce {
    public class PlayerJumpBlock : PlayerMechanic, IPlayerAutomated {

        [SerializeField]
        protected float m_fDuration;

        [SerializeField]
        protected float m_fDurationAnticipation = 0.06f;

        [SerializeField]
        protected TransitionTimed m_oTransitionAnticipation;

        [SerializeField]
        private State m_oStateReceive;

        [SerializeField]
        protected AnimationCurve m_oCurveJump;

        [Header("Vertical")]

        [SerializeField]
        protected float m_fMaxHeight = 2f;

        [SerializeField]
        protected float m_fMaxHeightTime;

        [SerializeField]
        protected AnimationCurve m_oCurveLateral;

        [Header("Lateral")]

        [SerializeField]
        float m_fMaxLateralMovement = 2f;

        [Header("Palm")]

        [SerializeField]
        protected State m_oStatePalm;

        [SerializeField]
        Vector3 m_v3PalmDetectionOffset;

        [SerializeField]
        float m_fPalmDetectionRadius;

        /// <summary>
        /// Ground endpoints of the jump in XZ; nothing here assigns them, so subclasses fill them
        /// in activate after calling base.activate.
        /// </summary>
        protected Vector2 m_v2InitialPosition;
        protected Vector2 m_v2FinalPosition;
        
        protected bool m_bPalmed = false;
        protected bool m_bFalling = false;

        /// <summary>
        /// Curve position used on the previous frame; each update moves the player only by the
        /// change since this point, so movement applied to the player from elsewhere during the
        /// jump is kept instead of overwritten.
        /// </summary>
        Vector2 m_v2LastPositionCalculated;

        /// <summary>
        /// Cleared on activate and deactivate; a subclass sets it when its block lands.
        /// </summary>
        public bool m_bSucees = false;

        bool m_bStartedReceiving = false;
        bool m_bWithBall = false;

        bool m_bCanPalm = true;
        

        public bool CanPalm {
            get { return m_bCanPalm; }
            set { m_bCanPalm = value; }
        }

        /// <summary>
        /// Negative during the anticipation; e.g. state timer 0.10 with anticipation 0.06 gives
        /// 0.04 seconds into the jump.
        /// </summary>
        float TimeAfterJumpStart {
            get { return m_oState.m_fTimer - m_fDurationAnticipation; }
        }

        /// <summary>
        /// Sideways distance covered at the apex on a jump that uses the full lateral movement,
        /// e.g. max 2 and apex fraction 0.5 give 1.
        /// </summary>
        public float MaxLateralMovementAtMaxHeight {
            get { return getMaxLateralMovement() * LateralMovementPercentageAtMaxHeight; }
        }

        /// <summary>
        /// Samples the lateral curve at the apex time divided by the jump length without
        /// anticipation; e.g. apex time 0.3, duration 0.66, anticipation 0.06 sample the curve at
        /// 0.5.
        /// </summary>
        protected float LateralMovementPercentageAtMaxHeight {
            get { return m_oCurveLateral.Evaluate(m_fMaxHeightTime / (m_fDuration - m_fDurationAnticipation)); }
        }

        #region Methods
        public override void activate() {
            // Resets every per-jump flag so palm, receive and falling logic start fresh, enables
            // the jump colliders and zeroes velocity so only the curves move the player.
            base.activate();
            m_bSucees = false;
            m_bPalmed = false;
            m_bFalling = false;
            m_bStartedReceiving = false;
            m_bWithBall = false;
            
            m_oPlayer.resetBodyHit();            
            m_oPlayer.m_oPlayerColliderJump.setCollidersActive(true);
            m_oPlayer.m_vVelocity = Vector2.zero;
            m_oTransitionAnticipation?.setTime(m_fDurationAnticipation);
            // Seeds the delta tracking with the current ground position so the first curve step is
            // measured from where the player stands.
            m_v2LastPositionCalculated = GameUtils.posXZ(m_oPlayer);

            m_oPlayer.getMatchStats()?.addValue(eAwardStat.JUMP, 1f);            
        }

        public override void update() {
            base.update();
            // During the anticipation the player is neither moved nor checked for palm or
            // reception.
            if (m_oState.m_fTimer < m_fDurationAnticipation) return;

            updatePosition();
            // m_bPalmed stays set until the next activate, so the palm can trigger at most once
            // per jump.
            if (!m_bPalmed) {
                // The CPU check runs first; the human button also needs CanPalm to be true.
                if (canAIPalm() || (m_oPlayer.getActionDown("action3") && m_bCanPalm)) {
                    ToPalm();
                }
            }

            // m_bWithBall stops the ball from being taken twice once reception succeeds.
            if (!m_bWithBall && m_oPlayer.m_bReceiving) {
                if (!m_bStartedReceiving) {
                    // Jump colliders are switched off only once, on the first receiving frame.
                    m_oPlayer.m_oPlayerColliderJump.setCollidersActive(false);
                    m_bStartedReceiving = true;
                }
                if (GameUtils.touchesBall(m_oPlayer)) {
                    SceneSingleton<RewiredManager>.Instance.vibrate(m_oPlayer.m_iPlayerId, eVibrate.SOFT);
                    // Control security
                    m_bWithBall = true;
                    m_oBall.takeBall(m_oPlayer);
                    // Goes to receive state
                    m_oStateReceive.changeToMe();
                }
            }
        }

        /// <summary>
        /// Restarts the team's SMACK cooldown so canAIPalm stays false for teammates until it
        /// expires.
        /// </summary>
        public void ToPalm() {
            m_bPalmed = true;
            m_oStatePalm.changeToMe();
            m_oPlayer.m_oMyTeam.AIDifficultyState.restartCooldown(AIDifficultyTeamState.eCooldownIdentifier.SMACK, GameplayManager.GameTime);
        }

        bool canAIPalm() {
            // The conditions short-circuit in order, so the probability roll happens only when the
            // player is CPU-controlled, the cooldown has expired and the ball is within reach.
            return m_oPlayer.isCpuControlled() &&
                m_oPlayer.m_oMyTeam.AIDifficultyState.isCooldownExpired(AIDifficultyTeamState.eCooldownIdentifier.SMACK, GameplayManager.GameTime) &&
                canReachBallWithPalm() &&
                Utils.evaluateProbability(m_oPlayer.DifficultyStats.m_fSmackProbability);
        }

        bool canReachBallWithPalm() {
            // The ball must be a shot in flight and not held; it overlaps when its centre is
            // closer to the palm point than the palm radius plus the ball radius.
            return m_oBall.BallState == eBallState.Shot &&
                !m_oBall.isInHands() &&
               Utils.distance(m_oBall.transform.position, getPalmPredictionPoint()) < getBallPalmOverlapRadius();
        }

        Vector3 getPalmPredictionPoint() {
            // Palm point is the player's position plus the first animation's jump offset turned to
            // the facing, plus the palm detection offset rotated the same way.
            Vector3 forward = m_oPlayer.getForward();
            return m_oPlayer.transform.position + getPreJumpInterceptionPoint(Vector2.zero, forward.xz()) +
                   Matrix4x4.LookAt(Vector3.zero, forward, Vector3.up).MultiplyPoint(m_v3PalmDetectionOffset);
        }

        float getBallPalmOverlapRadius() { return m_fPalmDetectionRadius + m_oBall.m_fRadius; }

        void updatePosition() {
            (float fZ, Vector2 v2ResultPosition) = getJumpCurvePointInTime();
            Vector2 v2DelatPosXZ = v2ResultPosition - m_v2LastPositionCalculated;

            m_bFalling = m_bFalling || fZ < m_oPlayer.transform.position.y;
            m_v2LastPositionCalculated = v2ResultPosition;

            // New ground position is the current one plus the curve's step, and the height is set
            // directly from the curve.
            Vector3 v3NewPosition = Utils.toVector3xz(m_oPlayer.m_vPosXZ + v2DelatPosXZ) + Vector3.up * fZ;
            m_oPlayer.setPosition(v3NewPosition);
        }

        /// <summary>
        /// Same computation as updatePosition without changing any state, optionally looking ahead
        /// by _fTimeAdded seconds.
        /// </summary>
        Vector3 getPosition(float _fTimeAdded = 0f) {
            (float fZ, Vector2 v2ResultPosition) = getJumpCurvePointInTime(_fTimeAdded);
            Vector2 v2DelatPosXZ = v2ResultPosition - m_v2LastPositionCalculated;
            return Utils.toVector3xz(GameUtils.posXZ(m_oPlayer) + v2DelatPosXZ) + Vector3.up * fZ;
        }

        (float, Vector2) getJumpCurvePointInTime(float _fTimeAdded = 0f) {
            // Progress is time since the anticipation divided by the full duration and clamped,
            // e.g. 0.3 s with duration 0.6 gives 0.5; past the end it stays at 1.
            float fEvol = (TimeAfterJumpStart + _fTimeAdded) / m_fDuration;
            fEvol = Mathf.Clamp01(fEvol);
            return getJumpCurvePoint(fEvol);
        }

        (float, Vector2) getJumpCurvePoint(float _fPercentage) {
            // Both curves share the same progress: height is curve value times max height, and the
            // ground point lerps between the endpoints by the lateral curve's value.
            float fZ = m_oCurveJump.Evaluate(_fPercentage) * getMaxHeight();
            Vector2 v2NewPosition = Vector2.Lerp(m_v2InitialPosition, m_v2FinalPosition, m_oCurveLateral.Evaluate(_fPercentage));
            return (fZ, v2NewPosition);
        }

        public override void deactivate() {
            // Clears reception and disables the jump colliders so a later state does not inherit
            // them.
            base.deactivate();
            m_bSucees = false;
            m_oPlayer.resetBodyHit();
            m_oPlayer.m_oPlayerColliderJump.setCollidersActive(false);
            m_oPlayer.m_bReceiving = false;
        }

        public bool isFall() {
            return m_bFalling;
        }

        /// <summary>
        /// Counts as landed only after falling began, once the jump time has run out or the
        /// player's y is at or below 0.01.
        /// </summary>
        public bool isLand() {
            return m_bFalling && (TimeAfterJumpStart >= m_fDuration || m_oPlayer.transform.position.y <= 0.01f);
        }

        /// <summary>
        /// Returns to ball-carrying movement if this player now owns the ball, otherwise to plain
        /// movement.
        /// </summary>
        public void endMotion() {
            this.behaviorFinished();
            if (m_oBall.PlayerOwner == m_oPlayer)
                m_oPlayer.toMoveBall();
            else
                m_oPlayer.toMove();
        }

        /// <summary>
        /// Chooses at most one teammate: the one with the nearest reachable interception point
        /// above the ball; returns false at once while the ball is descending.
        /// </summary>
        public bool isBestTeammateToShotBlock() {
            if (m_oBall.m_v3Velocity.y < 0)
                return false;

            float fBallPositionY = Utils.posY(m_oBall);
            bool bFoundSomeoneWhoTriesToJumpBlock = false;

            PlayerEntity oPlayerWithLessDistanceToBlockZone = null;
            float fClosestDistance = Mathf.Infinity;

            foreach (var oPlayer in m_oPlayer.m_oMyTeam.m_aoPlayers) {

                // Records whether any teammate is already jump-blocking a shot or marking the ball
                // owner, including players skipped below.
                bFoundSomeoneWhoTriesToJumpBlock = bFoundSomeoneWhoTriesToJumpBlock ||
                    oPlayer.isInJumpBlockShot() ||
                    (oPlayer.GetTargetRival() == m_oBall.PlayerOwner);

                // Teammates locked in another uninterruptable state are ignored, but one already
                // in a jump block shot stays a candidate.
                if (oPlayer.IsInUninterruptableState() && (!oPlayer.isInJumpBlockShot())) continue;

                Vector2 v2InitialPosition = GameUtils.posXZ(oPlayer);
                oPlayer.GetJumpBlockShotFinalPosition(v2InitialPosition, out Vector3 v3WantedBallInterceptionPoint, out bool bCanReachInterceptionPoint);

                // Skips candidates who can't reach the point or whose interception point lies
                // below the ball's current height.
                if (!bCanReachInterceptionPoint || v3WantedBallInterceptionPoint.y < fBallPositionY) continue;

                // Squared XZ distance is compared; on a tie the earlier teammate in the list keeps
                // the spot.
                float fSqrDistance = Utils.sqrDistance(v2InitialPosition, v3WantedBallInterceptionPoint.toVector2xz());
                if (fSqrDistance < fClosestDistance) {
                    oPlayerWithLessDistanceToBlockZone = oPlayer;
                    fClosestDistance = fSqrDistance;
                }
            }

            // When someone is already going for the block, the chosen player is dropped if they
            // mark a rival other than the ball owner, so every teammate then gets false.
            if (bFoundSomeoneWhoTriesToJumpBlock && oPlayerWithLessDistanceToBlockZone != null) {
                PlayerEntity oTarget = oPlayerWithLessDistanceToBlockZone.GetTargetRival();
                if (oTarget != null && m_oBall.PlayerOwner != oTarget) {
                    oPlayerWithLessDistanceToBlockZone = null;
                }
            }

            return oPlayerWithLessDistanceToBlockZone == m_oPlayer;
        }

        #endregion Methods

        /// <summary>
        /// Reports the jump as uninterruptable to the base behaviour.
        /// </summary>
        protected override bool isUninterruptable() {
            return true;
        }

        protected float getMaxHeight() {
            return m_fMaxHeight;
        }

        protected float getMaxLateralMovement() {
            return m_fMaxLateralMovement;
        }

        protected Vector3 getPreJumpInterceptionPoint(Vector2 _v2JumpStartPosition, Vector2 _v2Direction) {
            // Turns the first animation's offset to face _v2Direction from the start point, giving
            // the hand position before rising; m_aoAnims needs at least one entry.
            return Matrix4x4.LookAt(_v2JumpStartPosition.toVector3xz(), (_v2JumpStartPosition + _v2Direction).toVector3xz(), Vector3.up)
                  .MultiplyPoint(m_aoAnims[0].m_vOffset);
        }

        protected Vector3 getJumpInterceptionPoint(Vector2 _v2InitialPosition, Vector2 _v2Direction) {
            // Same hand point raised by the full jump height.
            return getPreJumpInterceptionPoint(_v2InitialPosition, _v2Direction) + (Vector3.up * m_fMaxHeight);
        }

        protected Vector3 getJumpInterceptionPoint(Vector2 _v2InitialPosition, Vector2 _v2FinalPosition, Vector2 _v2Direction) {
            // Hand point at the apex: the raised offset placed at the spot the lateral curve
            // reaches at its apex fraction between the two endpoints.
            return getJumpInterceptionPoint(Vector2.zero, _v2Direction) +
                   Vector2.Lerp(_v2InitialPosition, _v2FinalPosition,
                                LateralMovementPercentageAtMaxHeight).toVector3xz();
        }

        /// <summary>
        /// Uses the raw state timer, anticipation included, so it counts down from m_fDuration.
        /// </summary>
        float IPlayerAutomated.getTimeLeft() { return m_fDuration - m_oState.m_fTimer; }

        Vector2 IPlayerAutomated.getFinalPosition() { return m_v2FinalPosition; }

        /// <summary>
        /// _fTime is added to the current time after the jump start before sampling the curves.
        /// </summary>
        Vector3 IPlayerAutomated.getPositionInTime(float _fTime) { return getPosition(_fTime); }
    }

}
