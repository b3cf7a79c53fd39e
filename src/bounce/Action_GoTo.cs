/*
 * Rule action that sends the player to a spot and makes them wait there: either the ball's first
 * bounce point or a rebound spot near the attacking hoop.
 */
using UnityEngine;

namespace bounce
{
	[CreateAssetMenu(fileName = "GoTo", menuName = "ScriptableObjects/AI/Actions/GoTo", order = 1)]
	public class Action_GoTo : AIRuleAction
	{
		public override void onStart(AIRulesAgent _oAgent)
		{
			BallEntity ball = GameUtils.ms_oBall;
			PlayerEntity player = _oAgent.m_oPlayer;

			// With no simulated board or hoop hits and no clean shot, the player waits at the
			// first bounce; otherwise the player waits at a rebound position within 2 of the
			// attacking hoop.
			Vector2 destinationPosition = (ball.m_iLastSimulationHitsOnBoardAndHoop == 0 && !ball.m_bCleanShot)
				? getWaitForTargetPosition(ball, player)
				: getWaitReboundPosition(player);

			_oAgent.m_oPlayer.goToAndWait(destinationPosition.toVector3xz());
		}

		static Vector2 getWaitReboundPosition(PlayerEntity _oPlayer)
		{
			return GameUtils.getClosestToAttackingHoopValidPosition(GameUtils.posXZ(_oPlayer), 2f);
		}

        static Vector2 getWaitForTargetPosition(BallEntity _oBall, PlayerEntity _oPlayer)
        {
            // The first bounce point is clamped inside the court, using the player's radius,
            // negated, as the margin.
            return UnityUtils.toVector2xz(
				SceneSingleton<CourtManager>.Instance.clampPositionInsideCourt(Utils.toVector3xz(_oBall.m_vFirstBounce), -_oPlayer.m_oStats.m_fPlayerRadius)
			);
        }
	}
}
