/*
 * Team-wide version of the cooldown gate. The timer named by m_eCooldownIdentifier lives in the
 * team's AIDifficultyTeamState. Restarting it in onCompute for one player therefore makes the
 * statement false for every player of that team until it expires.
 */
using UnityEngine;

namespace bounce {
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/CooldownTeam", order = 1)]
    public class Statement_CooldownTeam : AIRuleStatement {
        [SerializeField]
        private AIDifficultyTeamState.eCooldownIdentifier m_eCooldownIdentifier;

        public override void onCompute(AIRulesAgent _agent) {
            getDifficultyState(_agent).restartCooldown(m_eCooldownIdentifier, GameplayManager.GameTime);
        }

        public override Truth onEvaluate(AIRulesAgent _agent) {
            return new Truth(getDifficultyState(_agent).isCooldownExpired(m_eCooldownIdentifier, GameplayManager.GameTime));
        }

        private AIDifficultyTeamState getDifficultyState(AIRulesAgent _agent) {
            return _agent.m_oPlayer.m_oMyTeam.AIDifficultyState;
        }
    }
}
