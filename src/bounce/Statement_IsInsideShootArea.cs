/*
 * Rule statement that is true when the agent player's XZ position lies inside the shoot area, as
 * defined by the player's own team.
 */
using UnityEngine;

namespace bounce {
    [CreateAssetMenu(fileName = "IsInsideShootArea", menuName = "ScriptableObjects/AI/Statements/Is Inside Shoot Area", order = 1)]
    public class Statement_IsInsideShootArea : AIRuleStatement {

        public override Truth onEvaluate(AIRulesAgent _agent) {
            PlayerEntity self = _agent.m_oPlayer;
            var p_vPosition = GameUtils.posXZ(self);
            return new Truth(self.m_oMyTeam.isInsideShootArea(p_vPosition));
        }

    }
}
