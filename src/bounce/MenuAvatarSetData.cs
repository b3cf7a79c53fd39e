/*
 * Applies a group of MenuAvatarData setups while this menu state runs. The m_aoData list is
 * applied once, on the first update after each activate, and the m_aoDataExit list on deactivate.
 * Entries run in list order, so a later entry for the same player wins.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
	public class MenuAvatarSetData : Behavior
	{
		[SerializeField]
		private List<MenuAvatarData> m_aoData = new List<MenuAvatarData>();

		[SerializeField]
		private List<MenuAvatarData> m_aoDataExit = new List<MenuAvatarData>();

		private bool m_bDone;

		public override void activate()
		{
			base.activate();
			// Clearing the flag lets every new activation apply m_aoData again.
			m_bDone = false;
		}

		public override void update()
		{
			base.update();
			if (!m_bDone)
			{
				m_bDone = true;
				setData();
			}
		}

		private void setData()
		{
			for (int i = 0; i < m_aoData.Count; i++)
			{
				m_aoData[i].setData();
			}
		}

		public override void deactivate()
		{
			base.deactivate();
			for (int i = 0; i < m_aoDataExit.Count; i++)
			{
				m_aoDataExit[i].setData();
			}
		}
	}
}
