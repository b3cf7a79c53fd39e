/*
 * Rule statement that asks the agent player's m_oPlayerJumpBlockShot component whether this player
 * is the best teammate to block the shot.
 */
using UnityEngine;

namespace bounce {
    [CreateAssetMenu(fileName = "IsBestTeammateToShotBlock", menuName = "ScriptableObjects/AI/Statements/Is Best Teammate To Shot Block", order = 1)]
    public class Statement_IsBestTeammateToShotBlock : AIRuleStatement {
        public override Truth onEvaluate(AIRulesAgent _oAgent) {
            return new Truth(_oAgent.m_oPlayer.m_oPlayerJumpBlockShot.isBestTeammateToShotBlock());
        }
    }
}
