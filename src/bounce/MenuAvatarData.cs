/*
 * Places one of the menu's player entities at this object's position and rotation and sets up how
 * it looks, using the flags set in the inspector. setData does all the work: it picks the player
 * by index, then either shows it (optionally as the favorite team's mascot, with blink, awards
 * ball, shadow and animation) or moves it aside and hides its ball. The trail setting is applied
 * in both cases, and MenuAvatarSetData calls setData in list order.
 */
using UnityEngine;

namespace bounce
{
	public class MenuAvatarData : MonoBehaviour
	{
		[SerializeField]
		private bool m_bActivate = true;

		/// <summary>
		/// Index into MenuManager.m_aoPlayers. Range only shapes the inspector slider; an index
		/// past the array still throws.
		/// </summary>
		[SerializeField]
		[Range(0f, 5f)]
		private int m_iPlayerIndex;

		[SerializeField]
		private bool m_bMascot;

		[SerializeField]
		private string m_sAnim = "";

		[SerializeField]
		private bool m_bTrail;

		[SerializeField]
		private bool m_bTrailShow;

		/// <summary>
		/// The awards ball and its fake shadow show only when both m_bBall and m_bTakeBall are
		/// true.
		/// </summary>
		[SerializeField]
		private bool m_bBall;

		[SerializeField]
		private bool m_bTakeBall;

		[SerializeField]
		private bool m_bFacialAnim;

		private PlayerEntity m_oPlayer;

		public void setData()
		{
			m_oPlayer = StateMachineSingleton<MenuManager>.Instance.m_aoPlayers[m_iPlayerIndex];
			if (m_bActivate)
			{
				if (m_bMascot)
				{
					// Takes the first mascot or superfan avatar for the favorite team, ignoring
					// unlocks; [0] throws if the filtered list is empty.
					AvatarData avatarData = SceneSingleton<AvatarManager>.Instance.getAvatars(eAvatarFilter.MASCOTS | eAvatarFilter.SUPERFANS, SaveManager.saveData.m_iFavoriteTeam, _bIgnoreUnlocks: true)[0];
					m_oPlayer.m_oAvatar.SetAvatarData(avatarData, true, false, true);
					m_oPlayer.m_oAvatar.SetTeamData(SceneSingleton<BasketTeamManager>.Instance.getTeam(SaveManager.saveData.m_iFavoriteTeam).m_aoJerseys[0].m_oTexture);
					m_oPlayer.initialize();
					// Mascots never blink; other avatars blink according to m_bFacialAnim.
					m_oPlayer.blink(_bValue: false);
					// Both crowd sides get the favorite team.
					SceneSingleton<CrowdManager>.Instance.setTeams(SceneSingleton<BasketTeamManager>.Instance.getTeam(SaveManager.saveData.m_iFavoriteTeam), SceneSingleton<BasketTeamManager>.Instance.getTeam(SaveManager.saveData.m_iFavoriteTeam));
				}
				else
				{
					m_oPlayer.blink(m_bFacialAnim);
				}
				m_oPlayer.transform.position = base.transform.position;
				m_oPlayer.transform.rotation = base.transform.rotation;
				// The ball key uses the absolute team value, so a favorite team of -3 gives
				// "BALL_TEAM_3".
				m_oPlayer.m_oPlayerVisual.showAwardsBall(m_bBall && m_bTakeBall, LayerManager.ms_iLayerBall, $"BALL_TEAM_{Mathf.Abs(SaveManager.saveData.m_iFavoriteTeam)}");
				SceneSingleton<InGameUI>.Instance.showFakeShadow(m_bBall && m_bTakeBall, m_oPlayer.m_oPlayerVisual.m_oBallForAwards.transform);
				// An empty name leaves the animator's current state playing.
				if (!Utils.isNullOrEmpty(m_sAnim))
				{
					m_oPlayer.m_oAnimator.Play(m_sAnim);
				}
			}
			else
			{
				// An inactive avatar is moved to (100, 0, 0) instead of being disabled.
				m_oPlayer.transform.position = Vector3.right * 100f;
				m_oPlayer.m_oPlayerVisual.showAwardsBall(false, true, "");
			}
			// Runs whether or not the avatar is active, so the trail can be set on a hidden player
			// too.
			if (m_bTrail)
			{
				m_oPlayer.showTrailMenu(m_bTrailShow);
			}
		}
	}
}
