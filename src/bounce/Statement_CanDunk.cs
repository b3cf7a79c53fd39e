/*
 * Wraps the player's CanDunk check as a Truth for rules to test.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "CanDunk", menuName = "ScriptableObjects/AI/Statements/Can Dunk", order = 1)]
    public class Statement_CanDunk : AIRuleStatement
    {
        public override Truth onEvaluate(AIRulesAgent _oAgent)
        {
            return new Truth(_oAgent.m_oPlayer.CanDunk(), true);
        }
    }
}
