/*
 * Per-player cooldown gate for one eAIAction, kept in the player's DifficultyState. Evaluation is
 * true once the timer has expired, and computing the statement restarts it at the current
 * GameplayManager.GameTime.
 */
using UnityEngine;

namespace bounce {
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Cooldown", order = 1)]
    public class Statement_Cooldown : AIRuleStatement {
        [SerializeField]
        private eAIAction m_eAction;
        public override void onCompute(AIRulesAgent _agent) {
            _agent.m_oPlayer.DifficultyState.restartCooldown(m_eAction, GameplayManager.GameTime);
        }
        public override Truth onEvaluate(AIRulesAgent _agent) {
            return new Truth(_agent.m_oPlayer.DifficultyState.isCooldownExpired(m_eAction, GameplayManager.GameTime));
        }
    }
}
