/*
 * Off-ball behaviour that moves a player away from their marker. While active, it plugs a target
 * modifier into the formation movement and removes it on deactivate. getLoseMarkerScore rates the
 * move as the estimated time to reach the modified target, or infinity when the formation spot is
 * too far from the ball owner. That allowed distance scales, through a curve, with the cover
 * intensity the ball owner is receiving.
 */
using UnityEngine;

namespace bounce {
    public class PlayerLoseMarkerWithoutBallBehaviour : PlayerBehavior {

        [SerializeField]
        float m_oMaxBallOwnerDistance;

        [SerializeField]
        float m_fMinDistanceFromBallInTrajectory;

        [SerializeField]
        float m_fMaxTargetTolerance;

        [SerializeField]
        private float m_fRivalsFutureTimeOffset;
        
        [SerializeField]
        private AnimationCurve m_oIntensityToMaxDistanceCurve;

        [SerializeField]
        private TransitionTimed m_oToWaitForPassTransition;

        /// <summary>
        /// Created once in the constructor; initialize binds it to the player and ball, and each
        /// activate sets its parameters.
        /// </summary>
        private readonly LoseMarkerWithoutBallTargetModifier m_oTargetModifier;

        public PlayerLoseMarkerWithoutBallBehaviour() {
            m_oTargetModifier = new LoseMarkerWithoutBallTargetModifier();
        }

        protected override void initialize() {
            base.initialize();
            m_oTargetModifier.initialize(m_oPlayer, m_oBall);
        }

        public override void activate() {
            base.activate();
            m_oTargetModifier.setup(
                getCurrentMaxDistance(),
                m_fMinDistanceFromBallInTrajectory,
                m_fMaxTargetTolerance,
                m_fRivalsFutureTimeOffset
            );
            m_oPlayer.setFormationTargetModifier(m_oTargetModifier);
            // The wait-for-pass transition fires after the estimated travel time.
            m_oToWaitForPassTransition.setTime(getEstimatedTimeToReachTarget());
        }

        public override void deactivate() {
            base.deactivate();
            m_oPlayer.setFormationTargetModifier(null);
        }

        public float getLoseMarkerScore() {
            Vector2 v2FormationWantedPosition = UnityUtils.toVector2xz(m_oPlayer.GetFormationPosition());
            PlayerEntity oBallOwner = GameUtils.ms_oBall.PlayerOwner;
            // Without a ball owner the distance is infinite, so the score becomes infinity.
            float fSqrDistanceToBallOwner = oBallOwner is null ? Mathf.Infinity : Utils.sqrDistance(oBallOwner.m_vPosXZ, v2FormationWantedPosition);
            float fMaxDistance = getCurrentMaxDistance();
            // Written as a negated less-than so an infinite or NaN distance also returns infinity.
            if (!(fSqrDistanceToBallOwner < fMaxDistance * fMaxDistance)) {
                return Mathf.Infinity;
            }

            return getEstimatedTimeToReachTarget();
        }

        private float getCurrentMaxDistance() {
            // No ball owner counts as intensity 0. E.g. a curve value of 0.6 with a max of 10
            // allows 6.
            float fDefenseIntensity = GameUtils.ms_oBall.PlayerOwner?.GetReceivedCoverIntensity() ?? 0;
            return m_oIntensityToMaxDistanceCurve.Evaluate(fDefenseIntensity) * m_oMaxBallOwnerDistance;
        }

        private float getEstimatedTimeToReachTarget() {
            Vector2 v2FormationWantedPosition = UnityUtils.toVector2xz(m_oPlayer.GetFormationPosition());
            // The formation spot is adjusted by the modifier first, so the timing matches where
            // the behaviour actually sends the player.
            m_oTargetModifier.modifyTarget(ref v2FormationWantedPosition);
            return m_oPlayer.timeToReachTargetWithEvasion(
                v2FormationWantedPosition,
                m_fMaxTargetTolerance,
                m_oPlayer.getMaxSpeedWithoutBall(),
                true,
                0f,
                -1f,
                0.025f
            );
        }
    }
}
