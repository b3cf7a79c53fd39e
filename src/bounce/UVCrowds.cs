using System.Collections;
using UnityEngine;

namespace bounce
{
    /// <summary>
    /// The crowd's animations as the state machine's SetCrowdAnimation steps name them; after the
    /// delay they reach CrowdManager, whose fans are animated on their sprite sheets' UVs.
    /// </summary>
    public static class UVCrowds
    {
        public enum eAnimation { Idle, CelebrateLocal, CelebrateVisitor }

        public static void SetAnimation(eAnimation _eAnimation, float _fDelayTime)
        {
            CrowdManager oCrowd = SceneSingleton<CrowdManager>.Instance;
            if (oCrowd != null) oCrowd.StartCoroutine(setAnimationAfter(oCrowd, _eAnimation, _fDelayTime));
        }

        private static IEnumerator setAnimationAfter(CrowdManager _oCrowd, eAnimation _eAnimation, float _fDelayTime)
        {
            if (_fDelayTime > 0f) yield return new WaitForSeconds(_fDelayTime);

            if (_eAnimation == eAnimation.Idle) _oCrowd.stopCelebrating();
            else _oCrowd.startCelebrating(_eAnimation == eAnimation.CelebrateLocal);
        }
    }
}
