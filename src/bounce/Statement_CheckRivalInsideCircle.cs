/*
 * Rule statement that is true when GameUtils.nearestRivalCircle finds a rival closer than
 * m_fDistance to the agent's player on the XZ plane. If no rival is found, the distance stays
 * float.MaxValue and the strict comparison gives false.
 */
using UnityEngine;

namespace bounce {
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Check Rival In Circle", order = 1)]
    internal class Statement_CheckRivalInsideCircle : AIRuleStatement {
        public float m_fDistance;
        public float m_fCircleRadius;
        public float m_fCircleDistance;
        public override Truth onEvaluate(AIRulesAgent _agent) {
            // Stores the evaluated player in m_oPlayerDebug for debugDraw.
            PlayerEntity me = m_oPlayerDebug = _agent.m_oPlayer;
            Vector2 p0 = Vector2.zero;
            var p = GameUtils.nearestRivalCircle(me, p0, m_fCircleRadius, m_fCircleDistance);
            float dist = float.MaxValue;
            if (p != null) {
                dist = GameUtils.distanceXZ(p, GameUtils.posXZ(me));
            }
            debugDraw();
            return new Truth(dist < m_fDistance);
        }
        private void debugDraw() {
        }
        private PlayerEntity m_oPlayerDebug;
    }
}
