/*
 * Tells whether an electro ball agent should pass now, given the time left before the ball goes
 * off. It returns false while no countdown is running.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "ElectroBall_IsTimeToPass", menuName = "ScriptableObjects/AI/Statements/Party Mode/ElectroBall/Is time to pass", order = 1)]
    public class Statement_ElectroBall_IsTimeToPass : AIRuleStatement
    {
        public override Truth onEvaluate(AIRulesAgent _oAgent)
        {
            var oElectroBall = SceneSingleton<PartyManager>.Instance.PartyModifier as ElectroBall;
            var tRemainingTime = oElectroBall.RemainigTimeToExplode;
            bool bIsAboutToExplode = tRemainingTime.HasValue;
            if (bIsAboutToExplode)
            {
                var oPlayer = _oAgent.m_oPlayer;
                var oDifState = oPlayer.m_oMyTeam.AIDifficultyState.m_oPatyModeDifficultyState.m_oElectroBallDifficultyState;
                var fPassTime = oPlayer.GetPassTime();

                // Example: 2.5 seconds left and a 0.4 pass time leave 2.1, which is true for a
                // release offset of 2.1 since 2.1 <= 2.15.
                bIsAboutToExplode = (tRemainingTime.Value - fPassTime) <= oDifState.BestReleaseTimeOffset + 0.05f;
            }

            return (Truth)bIsAboutToExplode;
        }
    }
}
