/*
 * Base asset holding three animation curves, one per distance band, which subclasses sample after
 * normalizing a raw distance in their own way.
 */
using UnityEngine;

namespace bounce
{
    public abstract class DistanceCurves : ScriptableObject
    {
        public AnimationCurve m_oCloseCurve;
        public AnimationCurve m_oMidCurve;
        public AnimationCurve m_oFarCurve;

        //--TYPES--------------------------------------------------------
        public enum eDistance
        {
            Close,
            Mid,
            Far
        };

        //--EVALUATION---------------------------------------------
        public abstract float evaluate(float _distance, eDistance _type);
    }
}
