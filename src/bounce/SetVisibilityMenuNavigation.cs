/*
 * Timed event that, when played, enables or disables the scene's menu navigation according to
 * m_bActive.
 */
using UnityEngine;

namespace bounce
{
	public class SetVisibilityMenuNavigation : TimedEvent
	{
		public bool m_bActive = true;

		public override void play()
		{
			base.play();

			SceneSingleton<MenuNavigation>.Instance?.setEnabled( m_bActive );
		}
	}
}
