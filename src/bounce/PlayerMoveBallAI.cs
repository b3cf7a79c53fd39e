/*
 * Steers an AI player who is moving with the ball. Each update refreshes the team's wanted shot
 * position and scores a fan of candidate directions around a wanted direction. The lowest-scoring
 * candidate wins, and the move vector turns toward it at a capped rate. Scores combine the
 * distance to the court border, penalties from every other player computed once per update, and
 * the size of the turn. A timer keeps the turn direction from flipping too often. A human player
 * is switched to the regular move-ball state instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    public class PlayerMoveBallAI : PlayerMoveBall
    {
        /// <summary>
        /// Compared as a squared distance in updateWantedPosition.
        /// </summary>
        const float MIN_DISTANCE_TO_RECOMPUTE_TARGET = 0.5f;

        /// <summary>
        /// Range for the random m_fDistanceToShot chosen on each activate.
        /// </summary>
        [SerializeField]
        Vector2 m_fMaxDistancesToGoal = new Vector2(1f, 2f);

        /// <summary>
        /// Uses the attractor from the active party modifier when it returns one; otherwise the
        /// team's wanted shoot position.
        /// </summary>
        Vector2 TargetPosition
        {
            get
            {
                PartyModifier pCurrentPartyModifierManager = SceneSingleton<PartyManager>.Instance.EnabledPartyModifier;
                if (pCurrentPartyModifierManager != null)
                {
                    IAttractor attractor = pCurrentPartyModifierManager.getBestAttractor(m_oPlayer);
                    if (attractor != null)
                        return attractor.Position;
                }

                return m_oPlayer.m_oMyTeam.WantedShootPosition;
            }
        }

        [SerializeField]
        float m_fMinTimeToChangeTurnWinding = 0.1f;
        [SerializeField]
        float m_fMaximumRotationSpeed = 100f;
        [SerializeField]
        int m_iDirectionTriesPerSide = 3;

        [Header("Check Directions")]
        [SerializeField]
        Vector2 m_fMaxAngleWithWantedDirection;
        [SerializeField]
        AnimationCurve m_oShootPositionToFieldDirectionBalance;
        [SerializeField]
        AnimationCurve m_oMaxAngleWithWantedDirectionBalance;

        [Header("Scores and Risks")]
        [SerializeField]
        AnimationCurve m_oDistanceToBorderBaseScore;
        [SerializeField]
        AnimationCurve m_fAngleToCurrentDirectionMultiplier;
        [SerializeField]
        AnimationCurve m_oAngleToPlayerRivalMultiplier;
        [SerializeField]
        AnimationCurve m_oRivalDistanceFromPlayerMultiplier;
        [SerializeField]
        AnimationCurve m_oAngleToPlayerTeammateMultiplier;
        [SerializeField]
        AnimationCurve m_oTeammateDistanceFromPlayerMultiplier;

        /// <summary>
        /// Limits how often the turn sign can flip; activate starts it with a duration of zero.
        /// </summary>
        Timer m_oTimerToAllowTurnWindingChange;

        /// <summary>
        /// Sign of the last applied correction; Mathf.Sign returns 1 for 0, so a zero correction
        /// counts as positive.
        /// </summary>
        float m_fLastTurnSign;

        protected override void initialize()
        {
            base.initialize();
            // The common transition validator is only attached when a state exists.
            if (m_oState != null)
                m_oState.setTransitionFromValidator(new ValidTargetStateHandler(isTransitionValidCommon));
        }

        public override void activate()
        {
            base.activate();

            m_oPlayer.m_bAISprint = false;

            if (m_oPlayer.isCpuControlled() && m_oPlayer.m_oMyTeam.isHumanTeam())
            {
                m_oPlayer.m_oMyTeam.findPlayerIdForPlayerEntity(m_oPlayer);
            }

            m_oPlayer.m_fDistanceToShot = RandomUtils.range(m_fMaxDistancesToGoal.x, m_fMaxDistancesToGoal.y);

            m_oTimerToAllowTurnWindingChange.start(0f, 0f, true);
        }

        protected override void updateMoveBall()
        {
            if (m_oPlayer.isHuman())
            {
                m_oPlayer.toMoveBall(false);
                return;
            }

            // The wanted shot position is refreshed here, before calculateBestDirection reads it
            // through TargetPosition.
            m_oPlayer.m_oAIoptions.updateNearbyPlayerList();

            updateWantedPosition(GameUtils.posXZ(m_oPlayer));

            Vector2 vBestDirection = calculateBestDirection();

            Vector2 vCurrentDirection = getCurrentDirection();

            float correctionAngle = Utils.signedAngle(vCurrentDirection, vBestDirection);
            float correctionSign = Mathf.Sign(correctionAngle);

            // A correction is applied when it keeps the previous sign or when the timer has
            // finished. While a reversal is blocked, the move vector keeps its old value and
            // updateMove still runs.
            if (m_oTimerToAllowTurnWindingChange.isFinished() || (correctionSign == m_fLastTurnSign))
            {
                // Each same-sign turn restarts the timer, so a reversal only goes through once
                // m_fMinTimeToChangeTurnWinding seconds have passed since the last turn in the old
                // direction.
                if (correctionSign == m_fLastTurnSign)
                {
                    m_oTimerToAllowTurnWindingChange.start(m_fMinTimeToChangeTurnWinding, 0f, true);
                }

                m_fLastTurnSign = correctionSign;

                // The turn is capped at m_fMaximumRotationSpeed per second. With 100 and a 0.02 s
                // frame, a correction of 30 becomes 2, while a correction of 1.5 is applied in
                // full.
                float signedCorrectionAngle = correctionSign * Mathf.Min(
                    Mathf.Abs(correctionAngle),
                    m_fMaximumRotationSpeed * Time.deltaTime);
                Vector2 fixedDirection = Utils.rotateClockwise(vCurrentDirection, signedCorrectionAngle);

                m_oPlayer.m_vMoveVector.setManually(fixedDirection);
            }

            updateMove();
        }

        void updateWantedPosition(Vector2 _v2PlayerPosition)
        {
            // Recomputes when the player is within 0.5 of the wanted position (squared distance
            // under 0.25) or when that position is no longer valid.
            if (Utils.sqrDistance(_v2PlayerPosition, m_oPlayer.m_oMyTeam.WantedShootPosition) < MIN_DISTANCE_TO_RECOMPUTE_TARGET * MIN_DISTANCE_TO_RECOMPUTE_TARGET
                || !m_oPlayer.m_oMyTeam.isWantedShootPositionValid())
                m_oPlayer.m_oMyTeam.computeNextWantedShootPosition();
        }

        Vector2 getCurrentDirection()
        {
            Vector2 vMoveVector = m_oPlayer.m_vMoveVector.get();
            // Falls back to the player's forward direction on XZ when the move vector is about
            // zero, so angles are never measured against a zero vector.
            if (!Mathf.Approximately(vMoveVector.magnitude, 0f))
                return vMoveVector;

            return UnityUtils.toVector2xz(m_oPlayer.getForward());
        }

        float getNormalizedDistanceXToBoard(Vector2 _v2PlayerPosition)
        {
            float fShootPositionX = m_oPlayer.m_oMyTeam.getRivalTeam().getBoardPosition().x;

            float fCloserToGoalX = _v2PlayerPosition.x;

            // When the player is on the same X side as the board and farther out than it, the
            // distance counts as 0.
            bool bIsPointInFrontOfBoard = Mathf.Sign(fShootPositionX) == Mathf.Sign(fCloserToGoalX);
            bool bIsPlayerCloserToGoal = Mathf.Abs(fShootPositionX) < Mathf.Abs(fCloserToGoalX);
            if (bIsPointInFrontOfBoard && bIsPlayerCloserToGoal)
                return 0f;

            return SceneSingleton<CourtManager>.Instance.getNormalizedDistanceX(
                fShootPositionX,
                fCloserToGoalX);
        }

        Vector2 getWantedDirection(Vector2 _v2PlayerPosition, Vector2 _v2TargetPosition)
        {
            Vector2 field_dir = GameUtils.getToCourtEndDirection(m_oPlayer);

            float normalizedDistanceXToBoard = getNormalizedDistanceXToBoard(_v2PlayerPosition);
            // The curve output is the blend factor, which Vector2.Lerp clamps to 0..1: 0 points
            // straight at the target, 1 along the court-end direction, and 0.25 is a quarter of
            // the way toward the court end.
            float playerToFieldDirectionBalance = m_oShootPositionToFieldDirectionBalance.Evaluate(normalizedDistanceXToBoard);

            Vector2 shoot_dir = _v2TargetPosition - _v2PlayerPosition;

            Vector2 wanted_direction = Vector2.Lerp(shoot_dir.normalized, field_dir, playerToFieldDirectionBalance);
            return wanted_direction.normalized;
        }

        float getNormalizedDistanceToTargetPosition(Vector2 _v2PlayerPosition, Vector2 _v2TargetPosition)
        {
            return SceneSingleton<CourtManager>.Instance.getNormalizedDistance(_v2TargetPosition, _v2PlayerPosition);
        }

        float getMaxAngleWithWantedDirection(Vector2 _v2PlayerPosition, Vector2 _v2TargetPosition)
        {
            float normalizedDistanceToTargetPosition = getNormalizedDistanceToTargetPosition(_v2PlayerPosition, _v2TargetPosition);
            float maxAngleBalance = m_oMaxAngleWithWantedDirectionBalance.Evaluate(normalizedDistanceToTargetPosition);
            // The curve output chooses between the minimum (x) and maximum (y) half-angle of the
            // fan; Mathf.Lerp clamps it to 0..1.
            return Mathf.Lerp(m_fMaxAngleWithWantedDirection.x, m_fMaxAngleWithWantedDirection.y, maxAngleBalance);
        }

        EntityScoreData preComputeOtherPlayerEntityScoreData(PlayerEntity _oOtherPlayer, Vector2 _v2OtherPlayerPosition, Vector2 _v2PlayerPosition, Vector2 _v2WantedDirection)
        {
            Vector2 vDirectionToPlayer = _v2OtherPlayerPosition - _v2PlayerPosition;

            bool bIsRival = _oOtherPlayer.m_oMyTeam != m_oPlayer.m_oMyTeam;
            // Rivals and teammates use separate distance curves and, in computeDirectionScore,
            // separate angle curves.
            AnimationCurve playerDistanceMultiplierCurve = bIsRival ? m_oRivalDistanceFromPlayerMultiplier : m_oTeammateDistanceFromPlayerMultiplier;

            // The angle is stored relative to the base wanted direction, so it can be compared
            // directly with each candidate's offset angle.
            return new EntityScoreData
            {
                m_bIsRival = bIsRival,
                m_fDistanceToPlayerMultiplier = playerDistanceMultiplierCurve.Evaluate(vDirectionToPlayer.magnitude),
                m_fAngleToWantedDirection = Utils.signedAngle(_v2WantedDirection, vDirectionToPlayer),
                m_fContactRadius = _oOtherPlayer.m_oStats.m_fContactRadius
            };
        }

        struct EntityScoreData
        {
            public bool m_bIsRival;
            public float m_fDistanceToPlayerMultiplier;
            public float m_fAngleToWantedDirection;
            public float m_fContactRadius;
        }

        EntityScoreData[] preComputeEntityScoreData(Vector2 _v2PlayerPosition, Vector2 _v2WantedDirection)
        {
            List<PlayerEntity> aoPlayerEntities = StateMachineSingleton<GameplayManager>.Instance.GetPlayerEntities();

            // One slot for each player other than this one.
            EntityScoreData[] aoEntityScoreData = new EntityScoreData[aoPlayerEntities.Count - 1];
            int iPlayerCount = 0;

            foreach (PlayerEntity pPlayerEntity in aoPlayerEntities)
            {
                if (pPlayerEntity == m_oPlayer)
                    continue;

                aoEntityScoreData[iPlayerCount++] = preComputeOtherPlayerEntityScoreData(
                    pPlayerEntity,
                    pPlayerEntity.m_vPosXZ,
                    _v2PlayerPosition,
                    _v2WantedDirection
                );
            }

            return aoEntityScoreData;
        }

        float computeDirectionScore(
            Vector2 _v2PlayerPosition, Vector2 _v2Direction, float _fAngle, EntityScoreData[] _aoEntityScoreData)
        {
            float fAngleScore = 0f;

            CourtManager pCourtManager = SceneSingleton<CourtManager>.Instance;

            Vector2? v2PositionToBorder = pCourtManager.getLineCutPoint(
                _v2PlayerPosition,
                _v2Direction);

            bool bInsideCourt = pCourtManager.isInsideCourt(_v2PlayerPosition);
            if (bInsideCourt)
            {
                float fDistanceToBorder = v2PositionToBorder.HasValue ? Utils.distance(v2PositionToBorder.Value, _v2PlayerPosition) : 0f;
                fAngleScore = m_oDistanceToBorderBaseScore.Evaluate(fDistanceToBorder);
            }
            else if (!v2PositionToBorder.HasValue)
            {
                // Outside the court with no border crossing along this direction, the score is
                // infinite, so any finite-scoring direction beats it. Outside the court with a
                // crossing, the base score stays 0.
                fAngleScore = float.PositiveInfinity;
            }

            // Penalty from each other player: their angle away from the candidate, scaled to 0..1
            // by dividing by 180, is run through the rival or teammate curve and multiplied by
            // their distance factor.
            foreach (ref EntityScoreData oEntityScoreData in _aoEntityScoreData.AsSpan())
            {
                // Both angles are offsets from the same base wanted direction.
                float fAngleDiff = Mathf.Abs(oEntityScoreData.m_fAngleToWantedDirection - _fAngle);
                float fToAngleScore = (oEntityScoreData.m_bIsRival ? m_oAngleToPlayerRivalMultiplier : m_oAngleToPlayerTeammateMultiplier).Evaluate(fAngleDiff / 180f);
                fAngleScore += fToAngleScore * oEntityScoreData.m_fDistanceToPlayerMultiplier;
            }

            // The whole sum is multiplied by a curve of how far the candidate turns from the
            // current direction, so the curve sets how much large turns cost.
            fAngleScore *= m_fAngleToCurrentDirectionMultiplier.Evaluate(
                UnityUtils.angleDifference(getCurrentDirection(), _v2Direction) / 180f);

            return fAngleScore;
        }

        float getDirectionIndexAngle(int _iDirectionIndex, float _fMaxAngleWithWantedDirection)
        {
            // Maps indices 0, 1, 2, 3, 4 to offsets 0, -1, 1, -2, 2, so candidates are tried from
            // the center outward, alternating sides.
            int iAlternatedSign;
            if (_iDirectionIndex == 0)
                iAlternatedSign = 0;
            else if ((_iDirectionIndex & 1) == 0)
                iAlternatedSign = (_iDirectionIndex / 2);
            else
                iAlternatedSign = -1 - (_iDirectionIndex / 2);

            // Offset k becomes k/(2*tries)+0.5. With 3 tries per side and a maximum angle of 60,
            // offsets -3..3 give factors 0..1 and angles -60, -40, -20, 0, 20, 40, 60.
            float fAveragedOffsetSign = (iAlternatedSign / (float)(2 * m_iDirectionTriesPerSide)) + 0.5f;
            return Mathf.LerpAngle(-_fMaxAngleWithWantedDirection, _fMaxAngleWithWantedDirection, fAveragedOffsetSign);
        }

        Vector2 calculateBestDirection()
        {
            Vector2 v2PlayerPosition = m_oPlayer.m_vPosXZ;
            Vector2 v2TargetPosition = TargetPosition;
            Vector2 baseWantedDirection = getWantedDirection(v2PlayerPosition, v2TargetPosition);

            EntityScoreData[] aoEntityScoreData = preComputeEntityScoreData(v2PlayerPosition, baseWantedDirection);

            float maxAngleWithWantedDirection = getMaxAngleWithWantedDirection(v2PlayerPosition, v2TargetPosition);

            float fMinValue = float.PositiveInfinity;
            // If no score is finite (all infinite or NaN), the base wanted direction is returned.
            Vector2 fBestDirection = baseWantedDirection;
            // The center direction plus m_iDirectionTriesPerSide candidates on each side, so 7
            // candidates for 3 tries per side.
            int iNumberOfDirections = 1 + (m_iDirectionTriesPerSide * 2);
            for (int iDirectionIndex = 0; iDirectionIndex < iNumberOfDirections; ++iDirectionIndex)
            {
                float fCurrentAngle = getDirectionIndexAngle(iDirectionIndex, maxAngleWithWantedDirection);
                Vector2 v2RotatedDirection = Utils.rotateClockwise(baseWantedDirection, fCurrentAngle);

                float fValue = computeDirectionScore(
                    v2PlayerPosition,
                    v2RotatedDirection,
                    fCurrentAngle,
                    aoEntityScoreData
                );

                // Only a strictly lower score replaces the best, so on ties the earlier index,
                // closer to the wanted direction, is kept.
                if (fValue < fMinValue)
                {
                    fMinValue = fValue;
                    fBestDirection = v2RotatedDirection;
                }
            }

            return fBestDirection;
        }
    }
}
