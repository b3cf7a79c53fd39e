/*
 * Rule action that aims the player at the team's alley-oop receiver, sets that receiver as the
 * forced pass target and then starts the pass.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "PassAlleyOop", menuName = "ScriptableObjects/AI/Actions/Pass Alley-Oop", order = 1)]
    public class Action_PassAlleyOop : AIRuleAction
    {
        public override void onStart(AIRulesAgent _agent)
        {
            PlayerEntity player = _agent.m_oPlayer;

            PlayerEntity receiver = player.m_oMyTeam.getAlleyOopReceiver();

            Vector2 dir = receiver.m_vPosXZ - player.m_vPosXZ;

            // The direction is stored both as the saved hit direction and as the manually set move
            // vector on XZ, in the same way Action_Pass does it.
            player.m_vSavedHitDirection = Utils.toVector3xz(dir.normalized);
            player.m_vMoveVector.setManually(UnityUtils.toVector2xz(player.m_vSavedHitDirection));
            player.setPassForcedTarget(receiver);
            player.toPass();

            Debug.DrawLine(receiver.transform.position, receiver.transform.position + Vector3.up * 5f, Color.red, 3.0f);
            Debug.DrawLine(receiver.transform.position, player.transform.position, Color.red, 3.0f);
        }
    }
}
