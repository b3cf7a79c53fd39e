/*
 * Starts a shot for the agent's player in the boom ball party mode. The shot aims at the rival
 * goal on the XZ plane, and the move vector is forced to the same heading. The charge time and
 * shot animation come from the team's boom ball difficulty state.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "BoomBall_ShotWithTime", menuName = "ScriptableObjects/AI/Actions/Party Mode/Boom Ball/Shot With Time", order = 1)]
    public class Action_BoomBall_ShootWithTime : AIRuleAction
    {
        public override void onStart(AIRulesAgent _agent)
        {
            base.onStart(_agent);
            PlayerEntity oPlayer = _agent.m_oPlayer;
            oPlayer.m_vSavedHitDirection = (GameUtils.getRivalGoalPosition(oPlayer) - oPlayer.m_vPosXZ).normalized.toVector3xz();
            oPlayer.m_vMoveVector.setManually(oPlayer.m_vSavedHitDirection.toVector2xz());
            BoomBallDifficultyState oDifState = oPlayer.m_oMyTeam.AIDifficultyState.m_oPatyModeDifficultyState.m_oBoomBallDifficultyState;
            // Statement_BoomBall_AboutToExplode writes these two fields when it evaluates. If it
            // has not evaluated, they hold whatever was last stored.
            float fShootCharge = oDifState.m_fShootChargeTime;
            var oShotAnim = oDifState.m_oShotAnim;
            oPlayer.toShoot(fShootCharge, oShotAnim);
        }
    }
}
