/*
 * Tells whether a boom ball agent lacks the time to dunk before the ball explodes, judged by the
 * jump duration of its dunk. It returns false while no countdown is running or when no dunk can be
 * chosen.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "BoomBall_NoTimeToDunk", menuName = "ScriptableObjects/AI/Statements/Party Mode/BoomBall/No time to dunk", order = 1)]
    public class Statement_BoomBall_NoTimeToDunk : AIRuleStatement
    {
        public override Truth onEvaluate(AIRulesAgent _oAgent)
        {
            var oBoomBall = SceneSingleton<PartyManager>.Instance.PartyModifier as BoomBall;
            var tRemainingTime = oBoomBall.RemainigTimeToExplode;
            bool bIsAboutToExplode = tRemainingTime.HasValue;
            if (bIsAboutToExplode)
            {
                var oPlayer = _oAgent.m_oPlayer;
                var oDunk = oPlayer.m_oCurrentDunk;
                // Choosing a dunk here has a side effect: it sets the player's current dunk, which
                // stays set after this check.
                if (oDunk == null)
                {
                    oPlayer.ChooseDunk();
                    oDunk = oPlayer.m_oCurrentDunk;
                }

                if (oDunk == null)
                    bIsAboutToExplode = false;
                else
                {
                    var oDifState = oPlayer.m_oMyTeam.AIDifficultyState.m_oPatyModeDifficultyState.m_oBoomBallDifficultyState;
                    // Example: 2.0 seconds left and a 0.9 jump leave 1.1, which is true for an
                    // offset of 1.1 since 1.1 <= 1.15.
                    bIsAboutToExplode = (tRemainingTime.Value - oDunk.m_fDurationJump) <= oDifState.BestShootTimeOffset + 0.05f;
                }
            }

            return (Truth)bIsAboutToExplode;
        }
    }
}
