/*
 * Wraps the player's CanRushToSteal check as a Truth that rules can test or negate.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "CanRushToSteal", menuName = "ScriptableObjects/AI/Statements/Can Rush to Steal", order = 1)]
    public class Statement_CanRushToSteal : AIRuleStatement
    {
        public override Truth onEvaluate(AIRulesAgent _oAgent)
        {
            return new Truth(_oAgent.m_oPlayer.CanRushToSteal(), true);
        }
    }
}
