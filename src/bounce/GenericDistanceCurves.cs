/*
 * Samples one of the three distance curves at the distance divided by the asset's own
 * m_fMaxDistanceRatio rather than by a court size.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Helpers/Generic DistanceCurves", order = 1)]
    public class GenericDistanceCurves : DistanceCurves
    {
        public float m_fMaxDistanceRatio;

        //--EVALUATION---------------------------------------------
        public override float evaluate(float _distance, eDistance _type)
        {
            // With m_fMaxDistanceRatio at 20, a distance of 5 samples at 0.25; a value of 0 makes
            // the division give infinity, or NaN for a zero distance.
            float distanceRatio = _distance / this.m_fMaxDistanceRatio;
            switch (_type)
            {
                case eDistance.Close:
                    return this.m_oCloseCurve.Evaluate(distanceRatio);
                case eDistance.Mid:
                    return this.m_oMidCurve.Evaluate(distanceRatio);
                case eDistance.Far:
                    return this.m_oFarCurve.Evaluate(distanceRatio);
            }
            // Returned only for values outside the three enum members.
            return 0.0f;
        }
    }
}
