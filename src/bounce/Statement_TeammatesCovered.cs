/*
 * Fuzzy statement whose truth value drops by an equal share for each other teammate that has a
 * rival within the agent's minimum cover distance, as found by GameUtils.nearestRivalCircle.
 */
using System.Linq;
using UnityEngine;

namespace bounce {
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Teammates Covered", order = 1)]
    public class Statement_TeammatesCovered : AIRuleStatement {
        public override Truth onEvaluate(AIRulesAgent _agent) {
            //  find teammates data:

            var otherTeammates = _agent.m_oPlayer.m_oMyTeam.m_aoPlayers.Where(x => x != _agent.m_oPlayer).ToArray();
            Truth result = Truth.True;
            // Example: three other teammates give a share of 1/3, so two with a close rival lower
            // the value by about 0.67. With no other teammates the loop never runs and the result
            // stays True.
            float ponderationBase = 1f / otherTeammates.Length;
            var radius = _agent.m_oPlayer.DifficultyStats.m_fMinimumCoverRivalDistance;
            for (int i = 0; i < otherTeammates.Length; i++) {
                if (GameUtils.nearestRivalCircle(otherTeammates[i], Vector2.zero, radius, 0f) != null) {
                    result.Value -= ponderationBase;
                }
            }

            return result;
        }
    }
}
