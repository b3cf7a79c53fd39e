/*
 * Wraps the player's IsBestGoToBallCandidate check as a Truth so rules can tell whether this
 * player is the best candidate to go to the ball.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "IsBestTeammateToGoToBall", menuName = "ScriptableObjects/AI/Statements/Is Best Teammate To Go To Ball", order = 1)]
    public class Statement_IsBestTeammateToGoToBall : AIRuleStatement
    {
        public override Truth onEvaluate(AIRulesAgent _oAgent)
        {
            return new Truth(_oAgent.m_oPlayer.IsBestGoToBallCandidate(), true);
        }
    }
}
