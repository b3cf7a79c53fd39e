/*
 * Practice step that sends one chosen player to a fixed point, then makes that player dunk with a
 * chosen dunk and changes to the next sibling state. activate finds the player and passes ToDunk
 * to goTo as its callback. When the flip flag is set, activate and deactivate also overwrite the
 * team's side flag.
 */
using System;
using UnityEngine;

namespace bounce
{
	public class PracticeAlleyOop : PracticeBehavior
	{
		[SerializeField]
		[Range(0, 1)]
		private int m_iTeamIndex;

		[SerializeField]
		[Range( 0, 2 )]
		private int m_iPlayerIndex;

		[SerializeField]
		private Vector3 m_oEndPosition;

		[SerializeField]
		private bool m_bFlipDunkPlayerTeam = false;

		[SerializeField]
		private bool m_bAttackSide = false;

		[SerializeField]
		private int m_iDunkIndex = 2;

		


		private PlayerEntity m_oAlleyPlayer;
		

		public override void activate()
		{
			base.activate();

			m_oAlleyPlayer = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[m_iTeamIndex].m_aoPlayers[m_iPlayerIndex];

			m_oAlleyPlayer.goTo( m_oEndPosition, false, 2, true, false, this.ToDunk );

			var oldSide = m_oAlleyPlayer.m_oMyTeam.m_bLeftOrRightSide;
			if( m_bFlipDunkPlayerTeam )
			{
				m_oAlleyPlayer.m_oMyTeam.m_bLeftOrRightSide = !oldSide;

				// Whatever the earlier value was, the side ends as m_bAttackSide here and as its
				// inverse in deactivate.
				m_oAlleyPlayer.m_oMyTeam.m_bLeftOrRightSide = m_bAttackSide ;					
			}
		}

		private void ToDunk()
		{
			// The dunk index is set before toDunk is called, so toDunk runs with this choice.
			m_oAlleyPlayer.ChooseDunkByIndex( m_iDunkIndex );
			
			m_oAlleyPlayer.toDunk();

			next();
		}

		public override void deactivate()
		{
			base.deactivate();

			var oldSide = m_oAlleyPlayer.m_oMyTeam.m_bLeftOrRightSide;
			if( m_bFlipDunkPlayerTeam )
			{
				m_oAlleyPlayer.m_oMyTeam.m_bLeftOrRightSide = !oldSide;

				m_oAlleyPlayer.m_oMyTeam.m_bLeftOrRightSide = !m_bAttackSide;					
			}
		}

		
	}
}
