/*
 * Marks the pass target only when this player is human-controlled.
 */
namespace bounce
{
	public class ShowPassTarget : PlayerBehavior
	{
		protected override bool isPassTargetMarked()
		{
			return m_oPlayer.isHuman();
		}
	}
}
