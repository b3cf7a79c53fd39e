/*
 * Tournament setup data holding a season sub-state and two 15-slot team arrays.
 */
using UnityEngine;

namespace bounce
{
    public class PlayOffsInitializationData : ITournamentInitializationStrategyData
    {
        public eSeasonSubState m_eSeasonSubState;
        public int[] westernClassifiedTeam = new int[15];
        public int[] easternClassifiedTeam = new int[15];
    }
}
