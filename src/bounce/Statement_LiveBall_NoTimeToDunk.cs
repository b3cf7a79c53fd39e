/*
 * AI statement that is true when the live ball's fuse would leave no more than about the team's
 * best offset after a dunk jump. It is false when no fuse is running or when no dunk can be
 * chosen.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "LiveBall_NoTimeToDunk", menuName = "ScriptableObjects/AI/Statements/Party Mode/LiveBall/No time to dunk", order = 1)]
    public class Statement_LiveBall_NoTimeToDunk : AIRuleStatement
    {
        public override Truth onEvaluate(AIRulesAgent _oAgent)
        {
            float? fTimeToExplode = (SceneSingleton<PartyManager>.Instance.PartyModifier as LiveBall).RemainigTimeToExplode;

            bool bTruth = fTimeToExplode != null;

            if (bTruth)
            {
                PlayerEntity oPlayer = _oAgent.m_oPlayer;
                PlayerDunk oDunk = oPlayer.m_oCurrentDunk;
                // When no dunk is current, ChooseDunk runs and m_oCurrentDunk is read again; if it
                // is still null, the result is false.
                if (oDunk == null)
                {
                    oPlayer.ChooseDunk();
                    oDunk = oPlayer.m_oCurrentDunk;
                }

                bTruth = oDunk != null;

                if (bTruth)
                {
                    LiveBallDifficultyState oDifficultyState = oPlayer.m_oMyTeam.AIDifficultyState.m_oPatyModeDifficultyState.m_oLiveBallDifficultyState;
                    // Only the jump duration is counted: with 1.2 s left, a 0.8 s jump and an
                    // offset of 0.4, 0.4 ≤ 0.45 is true.
                    bTruth = fTimeToExplode.Value - oDunk.m_fDurationJump <= oDifficultyState.BestShootTimeOffset + 0.05f;
                }
            }

            return bTruth;
        }
    }
}
