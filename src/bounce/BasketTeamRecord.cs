/*
 * Serializable win and loss record for one team: overall and in-season tallies, conference and
 * division, strength values and a current streak.
 */
using System;
using UnityEngine;

namespace bounce
{
    [Serializable]
    public class BasketTeamRecord
    {
        public int m_fWinRate;
        public int m_iPlayingTeamID;
        public bool m_bOwnsAVictory;
        public bool m_bOwnsADefeat;
        public int m_iVictoriesInSeason;
        public int m_iLosesInSeason;
        public int m_iInSeasonGamesCount;
        public int m_iLoses;
        public int m_iVictories;
        public bool m_bIsInverted;
        public int m_iTeamStrenght;
        public int m_iStrenghtLoop;
        public BasketTeam.eConference eConference;
        public eDivision eDivision;
        public int m_iStreak;
        public int SimulationTimes;
        /// <summary>
        /// Property alias over the public SimulationTimes field, so both names read and write the
        /// same value.
        /// </summary>
        public int m_iSimulationTimes {get => SimulationTimes; set => SimulationTimes = value;}

        /// <summary>
        /// Bumps the streak and the overall victories; the in-season counters are not touched here.
        /// </summary>
        public void AddVictory()
        {
            //Add the result of the game
            m_iStreak++;
            m_iVictories++;
        }

        /// <summary>
        /// A loss resets the streak to zero.
        /// </summary>
        public void AddDefeat()
        {
            m_iLoses++;
            m_iStreak = 0;
        }
    }
}
