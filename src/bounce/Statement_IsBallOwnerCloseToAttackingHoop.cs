/*
 * Rule statement that is true when the ball has an owner standing closer than
 * m_fMaxiumCloseDistance, on the XZ plane, to the hoop of that owner's rival team. With no owner
 * it is False.
 */
using UnityEngine;

namespace bounce {
    [CreateAssetMenu(fileName = "IsBallOwnerCloseToAttackingHoop", menuName = "ScriptableObjects/AI/Statements/Is Ball Owner close to attacking hoop", order = 1)]
    public class Statement_IsBallOwnerCloseToAttackingHoop : AIRuleStatement {
        [SerializeField]
        private float m_fMaxiumCloseDistance;
        public override Truth onEvaluate(AIRulesAgent _oAgent) {
            bool result = false;
            PlayerEntity player = GameUtils.ms_oBall.PlayerOwner;
            if (player != null) {
                result = Utils.sqrDistance(player.m_oMyTeam.getRivalTeam().getHoopTransform().position.toVector2xz(), player.m_vPosXZ) < m_fMaxiumCloseDistance * m_fMaxiumCloseDistance;
            }
            return result;
        }
    }
}
