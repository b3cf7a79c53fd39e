/*
 * Base for practice steps. activate caches the shared ball and player 0 of the game manager, and
 * next changes to the state on the next sibling transform.
 */
using UnityEngine;

namespace bounce
{
    public class PracticeBehavior : Behavior
	{
		protected PlayerEntity m_oPlayer;
		
		protected BallEntity m_oBall;

		public override void activate()
		{
			base.activate();
			m_oBall = GameUtils.ms_oBall;
			m_oPlayer = StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers[0];
		}

		protected void next()
		{
            UnityUtils.getNextSibling(this.transform).changeToMe();
		}
	}


}
