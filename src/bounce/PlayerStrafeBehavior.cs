/*
 * Each update aims the body at the held ball, unless the player is sprinting or the ball is
 * inactive or not in hands, in which case it aims forward. It also tells the animator whether this
 * player is defending. Defense is set only for the teammate nearest to a rival ball owner.
 */
using UnityEngine;

namespace bounce
{
	public class PlayerStrafeBehavior : PlayerBehavior
	{
		private OrientToTarget m_oOrient;
		
		/*--------------------------------------------------------------------------------------------
		Method:   initialize/0
		--------------------------------------------------------------------------------------------*/
		protected override void initialize()
		{
			base.initialize();
			m_oOrient = GetComponent<OrientToTarget>();
		}

		/*--------------------------------------------------------------------------------------------
		Method:   update/0
		--------------------------------------------------------------------------------------------*/
		public override void update()
		{
			base.update();

			// OrientToTarget is optional; without it, only the defense flag is updated.
			if (m_oOrient != null)
			{
				bool sprinting = m_oPlayer.isSprinting();
				m_oOrient.BodyTarget = !sprinting && m_oBall.gameObject.activeSelf && m_oBall.isInHands()
					? OrientToTarget.eTarget.IN_HAND_BALL
					: OrientToTarget.eTarget.FORWARD;
			}

			// Update defense var
			bool bDefense = m_oBall.PlayerOwner != null && m_oBall.PlayerOwner.m_oMyTeam != m_oPlayer.m_oMyTeam;
			// The nearest-teammate test means at most one player per team plays the defense pose.
			if (bDefense)
				bDefense = (m_oPlayer.m_oMyTeam.getNearestPlayerToPosition(m_oBall.PlayerOwner.transform.position) == m_oPlayer);
			m_oPlayer.m_oUpdateAnimationVariables.setDefense(bDefense);
		}
	}
}
