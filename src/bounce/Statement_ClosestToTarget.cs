/*
 * Rule statement that is true when the agent's player is the player nearest to the position of
 * m_iTarget. With source Me, the search covers players from GameplayManager filtered by
 * m_eControlledBy. Any other source limits the search to the agent's own team and ignores that
 * filter.
 */
using UnityEngine;

namespace bounce {
    using AIRules;

    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Closest Player To", order = 1)]
    internal class Statement_ClosestToTarget : AIRuleStatement {
        public eFieldElement m_iSource = eFieldElement.Me;
        public eFieldElement m_iTarget;
        public ControlledBy m_eControlledBy = ControlledBy.Any;

        public override Truth onEvaluate(AIRulesAgent _agent) {
            var targetPosition = AIRules.Utils.getPosition(_agent.m_oPlayer, m_iTarget);
            if (m_iSource == eFieldElement.Me) {
                var player = GameplayManager.Instance.getNearestPlayerToPosition(targetPosition, m_eControlledBy);

                return new Truth(player == _agent.m_oPlayer);
            }
            else {
                return new Truth(_agent.m_oPlayer.m_oMyTeam.getNearestPlayer(targetPosition.toVector2xz()) == _agent.m_oPlayer);
            }
        }
    }
}
