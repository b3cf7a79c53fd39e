/*
 * Timed event that, when played, sets the menu navigation bar to the button flags chosen in the
 * inspector.
 */
using UnityEngine;

namespace bounce
{
	public class SetNavigationButton : TimedEvent
	{
		[EnumFlags]
		public MenuNavigation.Button m_iNavigationButtons;

		public override void play()
		{
			base.play();
			SceneSingleton<MenuNavigation>.Instance.setButtons(m_iNavigationButtons);
		}
	}
}
