/*
 * Tells whether an electro ball agent should shoot now, given the time left before the ball goes
 * off. It returns false while no countdown is running. Otherwise it works out the charge time and
 * shot animation for the player's position and stores both in the difficulty state for the shoot
 * action.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "ElectroBall_IsTimeToShoot", menuName = "ScriptableObjects/AI/Statements/Party Mode/ElectroBall/Is time to shoot", order = 1)]
    public class Statement_ElectroBall_IsTimeToShoot : AIRuleStatement
    {
        public override Truth onEvaluate(AIRulesAgent _oAgent)
        {
            var oElectroBall = SceneSingleton<PartyManager>.Instance.PartyModifier as ElectroBall;
            var tRemainingTime = oElectroBall.RemainigTimeToExplode;
            bool bIsAboutToExplode = tRemainingTime.HasValue;
            if (bIsAboutToExplode)
            {
                var oPlayer = _oAgent.m_oPlayer;
                var v2PlayerPosition = oPlayer.m_vPosXZ;
                var oDifState = oPlayer.m_oMyTeam.AIDifficultyState.m_oPatyModeDifficultyState.m_oElectroBallDifficultyState;
                var fChargeTime = oPlayer.getShootChargeTime(v2PlayerPosition, oPlayer.DifficultyStats,
                    oDifState.ChargingBarPercentages);
                var fRemainingTimeAfterChargeTime = tRemainingTime.Value - fChargeTime;
                var oShotAnim = oPlayer.getShotAnim(v2PlayerPosition, fRemainingTimeAfterChargeTime);

                oDifState.m_fShootChargeTime = fChargeTime;
                oDifState.m_oShotAnim = oShotAnim;

                // Unlike the boom ball check, this is true only inside a window of ±0.1 around the
                // release offset. Example: 4.0 left, 1.5 charge and 0.5 to shoot leave 2.0; an
                // offset of 2.05 gives 0.05, which is true, while 1.8 gives 0.2, which is false.
                bIsAboutToExplode = Mathf.Abs(oDifState.BestReleaseTimeOffset - (fRemainingTimeAfterChargeTime - oShotAnim.m_fTimeToShoot)) <= 0.1f;
            }

            return (Truth)bIsAboutToExplode;
        }
    }
}
