/*
 * Rule statement that reads the agent player's DifficultyStats probability for the chosen
 * eAIAction and returns the result of Utils.evaluateProbability on it.
 */
using UnityEngine;

namespace bounce {
    using AIRules;

    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Probability", order = 1)]
    public class Statement_Probability : AIRuleStatement {
        [SerializeField] private eAIAction m_eAIRivalAction;

        public override Truth onEvaluate(AIRulesAgent _agent) {
            var result = 0f;
            // Only STEAL, INTERCEPT_PASS, REBOUND, PASS and DUNK map to a probability; any other
            // action logs a warning and is evaluated with 0.
            switch (m_eAIRivalAction) {
                case eAIAction.STEAL:
                    result = _agent.m_oPlayer.DifficultyStats.m_fStealSuccessProbability;
                    break;
                case eAIAction.INTERCEPT_PASS:
                    result = _agent.m_oPlayer.DifficultyStats.m_fInterceptPassProbability;
                    break;
                case eAIAction.REBOUND:
                    result = _agent.m_oPlayer.DifficultyStats.m_fReboundProbability;
                    break;
                case eAIAction.PASS:
                    result = _agent.m_oPlayer.DifficultyStats.m_fPassSuccessProbability;
                    break;
                case eAIAction.DUNK:
                    result = _agent.m_oPlayer.DifficultyStats.m_fDunkProvability;
                    break;
                default:
                    Debug.LogWarning("INVALID AI ACTION VALUE");
                    break;
            }

            return new Truth(Utils.evaluateProbability(result));
        }
    }
}
