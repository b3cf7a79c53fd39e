using System;
using System.Collections.Generic;

namespace bounce
{
    /// <summary>
    /// The menu scene's machine. Its two teams of players ("team1" and "team2") show the avatars
    /// of the menus.
    /// </summary>
    public class MenuManager : StateMachineSingleton<MenuManager>
    {
        [NonSerialized] public List<TeamEntity> m_aoTeams = new List<TeamEntity>();
        [NonSerialized] public List<PlayerEntity> m_aoPlayers = new List<PlayerEntity>();

        public override void Awake()
        {
            base.Awake();
            GameplayManager.initializeTeamsAndPlayers(m_aoTeams, m_aoPlayers);
        }

        /// <summary>
        /// Dresses each team's players as the teams of the current match settings.
        /// </summary>
        public void setAvatarsToSelectedTeams()
        {
            BasketMatchSettings oSettings = SceneSingleton<GameCommon>.Instance.getMatchSettings();
            for (int i = 0; i < m_aoTeams.Count; i++)
            {
                BasketTeam oTeam = oSettings.getTeam(i);
                for (int j = 0; j < m_aoTeams[i].m_aoPlayers.Length; j++) oTeam.setAvatar(j, m_aoTeams[i].m_aoPlayers[j].m_oAvatar);
            }
        }

        public void setAvatar(int _iMenuPlayer, int _iAvatarId)
        {
            m_aoPlayers[_iMenuPlayer].m_oAvatar.SetAvatarData(SceneSingleton<AvatarManager>.Instance.getAvatar(_iAvatarId));
        }
    }
}
