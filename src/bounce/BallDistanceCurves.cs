/*
 * Samples one of the three distance curves after dividing the distance by the x component of the
 * court size held by CourtManager.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Helpers/Ball DistanceCurves", order = 1)]
    public class BallDistanceCurves : DistanceCurves
    {
        //--EVALUATION---------------------------------------------
        public override float evaluate(float _distance, eDistance _type)
        {
            // With a court x size of 28, a distance of 7 samples the chosen curve at 0.25.
            float distanceRatio = _distance / SceneSingleton<CourtManager>.Instance.m_vCourtSize.x;
            switch (_type)
            {
                case eDistance.Close:
                    return this.m_oCloseCurve.Evaluate(distanceRatio);
                case eDistance.Mid:
                    return this.m_oMidCurve.Evaluate(distanceRatio);
                case eDistance.Far:
                    return this.m_oFarCurve.Evaluate(distanceRatio);
            }
            // Reached only for values outside the three enum members, which yield 0.
            return 0.0f;
        }

    }
}
