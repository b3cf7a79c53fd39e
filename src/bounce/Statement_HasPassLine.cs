/*
 * Rule statement that is true when the agent has a pass target and the lane to it is clear enough.
 * The value from distanceToOpponentInTrajectorySqr must exceed a clearance made of the configured
 * margin, the ball radius and the receiver's contact radius. With no pass target the statement is
 * False.
 */
using UnityEngine;

namespace bounce {
    using AIRules;
    
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Has Pass Line", order = 1)]
    public class Statement_HasPassLine : AIRuleStatement {
        [SerializeField]
        private float m_fMinDistanceBetweenBallAndRival;
        public override Truth onEvaluate(AIRulesAgent _agent) {
            PlayerEntity pe_Source = _agent.m_oPlayer;
            PlayerEntity targetPlayer = pe_Source.getPassTarget();

            bool hasPath = false;
            if (targetPlayer != null) {
                float dist = GameUtils.distanceToOpponentInTrajectorySqr(pe_Source, targetPlayer.m_vPosXZ);

                float minDist = m_fMinDistanceBetweenBallAndRival + GameUtils.ms_oBall.m_fRadius + targetPlayer.m_oStats.m_fContactRadius;

                // The clearance is squared to match the squared measure. For example, 0.5 + 0.2 +
                // 0.3 = 1.0 gives a threshold of 1.0.
                hasPath = dist > minDist * minDist;
            }
            return new Truth(hasPath);
        }
    }
}
