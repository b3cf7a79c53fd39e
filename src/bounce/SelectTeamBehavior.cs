/*
 * Menu behavior that, on activation, finds the screen's SelectTeamUI and listens for its
 * team-selected event. A chosen team ends it by switching to m_oNextState, or by returning to the
 * previous menu state when none is set.
 */
namespace bounce
{
	public class SelectTeamBehavior : Behavior
	{
		public State m_oNextState;

		private SelectTeamUI m_oSelectTeamUI;

		public override void activate()
		{
			base.activate();
			m_oSelectTeamUI = ((MenuScreenState)m_oState).m_screen.GetComponentInChildren<SelectTeamUI>();

			// Clearing first keeps repeated activations from stacking duplicate handlers.
			m_oSelectTeamUI.m_oTeamSelectedEvent.RemoveAllListeners();
			m_oSelectTeamUI.m_oTeamSelectedEvent.AddListener(onTeamSelected);
		}

		public void onTeamSelected(BasketTeam _oTeam)
		{
			exit();
		}

		private void exit()
		{
			if (m_oNextState != null)
				m_oState.changeState(m_oNextState);
			else
				((MenuScreenState)m_oState).BackToPreviousState();
		}
	}
}
