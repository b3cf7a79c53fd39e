/*
 * Tells whether a boom ball agent should shoot now, given the time left before the ball explodes.
 * It returns false while no countdown is running. Otherwise it works out the charge time and shot
 * animation for the player's current position and stores both in the difficulty state for the
 * shoot action.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "BoomBall_BallAboutToExplode", menuName = "ScriptableObjects/AI/Statements/Party Mode/BoomBall/Ball About To Explode", order = 1)]
    public class Statement_BoomBall_AboutToExplode : AIRuleStatement
    {
        public override Truth onEvaluate(AIRulesAgent _oAgent)
        {
            var oBoomBall = SceneSingleton<PartyManager>.Instance.PartyModifier as BoomBall;
            var tRemainingTime = oBoomBall.RemainigTimeToExplode;
            bool bIsAboutToExplode = tRemainingTime.HasValue;
            if (bIsAboutToExplode)
            {
                var oPlayer = _oAgent.m_oPlayer;
                var v2PlayerPosition = oPlayer.m_vPosXZ;
                var oDifState = oPlayer.m_oMyTeam.AIDifficultyState.m_oPatyModeDifficultyState.m_oBoomBallDifficultyState;
                var fChargeTime = oPlayer.getShootChargeTime(v2PlayerPosition, oPlayer.DifficultyStats,
                    oDifState.ChargingBarPercentages);
                var fRemainingTimeAfterChargeTime = tRemainingTime.Value - fChargeTime;
                var oShotAnim = oPlayer.getShotAnim(v2PlayerPosition, fRemainingTimeAfterChargeTime);

                oDifState.m_fShootChargeTime = fChargeTime;
                oDifState.m_oShotAnim = oShotAnim;

                // True once the time left after charging and the animation's time to shoot falls
                // to the best offset plus 0.05 or below. Example: 3.0 left, 1.2 charge and 0.6 to
                // shoot leave 1.2, which is true for an offset of 1.2 since 1.2 <= 1.25.
                bIsAboutToExplode = (fRemainingTimeAfterChargeTime - oShotAnim.m_fTimeToShoot) <= oDifState.BestShootTimeOffset + 0.05f;
            }

            return (Truth)bIsAboutToExplode;
        }
    }
}
