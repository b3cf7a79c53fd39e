/*
 * Practice step that gives the ball to one chosen player, faces them toward the hoop and walks
 * them to a set court point with AI forbidden. It changes to a given state once they are close
 * enough. deactivate allows AI again.
 */
using UnityEngine;

namespace bounce
{
	public class PracticeBehaviorWaitPlayerMovement : PracticeBehavior
	{
		[SerializeField]
		[Range(0, 1)]
		private int m_iTeamIndex;

		[SerializeField]
		[Range(0, 2)]
		private int m_iPlayerIndex;

		[SerializeField]
		private State m_oOnDestinationReachState;

		[SerializeField]
		private Vector2 m_v3PositionToReach;
		
		private PlayerEntity m_oPlayerToMove;
		
		public override void activate()
		{
			base.activate();

			// This stops player 0 from the base class, not the player who is about to move.
			m_oPlayer.m_vVelocity = Vector2.zero;
			
			m_oPlayerToMove = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[m_iTeamIndex].m_aoPlayers[m_iPlayerIndex];

			m_oBall.executeShot( null, false, true );
			GameUtils.ms_oBall.takeBall(m_oPlayerToMove, true);
            m_oPlayerToMove.setWantedForward( SceneSingleton<CourtManager>.Instance.getHoopTransform(false).position.toYAt(0), true );

			m_oPlayerToMove.goTo( Utils.toVector3xz( m_v3PositionToReach ), false, 2, true, false, null );
			m_oPlayerToMove.forbidMechanics( eMechanics.AI );
		}

		public override void deactivate()
		{
			base.deactivate();
			m_oPlayerToMove.allowMechanics( eMechanics.AI );
		}

		public override void update()
		{
			
			// The squared distance is compared with 0.1, so the player must be within about 0.316
			// units on XZ. For example, 0.3 units away gives 0.09 and passes.
			if (GameUtils.posXZ(m_oPlayerToMove).sqrDistance(m_v3PositionToReach) <= 0.1f)
			{
				m_oPlayerToMove.stop(false);
				m_oOnDestinationReachState.changeToMe();
			}
			
		}
	}


}
