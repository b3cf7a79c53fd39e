/*
 * Rule action that, when it starts, switches the agent's player to the behavior picked in
 * m_iBehavior by calling the matching transition method on PlayerEntity.
 */
using UnityEngine;

namespace bounce
{
	[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Actions/Change Behavior", order = 1)]
	public class Action_ChangeBehavior : AIRuleAction
	{
		/// <summary>
		/// Set on the asset; changeBehavior reads it once, when the action starts.
		/// </summary>
		public ePlayerBehavior m_iBehavior;

		public enum ePlayerBehavior
		{
			Idle				= 0,
			Move                = 1,
			MoveBall			= 2,
			GoToBall            = 3,
			CoverShot			= 4,
			PlayerCover         = 5,
			FollowFormation     = 6,
			InterceptPass       = 7,
			Rebound             = 8,
			JumpBlockShot       = 9,
			Dunk                = 10,
			JumpBlockDunk       = 11,
			LoseMarkerWithoutBall = 12,
			GoToJumpBlockShot	= 13
		}

		public override void onStart(AIRulesAgent _agent)
		{
			changeBehavior(_agent.m_oPlayer);
		}

		void changeBehavior(PlayerEntity _oPlayer)
		{
			// Idle and CoverShot have no case, so picking them leaves the player's behavior as it
			// is. Move, MoveBall, PlayerCover and GoToJumpBlockShot pass false to their
			// transitions, and PlayerCover also passes 0.
			switch (m_iBehavior)
			{
				case ePlayerBehavior.Move:
					_oPlayer.toMove(false);
					break;

				case ePlayerBehavior.GoToBall:
					_oPlayer.toGoToBall();
					break;

				case ePlayerBehavior.MoveBall:
					_oPlayer.toMoveBall(false);
					break;

				case ePlayerBehavior.PlayerCover:
					_oPlayer.toCover(0f, false);
					break;

				case ePlayerBehavior.FollowFormation:
					_oPlayer.toFollowFormation();
					break;

				case ePlayerBehavior.InterceptPass:
					_oPlayer.toIntercept();
					break;

				case ePlayerBehavior.Rebound:
					_oPlayer.toRebound();
					break;

				case ePlayerBehavior.JumpBlockShot:
					_oPlayer.toJumpBlockShot();
					break;

				case ePlayerBehavior.JumpBlockDunk:
					_oPlayer.toJumpBlockDunk();
					break;

				case ePlayerBehavior.Dunk:
					_oPlayer.toDunk();
					break;

				case ePlayerBehavior.LoseMarkerWithoutBall:
					_oPlayer.toLoseMarkerWithoutBall();
					break;

				case ePlayerBehavior.GoToJumpBlockShot:
					_oPlayer.toGoToJumpBlockShot(false);
					break;
			}
		}
	}
}
