/*
 * AI action that turns the player toward the rival goal and shoots. The charge time and shot
 * animation come from the team's live-ball difficulty state, which the live-ball "about to
 * explode" statement fills, so that statement must have been evaluated before this action starts.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "LiveBall_ShotWithTime", menuName = "ScriptableObjects/AI/Actions/Party Mode/Live Ball/Shot With Live Ball Time", order = 1)]
    public class Action_LiveBall_ShootWithTime : AIRuleAction
    {
        public override void onStart(AIRulesAgent _agent)
        {
            base.onStart(_agent);

            PlayerEntity oPlayer = _agent.m_oPlayer;
            // reset the direction
            oPlayer.m_vSavedHitDirection = Utils.toVector3xz((GameUtils.getRivalGoalPosition(oPlayer) - oPlayer.m_vPosXZ).normalized);
            oPlayer.m_vMoveVector.setManually(UnityUtils.toVector2xz(oPlayer.m_vSavedHitDirection));


            // The values are read as last written by the statement; this action does not recompute
            // them for the new facing.
            LiveBallDifficultyState oDifficultyState = oPlayer.m_oMyTeam.AIDifficultyState.m_oPatyModeDifficultyState.m_oLiveBallDifficultyState;
            float fShootChargeTime = oDifficultyState.m_fShootChargeTime;
            PlayerShoot.ShotAnim oShotAnim = oDifficultyState.m_oShotAnim;
            // shoot with charging and animation time
            oPlayer.toShoot(fShootChargeTime, oShotAnim);
        }
    }
}
