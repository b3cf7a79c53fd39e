/*
 * Per-difficulty AI probability overrides for the small and big three-point line sizes. The
 * indexer returns the matching override for those two sizes and null for any other size, including
 * NORMAL. interpolate blends both overrides field by field between two difficulty levels.
 */
using System;
using UnityEngine;

namespace bounce
{
    public class Dynamic3PointSizeDifficulty : MonoBehaviour
    {
        [SerializeField]
        private ProbabilityOverride m_oSmallProbabilityOverride;

        [SerializeField]
        private ProbabilityOverride m_oBigProbabilityOverride;

        /// <summary>
        /// The struct is returned through a nullable, so callers get a copy, and changing it does
        /// not touch the stored fields.
        /// </summary>
        public ProbabilityOverride? this[CourtManager.eSize3Pointer _eSize3Pointer]
        {
            get
            {
                switch (_eSize3Pointer)
                {
                case CourtManager.eSize3Pointer.SMALL:
                    return m_oSmallProbabilityOverride;
                case CourtManager.eSize3Pointer.BIG:
                    return m_oBigProbabilityOverride;
                default:
                    return null;
                }
            }
        }

        public void interpolate(Dynamic3PointSizeDifficulty _oCurrent, float _fCurrentPercentage, Dynamic3PointSizeDifficulty _oNext, float _fNextPercentage)
        {
            // interpolate is called directly on the struct fields, so they are updated in place
            // rather than on a copy.
            m_oSmallProbabilityOverride.interpolate(_oCurrent.m_oSmallProbabilityOverride, _fCurrentPercentage, _oNext.m_oSmallProbabilityOverride, _fNextPercentage);
            m_oBigProbabilityOverride.interpolate(_oCurrent.m_oBigProbabilityOverride, _fCurrentPercentage, _oNext.m_oBigProbabilityOverride, _fNextPercentage);
        }

        /// <summary>
        /// Marked Serializable so the two SerializeField overrides can be edited in the inspector.
        /// </summary>
        [Serializable]
        public struct ProbabilityOverride
        {
            public float m_fShoot3PointProbability;
            public float m_fDunkProvability;
            public float m_fAlleyOopProvability;

            public void interpolate(ProbabilityOverride _oCurrent, float _fCurrentPercentage, ProbabilityOverride _oNext, float _fNextPercentage)
            {
                // Each field becomes current × pc + next × pn; probabilities of 0.2 and 0.6 with
                // weights of 0.5 each give 0.4.
                m_fShoot3PointProbability = (_oCurrent.m_fShoot3PointProbability * _fCurrentPercentage) + (_oNext.m_fShoot3PointProbability * _fNextPercentage);
                m_fDunkProvability = (_oCurrent.m_fDunkProvability * _fCurrentPercentage) + (_oNext.m_fDunkProvability * _fNextPercentage);
                m_fAlleyOopProvability = (_oCurrent.m_fAlleyOopProvability * _fCurrentPercentage) + (_oNext.m_fAlleyOopProvability * _fNextPercentage);
            }
        }
    }
}
