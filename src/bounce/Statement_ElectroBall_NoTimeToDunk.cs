/*
 * Tells whether an electro ball agent lacks the time to dunk before the ball goes off, judged by
 * the jump duration of its dunk. It returns false while no countdown is running or when no dunk
 * can be chosen.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "ElectroBall_NoTimeToDunk", menuName = "ScriptableObjects/AI/Statements/Party Mode/ElectroBall/No time to dunk", order = 1)]
    public class Statement_ElectroBall_NoTimeToDunk : AIRuleStatement
    {
        public override Truth onEvaluate(AIRulesAgent _oAgent)
        {
            var oElectroBall = SceneSingleton<PartyManager>.Instance.PartyModifier as ElectroBall;
            var tRemainingTime = oElectroBall.RemainigTimeToExplode;
            bool bIsAboutToExplode = tRemainingTime.HasValue;
            if (bIsAboutToExplode)
            {
                var oPlayer = _oAgent.m_oPlayer;
                var oDunk = oPlayer.m_oCurrentDunk;
                // Choosing a dunk here sets the player's current dunk, and that choice stays after
                // this check.
                if (oDunk == null)
                {
                    oPlayer.ChooseDunk();
                    oDunk = oPlayer.m_oCurrentDunk;
                }

                if (oDunk == null)
                    bIsAboutToExplode = false;
                else
                {
                    var oDifState = oPlayer.m_oMyTeam.AIDifficultyState.m_oPatyModeDifficultyState.m_oElectroBallDifficultyState;
                    // Example: 1.6 seconds left and a 0.8 jump leave 0.8, which is true for a
                    // release offset of 0.75 since 0.8 <= 0.8.
                    bIsAboutToExplode = (tRemainingTime.Value - oDunk.m_fDurationJump) <= oDifState.BestReleaseTimeOffset + 0.05f;
                }
            }

            return (Truth)bIsAboutToExplode;
        }
    }
}
