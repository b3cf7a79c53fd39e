/*
 * AI action that, when it starts, takes the forward-pass receiver stored on the active HurryUp
 * modifier and makes the agent's player pass to it. The stored target is cleared right after it is
 * read, so each stored receiver drives at most one pass.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "HurryUp_ForwardPass", menuName = "ScriptableObjects/AI/Actions/Party Mode/HurryUp/Forward pass", order = 1)]
    public class Action_HurryUp_ForwardPass : AIRuleAction
    {
        public override void onStart(AIRulesAgent _agent)
        {
            base.onStart(_agent);

            PlayerEntity oPlayer = _agent.m_oPlayer;
            HurryUp oHurryUp = SceneSingleton<PartyManager>.Instance.PartyModifier as HurryUp;
            PlayerEntity oReceiver = oHurryUp.ForwardPassTarget;
            oHurryUp.ForwardPassTarget = null;
            Vector2 v2Diff = oReceiver.m_vPosXZ - oPlayer.m_vPosXZ;
            // The saved hit direction and the move vector both point along the normalized
            // carrier-to-receiver offset before toPass runs, so the pass leaves facing the
            // receiver.
            oPlayer.m_vSavedHitDirection = Utils.toVector3xz(v2Diff.normalized);
            oPlayer.m_vMoveVector.setManually(UnityUtils.toVector2xz(oPlayer.m_vSavedHitDirection));
            oPlayer.setPassForcedTarget(oReceiver);
            oPlayer.toPass();
        }
    }
}
