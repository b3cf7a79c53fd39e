/*
 * Rule statement that wraps the agent player's IsBestAlleyOopAICandidate check in a Truth, leaving
 * the choice of candidate to PlayerEntity.
 */
using UnityEngine;

namespace bounce {
    [CreateAssetMenu(fileName = "IsBestAlleyOopAICandidate", menuName = "ScriptableObjects/AI/Statements/Is Best Alley-Oop AI Candidate", order = 1)]
    public class Statement_IsBestAlleyOopAICandidate : AIRuleStatement {
        public override Truth onEvaluate(AIRulesAgent _oAgent) {
            return new Truth(_oAgent.m_oPlayer.IsBestAlleyOopAICandidate());
        }
    }
}
