/*
 * True when the ball's owner is in a move-ball state and PlayerSteal gives the agent's player a
 * success rate above zero against that owner.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "CanSucceedSteal", menuName = "ScriptableObjects/AI/Statements/Can Succeed Steal", order = 1)]
    public class Statement_CanSucceedSteal : AIRuleStatement
    {
        public override Truth onEvaluate(AIRulesAgent _oAgent)
        {
            bool result = false;
            PlayerEntity ballOwner = GameUtils.ms_oBall.PlayerOwner;

            if (ballOwner != null && ballOwner.isInMoveBall())
            {
                // The comparison is strict, so a success rate of exactly 0 yields False; with no
                // owner, or an owner not moving the ball, PlayerSteal is never asked.
                result = PlayerSteal.getSuccessRate(_oAgent.m_oPlayer, ballOwner) > 0.0f;
            }

            return new Truth(result, true);        
        }
    }
}
