/*
 * Rule statement that wraps the agent player's IsBestLoseMarkerWithoutBall check in a Truth,
 * leaving the choice of player to PlayerEntity.
 */
using UnityEngine;

namespace bounce {
    [CreateAssetMenu(fileName = "IsBestLoseMarkerWithoutBall", menuName = "ScriptableObjects/AI/Statements/Is Best Lose Marker Without Ball", order = 1)]
    public class Statement_IsBestLoseMarkerWithoutBall : AIRuleStatement {
        public override Truth onEvaluate(AIRulesAgent _oAgent) {
            return new Truth(_oAgent.m_oPlayer.IsBestLoseMarkerWithoutBall());
        }
    }
}
