/*
 * Practice step that sets whether players may grab the ball. It applies to every player in the
 * game manager, or to one player picked by team index and player index.
 */
using UnityEngine;

namespace bounce
{
	public class PracticeAllowGrabBall : PracticeBehavior
	{
		[SerializeField]
		private bool m_bAllowGrabBall;

		[SerializeField]
		private bool m_bCustom;

		[SerializeField]
		private bool m_bEveryone;


		[SerializeField]
		[Range(0, 1)]
		private int m_iTeamIndex;

		[SerializeField]
		[Range(0, 2)]
		private int m_iPlayerindex;

		public override void activate()
		{
			base.activate();
			// m_bEveryone takes priority over m_bCustom. If neither is set, activate changes no
			// player.
			if (m_bEveryone)
			{

				foreach(var player in StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers)
				{
					player.m_bAllowBallGrab = m_bAllowGrabBall;

				}
			}
            else if (m_bCustom)
            {
				StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[m_iTeamIndex].m_aoPlayers[m_iPlayerindex].m_bAllowBallGrab = m_bAllowGrabBall;
			}
		}
	}

}
