/*
 * Jump block aimed at a dunk. activate points the jump at where the dunker's ball will be when
 * this jump peaks. While the dunk can still be blocked, update marks the dunk as contested when
 * the players are close. On a body hit, it steals the ball, shoots it forward as a free ball,
 * clears possession, fires a block event and adds stats. checkCanReachBall lets callers test the
 * same geometry before jumping.
 */
using UnityEngine;

namespace bounce {
    public class PlayerJumpBlockDunk : PlayerJumpBlock {

        /// <summary>
        /// Taken from the ball owner in activate; update uses it on every frame afterwards.
        /// </summary>
        PlayerEntity m_oDunker;
        /// <summary>
        /// When true, a body hit only steals the ball after the player has palmed.
        /// </summary>
        public bool m_oForceOnlyInPalm = false;

        #region Methods
        public override void activate() {
            base.activate();
            Vector3 v3Position = m_oPlayer.transform.position;
            m_v2InitialPosition = UnityUtils.toVector2xz(v3Position);

            m_oDunker = m_oBall.PlayerOwner;

            // Passing true keeps the player's wanted facing pointed at the ball for the jump.
            Vector2 v2InterceptionPointToBallAtMaxHeightDelta = UnityUtils.toVector2xz(getInterceptionPointToBallAtMaxHeightDelta(m_oDunker, true));
            float fDistanceTraveled = getHorizontalDisplacementAtMaxHeight(v2InterceptionPointToBallAtMaxHeightDelta);
            // End point lies toward the ball's apex position, at a distance capped by the max
            // lateral movement.
            m_v2FinalPosition = m_v2InitialPosition + v2InterceptionPointToBallAtMaxHeightDelta.normalized * fDistanceTraveled;
        }

        public override void update() {
            base.update();

            // Nothing below runs once the dunker stops dunking, the dunk can't be blocked or the
            // ball is Unblockable.
            if (!m_oDunker.isInDunk() || !m_oDunker.m_oCurrentDunk.canBeBlocked() || m_oBall.BallState == eBallState.Unblockable) return;

            // Closer than 1.5 contact radii, e.g. radius 0.5 means under 0.75, marks the dunk as
            // contested even without a block.
            if (GameUtils.distance(m_oDunker, m_oPlayer) < m_oPlayer.m_oStats.m_fContactRadius * 1.5f) {
                m_oDunker.m_oCurrentDunk.setMolested();
            }

            if (m_oPlayer.isBodyHit() && m_oDunker.m_oCurrentDunk.CanBeBlocked) {

                // The hit flag is left as it is here and nothing is stolen until the palm happens.
                if (m_oForceOnlyInPalm && !m_bPalmed) {
                    return;
                }

                m_bSucees = true;

                m_oDunker.m_oCurrentDunk.setBallStolen();
                m_oPlayer.resetBodyHit();
                m_oPlayer.m_oPlayerColliderJump.setCollidersActive(false);

                SceneSingleton<RewiredManager>.Instance.vibrate(m_oPlayer.m_iPlayerId, eVibrate.STRONG);
                SceneSingleton<RewiredManager>.Instance.vibrate(m_oDunker.m_iPlayerId, eVibrate.STRONG);

                m_oBall.BallState = eBallState.Free;
                // Ball leaves along the blocker's forward direction scaled by 5.
                GameUtils.shot(m_oBall, m_oPlayer, m_oPlayer.getForward() * 5);
                StateMachineSingleton<GameplayManager>.Instance.setPossession(null);
                SceneSingleton<VFXManager>.Instance.playHit();

                BallBlockedEvent block_event = new BallBlockedEvent(
                    isGroundBlock: false,
                    isDunkBlock: false,
                    isJumpBlock: true,
                    bIsPalmed: true,
                    isSteal: false,
                    isSmackBlock: m_bPalmed
                );

                FENVERIXUtils.playEvents(m_oPlayer.m_oBlockEvent);

                SignalBus.AbstractFire(block_event, true);


                DebugManager.log(m_oPlayer.name + " -> BlockDunk: TouchBall", eLogFlags.GAMEPLAY);

                // Stats and achievements count only for human teams; per-avatar stats only for the
                // human-controlled player.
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

        /// <summary>
        /// Reachable when the ball's height above the hand point is within max jump height and its
        /// horizontal offset is shorter than the jump can cover; the out value is the full squared
        /// 3D offset. E.g. offset 1.2, apex fraction 0.6 and max 2: displacement min(2.0, 2) = 2,
        /// and 1.2 &lt; 2 is reachable.
        /// </summary>
        public bool checkCanReachBall(PlayerEntity _oDunker, out float _fSqrDistanceToInterceptionPoint) {
            Vector3 v3InterceptionPointToBallAtMaxHeightDelta = getInterceptionPointToBallAtMaxHeightDelta(_oDunker);
            _fSqrDistanceToInterceptionPoint = v3InterceptionPointToBallAtMaxHeightDelta.sqrMagnitude;
            if (v3InterceptionPointToBallAtMaxHeightDelta.y <= getMaxHeight())
                return UnityUtils.toVector2xz(v3InterceptionPointToBallAtMaxHeightDelta).magnitude <
                    getHorizontalDisplacementAtMaxHeight(UnityUtils.toVector2xz(v3InterceptionPointToBallAtMaxHeightDelta));


            return false;
        }

        #endregion Methods

        Vector3 getBallPositionAtMaxHeight(PlayerEntity _oDunker) {
            // The dunk is sampled at the moment this jump would peak: apex time plus anticipation.
            float fDunkDuration = m_fMaxHeightTime + m_fDurationAnticipation;
            return _oDunker.m_oCurrentDunk.getPositionInTime(fDunkDuration) + _oDunker.getLinkBallOffset();
        }

        Vector3 getInterceptionPointToBallAtMaxHeightDelta(PlayerEntity _oDunker, bool _bKeepWantedOrientation = false) {
            // Temporarily faces the ball so the hand offset is measured in that direction, then
            // restores the earlier visual forward unless asked to keep it.
            Vector3 v3BallPosition = getBallPositionAtMaxHeight(_oDunker);

            Vector3 v3WantedForward = m_oPlayer.m_oVisual.forward;
            Vector2 v2Initial = GameUtils.posXZ(m_oPlayer);
            Vector2 v2ToBallXZ = (UnityUtils.toVector2xz(v3BallPosition) - v2Initial);
            m_oPlayer.setWantedForward(v2ToBallXZ.toVector3xz(), true);
            Vector3 v3LocalInterceptionPoint = getPreJumpInterceptionPoint(v2Initial, v2ToBallXZ);
            if (!_bKeepWantedOrientation) m_oPlayer.setWantedForward(v3WantedForward, true);
            return v3BallPosition - v3LocalInterceptionPoint;
        }

        /// <summary>
        /// Divides the offset by the lateral fraction reached at the apex, so the apex lands on the
        /// ball, then caps it. E.g. offset 0.9 with fraction 0.6 gives 1.5, and a max of 2 leaves
        /// 1.5.
        /// </summary>
        float getHorizontalDisplacementAtMaxHeight(Vector2 _v2InterceptionPointToBallAtMaxHeightDelta) {
            float fLateralMovementPercetageOfPointWithMaxHeight = (m_oCurveLateral.Evaluate(m_fMaxHeightTime / m_fDuration));
            
            return Mathf.Min((_v2InterceptionPointToBallAtMaxHeightDelta / fLateralMovementPercetageOfPointWithMaxHeight).magnitude,
                             getMaxLateralMovement());
        }
    }

}
