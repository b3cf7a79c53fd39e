/*
 * Rule statement that is true when the agent's player is within m_fDistance of the ball on the XZ
 * plane. A distance exactly equal to the threshold counts as inside.
 */
using UnityEngine;

namespace bounce {
    using AIRules;

    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Exact Distance To", order = 1)]
    public class Statement_ExactDistanceToTarget : AIRuleStatement {
        public eFieldElement m_iSource = eFieldElement.Me;
        public eFieldElement m_iTarget;
        public float m_fDistance;

        public override Truth onEvaluate(AIRulesAgent _agent) {
            return new Truth(_agent.m_oPlayer.transform.position.distanceXZ( GameUtils.ms_oBall.transform.position) <= m_fDistance );
        }
    }
}
