/*
 * Rule statement that wraps the agent player's IsBestPassInterceptionCandidate check in a Truth,
 * leaving the choice of candidate to PlayerEntity.
 */
using UnityEngine;

namespace bounce {
    [CreateAssetMenu(fileName = "IsBestPassInterceptionCandidate", menuName = "ScriptableObjects/AI/Statements/Is Best Pass Interception Candidate", order = 1)]
    public class Statement_IsBestPassInterceptionCandidate : AIRuleStatement {
        public override Truth onEvaluate(AIRulesAgent _oAgent) {
            return new Truth(_oAgent.m_oPlayer.IsBestPassInterceptionCandidate());
        }
    }
}
