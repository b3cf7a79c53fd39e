/*
 * Rule action that turns the player toward the rival goal, stores that direction as the hit
 * direction and move vector, then shoots using the player's difficulty stats.
 */
using UnityEngine;

namespace bounce
{
	[CreateAssetMenu(fileName = "Shot", menuName = "ScriptableObjects/AI/Actions/Shot", order = 1)]
	public class Action_Shot : AIRuleAction
	{
		public override void onStart(AIRulesAgent _agent)
		{
			base.onStart(_agent);

			PlayerEntity player = _agent.m_oPlayer;

			player.m_vSavedHitDirection = Utils.toVector3xz((GameUtils.getRivalGoalPosition(player) - player.m_vPosXZ).normalized);
			player.m_vMoveVector.setManually(UnityUtils.toVector2xz(player.m_vSavedHitDirection));
			player.toShoot(player.DifficultyStats);
		}
	}
}
