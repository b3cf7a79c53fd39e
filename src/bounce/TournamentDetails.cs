using System;

namespace bounce
{
    //Represents the limitations of a tournament type in the tournament builer.
    [Serializable]
    public class TournamentDetails
    {
        //The TOURNAMENT type this TournamentDetails relates to. 
        public Tournament.Type m_eTournamentType;
        //Min possible value for teams/players
        public int m_iMinTeamCount;
        //Max possible value for teams/players
        public int m_iMaxTeamCount;
        //Min possible value for groups
        public int m_iMinGroups;
        //Max possible value for groups
        public int m_iMaxGroups;
    }
}
