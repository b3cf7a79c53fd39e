/*
 * Cycles through up to four top panels with the page left and right menu actions, skipping panels
 * disabled in InitButtons and notifying the receiver of the panel reached. InitButtons must run
 * before update, since it sets the receiver and selects panel 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

namespace bounce
{
	public class TopButtons : SceneSingleton<TopButtons>
	{
		private ITopButtonReceiver m_oReceiver;

		/// <summary>
		/// Flags for panels 0 to 3 (assets, modifiers, colors, extra); panel 0 is never disabled in
		/// this class.
		/// </summary>
		private List<bool> m_aoActive = new List<bool>
		{
			true, false, false, false
		};

		private int m_iCurrentPanelIndex = 0;

		public void update()
		{
			if (m_aoActive.Count > 1)
			{
				int iDirection = 0;

				if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UIPageRight"))
				{
					iDirection = 1;
				}
				else if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UIPageLeft"))
				{
					iDirection = -1;
				}

				if (iDirection != 0)
				{
					if (SceneSingleton<ColorPicker>.Instance.m_bIsOpen)
					{
						SceneSingleton<ColorPicker>.Instance.close();
					}

					// Adding Count keeps the index non-negative, so going left from 0 gives (0 - 1
					// + 4) % 4 = 3.
					int iNewIndex = (m_iCurrentPanelIndex + iDirection + m_aoActive.Count) % m_aoActive.Count;
					// The loop always ends because panel 0 stays active; with only panel 0 active,
					// paging returns to it.
					while (true)
					{
						if (m_aoActive[iNewIndex])
						{
							m_iCurrentPanelIndex = iNewIndex;
							switch(m_iCurrentPanelIndex)
							{
								case 0:
									m_oReceiver.OnAssetsPressed();
									break;

								case 1:
									m_oReceiver.OnModifiersPressed();
									break;

								case 2:
									m_oReceiver.OnColorsPressed();
									break;

								case 3:
									m_oReceiver.OnExtraPressed();
									break;

							}

							AudioHelper.PlayUIMove();
							break;
						}
						else
						{
							iNewIndex = (iNewIndex + iDirection + m_aoActive.Count) % m_aoActive.Count;
						}
					}
				}
			}
		}

		public void InitButtons(bool _bModifiers, bool _bColors, bool _bExtra, ITopButtonReceiver _iReceiver)
		{
			m_aoActive[1] = _bModifiers;
			m_aoActive[2] = _bColors;
			m_aoActive[3] = _bExtra;

			m_oReceiver = _iReceiver;

			m_iCurrentPanelIndex = 0;
			m_oReceiver.OnAssetsPressed();
		}
	}
}
