/*
 * Difficulty data for the boom ball AI. BoomBallDifficulty holds a min/max range that is blended
 * between two difficulty levels. BoomBallDifficultyState is a per-team state that lazily draws a
 * shoot timing offset from that range and lazily creates a charging bar record; reset clears both.
 */
using UnityEngine;

namespace bounce
{
    public class BoomBallDifficulty : MonoBehaviour
    {
        public Vector2 m_v2MinimumRemaingTimeToShoot;

        public void interpolate(BoomBallDifficulty _oCurrent, float _fCurrentPercentage, BoomBallDifficulty _oNext, float _fNextPercentage)
        {
            // Linear blend: a current range of (1,2) weighted 0.25 and a next range of (3,4)
            // weighted 0.75 give (2.5,3.5).
            m_v2MinimumRemaingTimeToShoot = (_oCurrent.m_v2MinimumRemaingTimeToShoot * _fCurrentPercentage) + (_oNext.m_v2MinimumRemaingTimeToShoot * _fNextPercentage);
        }
    }

    public class BoomBallDifficultyState
    {
        public float m_fShootChargeTime;
        public PlayerShoot.ShotAnim m_oShotAnim;

        private float? m_fBestShootTimeOffset;
        private HitsManager.ChargingBarPercentages m_fChargingBarPercentages;

        private BoomBallDifficulty DifficultyStats => SceneSingleton<AIDifficultyManager>.Instance.m_oCurrentAIDifficulty.m_oPartyModesDifficulty.m_oBoomBallDifficulty;

        /// <summary>
        /// The offset is drawn once from the current difficulty's range and kept until reset, so
        /// repeated reads during one possession agree.
        /// </summary>
        public float BestShootTimeOffset => m_fBestShootTimeOffset ?? (float)(m_fBestShootTimeOffset = RandomUtils.range(DifficultyStats.m_v2MinimumRemaingTimeToShoot));

        public HitsManager.ChargingBarPercentages ChargingBarPercentages => m_fChargingBarPercentages ?? (m_fChargingBarPercentages = new HitsManager.ChargingBarPercentages());

        public void reset()
        {
            m_fBestShootTimeOffset = null;
            m_fChargingBarPercentages = null;
        }
    }
}
