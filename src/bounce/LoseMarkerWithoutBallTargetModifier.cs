/*
 * Formation target modifier that moves a player without the ball to a spot that loses their
 * marker. It measures against the ball carrier's position, or the loose ball's, and asks
 * LoseMarkerUtils for a better spot near the formation target. When the target has been modified,
 * it narrows both arrival radii to one tolerance. initialize and setup must both run before the
 * first modifyTarget call.
 */
using UnityEngine;

namespace bounce
{
    public class LoseMarkerWithoutBallTargetModifier : PlayerFollowFormation.ITargetModifier
    {
        private PlayerEntity m_oPlayer;
        private BallEntity m_oBall;
        private float m_fMaxDistanceFromFormation;
        private float m_fMinDistanceFromBallInTrajectory;
        private float m_fMaxTargetTolerance;
        private float m_fRivalsFutureTimeOffset;

        public void initialize(PlayerEntity _oPlayer, BallEntity _oBall)
        {
            m_oPlayer = _oPlayer;
            m_oBall = _oBall;
        }

        public void setup(float _fMaxDistanceFromFormation, float _fMinDistanceFromBallInTrajectory, float _fMaxTargetTolerance, float _fRivalsFutureTimeOffset)
        {
            m_fMaxDistanceFromFormation = _fMaxDistanceFromFormation;
            m_fMinDistanceFromBallInTrajectory = _fMinDistanceFromBallInTrajectory;
            m_fMaxTargetTolerance = _fMaxTargetTolerance;
            m_fRivalsFutureTimeOffset = _fRivalsFutureTimeOffset;
        }

        public bool modifyTarget(ref Vector2 _v2TargetPosition)
        {
            bool bModified = false;

            PlayerEntity oBallOwner = GameUtils.ms_oBall.PlayerOwner;
            // A held ball is located at its owner; a loose ball at its own position.
            Vector2 v2BallPosition = oBallOwner is null ? GameUtils.posXZ(GameUtils.ms_oBall) : GameUtils.posXZ(oBallOwner);

            Vector2 v2NewTargetPosition;
            Vector2? v2MaybeNewTargetPosition = LoseMarkerUtils.getBestLoseMarkerPosition(m_oPlayer, v2BallPosition, _v2TargetPosition, m_fMinDistanceFromBallInTrajectory, m_fMaxDistanceFromFormation, m_fRivalsFutureTimeOffset);

            // With no suggestion the target is left untouched and false is returned, so the caller
            // keeps its normal radii.
            if (v2MaybeNewTargetPosition.HasValue)
            {
                v2NewTargetPosition = v2MaybeNewTargetPosition.Value;
                _v2TargetPosition = v2NewTargetPosition;
                bModified = true;
            }

            return bModified;
        }

        public float getExitRadius(float _fOriginalExitRadius, bool isDirty)
        {
            if (!isDirty)
            {
                return _fOriginalExitRadius;
            }
            // When the target was modified, enter and exit both use m_fMaxTargetTolerance, so the
            // usual gap between them disappears.
            return m_fMaxTargetTolerance;
        }

        public float getEnterRadius(float _fOriginalEnterRadius, bool isDirty)
        {
            if (!isDirty)
            {
                return _fOriginalEnterRadius;
            }
            return m_fMaxTargetTolerance;
        }
    }
}
