/*
 * Rule statement that reports AIManager's shot-just-done flag for JUSTSHOT. JUMPBALLBLOCK, STEAL
 * and every other action leave the result False.
 */
using UnityEngine;

namespace bounce {
    using AIRules;

    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Rival Event", order = 1)]
    public class Statement_RivalEvent : AIRuleStatement {
        public eAIAction m_eAIRivalAction;
        public override Truth onEvaluate(AIRulesAgent _agent) {
            var result = false;
            switch (m_eAIRivalAction) {
                case eAIAction.JUSTSHOT:
                    // The flag comes from the scene-wide AIManager, so it is the same whichever
                    // agent evaluates it.
                    result = SceneSingleton<AIManager>.Instance.m_oShotJustDone.Value;
                    break;
                case eAIAction.JUMPBALLBLOCK:
                    break;
                case eAIAction.STEAL:
                    break;
            }

            return new Truth(result);
        }
    }
}
