/*
 * Difficulty data for the electro ball AI. ElectroBallDifficulty holds a min/max range that is
 * blended between two difficulty levels. ElectroBallDifficultyState is a per-team state that
 * lazily draws a release timing offset from that range and lazily creates a charging bar record;
 * reset clears both.
 */
using UnityEngine;

namespace bounce
{
    public class ElectroBallDifficulty : MonoBehaviour
    {
        public Vector2 m_v2MinimumRemaingTimeToShoot;

        public void interpolate(ElectroBallDifficulty _oCurrent, float _fCurrentPercentage, ElectroBallDifficulty _oNext, float _fNextPercentage)
        {
            // Weighted blend: (2,4) weighted 0.5 and (4,6) weighted 0.5 give (3,5).
            m_v2MinimumRemaingTimeToShoot = (_oCurrent.m_v2MinimumRemaingTimeToShoot * _fCurrentPercentage) + (_oNext.m_v2MinimumRemaingTimeToShoot * _fNextPercentage);
        }
    }

    public class ElectroBallDifficultyState
    {
        public float m_fShootChargeTime;
        public PlayerShoot.ShotAnim m_oShotAnim;

        private float? m_fBestReleaseTimeOffset;
        private HitsManager.ChargingBarPercentages m_fChargingBarPercentages;

        private ElectroBallDifficulty DifficultyStats => SceneSingleton<AIDifficultyManager>.Instance.m_oCurrentAIDifficulty.m_oPartyModesDifficulty.m_oElectroBallDifficulty;

        /// <summary>
        /// The offset is drawn once from the current difficulty's range. Later reads return the
        /// same value until reset sets it to null, and the next read then draws again.
        /// </summary>
        public float BestReleaseTimeOffset => m_fBestReleaseTimeOffset ?? (float)(m_fBestReleaseTimeOffset = RandomUtils.range(DifficultyStats.m_v2MinimumRemaingTimeToShoot));

        public HitsManager.ChargingBarPercentages ChargingBarPercentages => m_fChargingBarPercentages ?? (m_fChargingBarPercentages = new HitsManager.ChargingBarPercentages());

        public void reset()
        {
            m_fBestReleaseTimeOffset = null;
            m_fChargingBarPercentages = null;
        }
    }
}
