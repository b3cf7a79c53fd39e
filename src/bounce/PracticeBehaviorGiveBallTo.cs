/*
 * Practice step that hands the ball to one chosen player, releasing it from its current owner
 * first. It can optionally switch that player to moving with the ball.
 */
using UnityEngine;

namespace bounce
{
	public class PracticeBehaviorGiveBallTo : PracticeBehavior
	{
		[SerializeField]
		[Range(0, 1)]
		private int m_iTeamIndex;

		[SerializeField]
		[Range(0, 2)]
		private int m_iPlayerIndex;

		[SerializeField]
		private bool m_bToMoveBall = true;

		public override void activate()
		{
			PlayerEntity player = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[m_iTeamIndex].m_aoPlayers[m_iPlayerIndex];
			// If the chosen player already owns the ball, nothing happens, and the move-ball
			// switch is skipped as well.
			if(GameUtils.ms_oBall.PlayerOwner == player)
			{
				return;
			}

			GameUtils.ms_oBall.releaseBall();
			GameUtils.ms_oBall.takeBall(player, true);
			if(m_bToMoveBall)
            {
				player.toMoveBall(false);
			}
		}
	}


}
