/*
 * Serializable condition for finding a point on a predicted ball path. check tests one step
 * between two consecutive samples, and the fields hidden from the inspector store what was found;
 * reset clears only m_bFound.
 */
using System;
using UnityEngine;

namespace bounce
{
    [Serializable]
    public class PredictionPoint
    {
        public float m_fHeight;
        public float m_fSpeed;
        public bool m_bExpandedGoal = true;
        public bool m_bGetHighestIfNotFound;
        public bool m_bBallOutsideField;

        [HideInInspector] public bool m_bFound;
        [HideInInspector] public float m_fTime;
        [HideInInspector] public float m_fTimeSinceHit;
        [HideInInspector] public Vector3 m_vPosition;

        public void reset()
        {
            m_bFound = false;
        }

        public bool check(Vector3 _vLast, Vector3 _vCurrent, Vector3 _vVelocity)
        {
            // Checks run in priority order: outside-field, then height, then speed. The court is
            // grown by the ball radius, so the ball counts as outside only when its centre is more
            // than a radius past a line. With no outside flag and both values near zero, check
            // never matches.
            if (m_bBallOutsideField)
                return !UnityUtils.expand(SceneSingleton<CourtManager>.Instance.m_rCourt, GameUtils.ms_oBall.m_fRadius).Contains(_vCurrent.toVector2xz());
            else if (!Utils.approximately(m_fHeight, 0))
            {
                // With m_bGetHighestIfNotFound, any descending step matches before the crossing
                // test, which makes the first sample after the apex match.
                if(m_bGetHighestIfNotFound && _vVelocity.y <0)
                    return true;

                // Otherwise it matches only on a step that crosses m_fHeight going down.
                return _vLast.y > m_fHeight && _vCurrent.y < m_fHeight;
            }
            else if (!Utils.approximately(m_fSpeed, 0))
            {
                // Matches once the horizontal displacement between samples, scaled by
                // UnityUtils.m_fFixedDeltaTimeInverse, drops below m_fSpeed.
                if ((_vLast.toVector2xz() - _vCurrent.toVector2xz()).magnitude * UnityUtils.m_fFixedDeltaTimeInverse < m_fSpeed)
                    return true;
            }
            return false;
        }
    }
}
