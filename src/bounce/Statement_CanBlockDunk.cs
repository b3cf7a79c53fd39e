/*
 * Wraps the player's IsBestDunkBlocker check as a Truth, so rules can require it or, negated,
 * exclude it.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "CanBlockDunk", menuName = "ScriptableObjects/AI/Statements/Can Block Dunk", order = 1)]
    public class Statement_CanBlockDunk : AIRuleStatement
    {
        public override Truth onEvaluate(AIRulesAgent _oAgent)
        {
            return new Truth(_oAgent.m_oPlayer.IsBestDunkBlocker(), true);
        }
    }
}
