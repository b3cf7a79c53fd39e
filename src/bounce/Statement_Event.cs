/*
 * Rule statement that reports AIManager's shot-just-done flag when m_eAIAction is JUSTSHOT; every
 * other action evaluates to False.
 */
using UnityEngine;

namespace bounce {
    using AIRules;

    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Event", order = 1)]
    public class Statement_Event : AIRuleStatement {
        public eAIAction m_eAIAction;
        public override Truth onEvaluate(AIRulesAgent _agent) {
            var result = false;
            if (m_eAIAction == eAIAction.JUSTSHOT) {
                result = SceneSingleton<AIManager>.Instance.m_oShotJustDone.Value;
            }

            return new Truth(result);
        }
    }
}
