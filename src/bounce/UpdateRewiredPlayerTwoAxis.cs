/*
 * For human players, copies the stick from the two named Rewired axes into m_oTarget each update;
 * other players leave it unchanged.
 */
namespace bounce
{
	public class UpdateRewiredPlayerTwoAxis : PlayerBehavior
	{
		public string m_sHorizontal; 
		public string m_sVertical;

		public FENVERIXVector2 m_oTarget;

		public override void update()
		{
			if (m_oPlayer.isHuman())
			{
				m_oTarget.setManually(SceneSingleton<RewiredManager>.Instance.GetStickV2(m_oPlayer.m_iPlayerId, m_sHorizontal, m_sVertical));
			}
		}
	}
}
