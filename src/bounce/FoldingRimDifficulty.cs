/*
 * Per-difficulty minimum open time range for the folding rim AI. interpolate sets it to the
 * weighted sum of two levels' ranges, for example (1,2)·0.5 + (3,4)·0.5 = (2,3).
 */
using UnityEngine;

namespace bounce
{
    public class FoldingRimDifficulty : MonoBehaviour
    {
        public Vector2 m_v2MinimumOpenTime;

        public void interpolate(FoldingRimDifficulty _oCurrent, float _fCurrentPercentage, FoldingRimDifficulty _oNext, float _fNextPercentage)
        {
            m_v2MinimumOpenTime = (_oCurrent.m_v2MinimumOpenTime * _fCurrentPercentage) + (_oNext.m_v2MinimumOpenTime * _fNextPercentage);
        }
    }
}
