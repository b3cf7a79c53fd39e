/*
 * Practice step that turns off the OrientToTarget component on one chosen player's idle object
 * while it is active, and turns it back on in deactivate. deactivate relies on activate having set
 * m_oOrientPlayer first.
 */
using UnityEngine;


namespace bounce
{
	public class PracticeAlleyOopBehaviour : PracticeBehavior
	{

		[SerializeField]
		[Range(0, 1)]
		private int m_iTeamIndex;

		[SerializeField]
		[Range(0, 2)]
		private int m_iPlayerIndex;



		private PlayerEntity m_oDunkPlayer;
		private OrientToTarget m_oOrientPlayer;

		public override void activate()
		{
			base.activate();

			m_oDunkPlayer = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[m_iTeamIndex].m_aoPlayers[m_iPlayerIndex];

			m_oOrientPlayer = m_oDunkPlayer.m_oPlayerIdle.GetComponent<OrientToTarget>();

			m_oOrientPlayer.enabled = false;

		}




		public override void deactivate()
		{
			base.deactivate();
			m_oOrientPlayer.enabled = true;

		}
	}


}
