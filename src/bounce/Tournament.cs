using System;
using UnityEngine;

namespace bounce
{
    //Represents a basketball tournament.
    [Serializable]
    public class Tournament
    {
        //This value cannot be changes because knocktournament arrays are initialized to this value.
        public const int MAX_KNOCKOUT_TEAMS = 16;

        /// <summary>
        /// Serializable tournament setup edited in the inspector.
        /// </summary>
        public int m_iTournamentUniqueId;
        //Name of the tournament
        public string m_oName;
        //Displayed name of the tournament
        public string DisplayName
        {
            // A missing translation returns null, so the raw name is shown instead.
            get
            {
          string sName = Localization.getTranslation("menus_ui", m_oName);
                return sName ?? m_oName;
            }
        }
        public bool m_bUserCreated;
        //The type of the tournament. Used to determine if the team will use or not default teams.
        public Type m_iType;

        [Header("GROUP PLAY")]
        //The number of groups in the tournament
        public int m_iGroupCount;
        //The number of teams in a single group. Must not be 0.
        public int m_iTeamsPerGroup;
        //If the teams should be randomly distributed in the groups.
        public bool m_bRandomGroups;

        [Header("KNOCKOUT")]
        //The number of teams that will play in the knockout tournament. 
        public int m_iKnockOutTeamCount;

        [Header("PLAYOFFS")]
        public int m_iPlayoffsTeamCount;


        //Array of ids of the teams playing in the tournament.
        public int[] m_aiTeamIds;

        [HideInInspector]
        //Length of the tournament in minutes.
        public int m_iMatchLength = 10;

        [Header("Match Settings")]
        public int m_iDifficulty;
        public BasketMatchSettings.eBallType m_iBallType;


        //The tournament type.
        public enum Type
        {
            /// <summary>
            /// All values are negative.
            /// </summary>
            PLAYOFFS_8 = -1,
            PLAYOFFS_16 = -2,
            PLAYOFFS_32 = -3,
            IN_SEASON = -4,
        }

    }
}
