/*
 * Rule statement whose evaluation is always True, whatever the agent.
 */
using UnityEngine;

namespace bounce {
    using AIRules;
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/True", order = 1)]
    internal class Statement_True : AIRuleStatement{
        public override Truth onEvaluate(AIRulesAgent _agent) {
            return new Truth(true);
        }
    }
}
