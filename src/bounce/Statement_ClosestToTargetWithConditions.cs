/*
 * Rule statement that is true when the agent's player is the one nearest to the XZ position of
 * m_iTarget, among the players of its own team that meet m_eConditions.
 */
using UnityEngine;

namespace bounce {
    using AIRules;

    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Closest Player To With Conditions", order = 1)]
    public class Statement_ClosestToTargetWithConditions : AIRuleStatement {
        public eFieldElement m_iTarget;
        public StateCondition m_eConditions;
        public override Truth onEvaluate(AIRulesAgent _agent) {
            var targetPosition = AIRules.Utils.getPosition(_agent.m_oPlayer, m_iTarget);
            return new Truth(_agent.m_oPlayer.m_oMyTeam.getNearestPlayer(targetPosition.toVector2xz(), m_eConditions) == _agent.m_oPlayer);
        }
    }
}
