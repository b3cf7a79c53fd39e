/*
 * Rule statement that reports whether the agent player's m_oPlayerRebound component says its
 * rebound will succeed.
 */
using UnityEngine;

namespace bounce {
    using AIRules;
    [CreateAssetMenu(fileName = "ReboundSucceed", menuName = "ScriptableObjects/AI/Statements/Rebound Succeed", order = 1)]
    public class Statement_WillSucceedRebound : AIRuleStatement {
        public override Truth onEvaluate(AIRulesAgent _agent) {
            return new Truth(_agent.m_oPlayer.m_oPlayerRebound.willSucceed());
        }
    }
}
