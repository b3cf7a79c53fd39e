/*
 * Asset bundling the rule list, fallback action and evaluation interval that an AIRulesAgent
 * reads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Ruleset", order = 1)]
    public class AIRuleset : ScriptableObject
    {
        /// <summary>
        /// Seconds between agent evaluations; the default 0 means every eligible frame.
        /// </summary>
        public float m_fEvaluationInterval = 0.0f;

        /// <summary>
        /// Seeded into the agent's considered actions on each evaluation with weight 0.5, unless
        /// its action is null.
        /// </summary>
        public AIRule.Action m_defaultAction = new AIRule.Action(0.5f);

        public List<AIRule> m_aoRules = new List<AIRule>();

        public bool containsAction(in AIRuleAction _oAIRuleAction)
        {
            bool result = false;
            // Matches any rule whose action is the given one, whatever its operation, so a Discard
            // rule counts too.
            foreach (AIRule rule in m_aoRules)
            {
                if(rule.m_oAction.m_oAction == _oAIRuleAction)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

    }

}
