/*
 * AI statement that is true when the live ball will explode soon enough that the player should
 * shoot now. With no fuse running it is false. Otherwise it estimates the charge, animation and
 * flight time of a shot from the current spot and saves the charge time and animation for the
 * shoot action. It then compares the fuse left after that shot with the team's randomly drawn best
 * offset.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "LiveBall_BallAboutToExplode", menuName = "ScriptableObjects/AI/Statements/Party Mode/LiveBall/Ball About To Explode", order = 1)]
    public class Statement_LiveBall_AboutToExplode : AIRuleStatement
    {
        public override Truth onEvaluate(AIRulesAgent _oAgent)
        {
            float? fTimeToExplode = (SceneSingleton<PartyManager>.Instance.PartyModifier as LiveBall).RemainigTimeToExplode;

            bool bCanShootBeforeExplosion = fTimeToExplode != null;
            if (bCanShootBeforeExplosion)
            {
                PlayerEntity oPlayer = _oAgent.m_oPlayer;
                Vector2 v2PlayerPosition = oPlayer.m_vPosXZ;

                PlayerShoot.ShotAnim oShotAnim = oPlayer.getShotAnim(v2PlayerPosition, float.PositiveInfinity);
                LiveBallDifficultyState oDifficultyState = oPlayer.m_oMyTeam.AIDifficultyState.m_oPatyModeDifficultyState.m_oLiveBallDifficultyState;
                float fShootChargeTime = oPlayer.getShootChargeTime(v2PlayerPosition, oPlayer.DifficultyStats, oDifficultyState.ChargingBarPercentages);
                float fFlyTime = oPlayer.getShootToHoopFlyTime(v2PlayerPosition, fShootChargeTime, oShotAnim);
                // These are written on every evaluation while a fuse runs, even when the result is
                // false, so the shoot action uses the latest estimate.
                oDifficultyState.m_fShootChargeTime = fShootChargeTime;
                oDifficultyState.m_oShotAnim = oShotAnim;
                float fRemainingTimeWhenShot = fShootChargeTime + oShotAnim.m_fTimeToShoot + fFlyTime;
                // With 3 s left, a 2.4 s shot and an offset of 0.5, 0.6 ≤ 0.55 is false. At 2.9 s
                // left, 0.5 ≤ 0.55 is true. The 0.05 s margin lets the shot trigger slightly
                // early.
                bCanShootBeforeExplosion = fTimeToExplode.Value - fRemainingTimeWhenShot <= oDifficultyState.BestShootTimeOffset + 0.05f;
            }
            return bCanShootBeforeExplosion;
        }
    }
}
