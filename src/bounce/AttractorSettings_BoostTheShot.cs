/*
 * Inspector-tuned data for boost star attraction. Each situation the player can be in (holding the
 * ball, in cover, or in formation or moving to a point) has its own radius and curves.
 */
using UnityEngine;

namespace bounce
{
    [System.Serializable]
    public class AttractorSettings_BoostTheShot
    {
        [Header("With Ball")]
        public float m_fMaximumDistanceWithBall;
        /// <summary>
        /// Each distance curve is sampled at the distance divided by the matching maximum, so its
        /// useful input runs from 0 to 1.
        /// </summary>
        public AnimationCurve m_oDistanceToTargetWithBallAttractionCurve;
        public AnimationCurve m_oStarToTargetDirectionDeltaWithBallAttractionCurve;

        [Header("In Cover")]
        public float m_fMaximumDistanceInCover;
        public AnimationCurve m_oDistanceToTargetInCoverAttractionCurve;

        [Header("In formation/ Go to")]
        public float m_fMaximumDistanceInFormation;
        public AnimationCurve m_oDistanceToTargetInFormationAttractionCurve;
    }
}
