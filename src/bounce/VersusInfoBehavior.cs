/*
 * Drives the versus screen. On activate it shows team0's logo on the left and team1's on the
 * right, each with its own scale and offset. On each update it reads input to confirm the match,
 * open team editing, or cycle a team's logo. m_bEditTeamPressed is set in update and read in
 * deactivate. It makes the next activate keep the current avatars instead of resetting them to the
 * selected teams.
 */
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
	public class VersusInfoBehavior : Behavior
	{
		[SerializeField]
		private Image m_oLeftTeamLogo;

		[SerializeField]
		private Image m_oRightTeamLogo;

		private bool m_bEditTeamPressed;

		private BasketMatchSettings m_oSettings;

		/// <summary>
		/// Starts true so the first activation always sets avatars.
		/// </summary>
		private bool m_bSetAvatars = true;

		public override void activate()
		{
			base.activate();
			if (m_bSetAvatars)
			{
				StateMachineSingleton<MenuManager>.Instance.setAvatarsToSelectedTeams();
			}
			m_oSettings = SceneSingleton<GameCommon>.Instance.getMatchSettings();
			m_oRightTeamLogo.sprite = m_oSettings.m_oTeam1.getLogoSprite();
			m_oLeftTeamLogo.sprite = m_oSettings.m_oTeam0.getLogoSprite();
			m_oRightTeamLogo.transform.localScale = m_oSettings.m_oTeam1.getLogo().m_vLogoScale;
			m_oRightTeamLogo.transform.localPosition = m_oSettings.m_oTeam1.getLogo().m_vLogoOffset;
			m_oLeftTeamLogo.transform.localScale = m_oSettings.m_oTeam0.getLogo().m_vLogoScale;
			m_oLeftTeamLogo.transform.localPosition = m_oSettings.m_oTeam0.getLogo().m_vLogoOffset;
		}

		public override void update()
		{
			base.update();
			// Adds the SelectLogo button hint only when it is missing. This is checked every frame
			// and only when a team has more than one unlocked logo.
			if (m_oSettings.m_oTeam0.getUnlockedLogos().Count > 1 || m_oSettings.m_oTeam1.getUnlockedLogos().Count > 1)
			{
				if ((SceneSingleton<MenuNavigation>.Instance.getButtons() & MenuNavigation.Button.SelectLogo) == 0)
				{
					SceneSingleton<MenuNavigation>.Instance.setButtons(SceneSingleton<MenuNavigation>.Instance.getButtons() | MenuNavigation.Button.SelectLogo);
				}
			}
			if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UISubmit"))
			{
				// Limits AvatarTextureController to one per frame before the scene changes. The
				// crowd receives team1 first, then team0.
				AvatarTextureController.m_iMaxPerFrame = 1;
				SceneSingleton<CrowdManager>.Instance.setTeams(m_oSettings.m_oTeam1, m_oSettings.m_oTeam0);
				SceneSingleton<EventManager>.Instance.TriggerEvent("Next");
				// Turns off navigation so no more input is handled after confirming.
				SceneSingleton<MenuNavigation>.Instance.setEnabled(false);
			}
			else if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("action4") || SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UIRandom"))
			{
				m_bEditTeamPressed = true;
				SceneSingleton<EventManager>.Instance.TriggerEvent("EditTeams");
			}
			else if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UIPageLeft"))
			{
				if (m_oSettings != null)
				{
					// Both page buttons step forward by one: left pages team0, right pages team1.
					selectLogoIndex(m_oSettings.m_oTeam0, 1, bLeft: true);
				}
			}
			else if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UIPageRight") && m_oSettings != null)
			{
				selectLogoIndex(m_oSettings.m_oTeam1, 1, bLeft: false);
			}
		}

		private void selectLogoIndex(BasketTeam oTeam, int iDelta, bool bLeft)
		{
			Image oLogoImage = ((!bLeft) ? m_oRightTeamLogo : m_oLeftTeamLogo);
			// Adding Count before the modulo keeps the result non-negative. With 3 logos, index 2
			// and delta 1 gives (2+1+3)%3 = 0, so it wraps. With one logo the index stays the
			// same, so nothing changes.
			int iNewIndex = (oTeam.m_oData.m_iCurrentLogoIndex + iDelta + oTeam.getUnlockedLogos().Count) % oTeam.getUnlockedLogos().Count;
			if (iNewIndex != oTeam.m_oData.m_iCurrentLogoIndex)
			{
				oTeam.m_oData.m_iCurrentLogoIndex = iNewIndex;
				oLogoImage.transform.localScale = oTeam.getLogo().m_vLogoScale;
				oLogoImage.transform.localPosition = oTeam.getLogo().m_vLogoOffset;
				oLogoImage.sprite = oTeam.getLogo().m_oLogo;
				if (!bLeft)
				{
					// Only a change to the right team reloads the court.
					SceneSingleton<CourtManager>.Instance.setTeam(oTeam, _bUnLoad: true);
				}
			}
		}

		public override void deactivate()
		{
			base.deactivate();
			// If this state was left through EditTeams, the next activate keeps the current
			// avatars.
			m_bSetAvatars = !m_bEditTeamPressed;
			m_bEditTeamPressed = false;
		}
	}
}
