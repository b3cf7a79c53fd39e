/*
 * Team-shared probability statement. Evaluation asks the team's AIDifficultyTeamState for the
 * outcome stored under m_eProbabilityIdentifier. onCompute either forces that outcome to
 * m_bForcedResult or resets it, as m_bForceResultOnCompute selects.
 */
using UnityEngine;

namespace bounce {
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/ProbabilityTeam", order = 1)]
    public class Statement_ProbabilityTeam : AIRuleStatement {
        [SerializeField]
        private AIDifficultyTeamState.eProbabilityIdentifier m_eProbabilityIdentifier;

        [SerializeField]
        private bool m_bForceResultOnCompute;
        [SerializeField]
        private bool m_bForcedResult;
        /// <summary>
        /// Because this state belongs to the team, forcing or resetting it here changes what every
        /// player of the team reads next.
        /// </summary>
        public override void onCompute(AIRulesAgent _agent) {
            if (m_bForceResultOnCompute) {
                getDifficultyState(_agent).setProbabilityResult(m_eProbabilityIdentifier, m_bForcedResult);
            }
            else{
                getDifficultyState(_agent).resetProbability(m_eProbabilityIdentifier);
            }
        }

        public override Truth onEvaluate(AIRulesAgent _agent) {
            return new Truth(getDifficultyState(_agent).evaluateProbability(m_eProbabilityIdentifier));
        }

        private AIDifficultyTeamState getDifficultyState(AIRulesAgent _agent) {
            return _agent.m_oPlayer.m_oMyTeam.AIDifficultyState;
        }
    }
}
