/*
 * Serializable counters of simulated games, one per season phase. AddSimulatedGame sorts each
 * match into a phase by its game type, using static lists shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace bounce
{
    [Serializable]
    public class PlayerSimulationData
    {
        /// <summary>
        /// Save Data for simulated games
        /// </summary>

        public int m_iRegularPhaseSimulations;
        public int m_iPlayInPhaseSimulations;
        public int m_iPlayOffsPhaseSimulations;

        /// <summary>
        /// These lists are shared and not saved, as only the counters need to persist.
        /// </summary>
        private static List<eSeasonGamesType> m_aoRegularGames = new List<eSeasonGamesType>() { eSeasonGamesType.RegularSeasonGame, eSeasonGamesType.InSeasonTournamentGame, eSeasonGamesType.InSeasonQuarterfinalsGame, eSeasonGamesType.InSeasonSemifinalsGame, eSeasonGamesType.InSeasonFinalsGame };
        private static List<eSeasonGamesType> m_aoPlayInGames = new List<eSeasonGamesType>() { eSeasonGamesType.PlayInTournamentGame, eSeasonGamesType.PlayInTournamentFinalsGame };
        private static List<eSeasonGamesType> m_aoPlayOffsGames = new List<eSeasonGamesType>() { eSeasonGamesType.PlayoffsGame, eSeasonGamesType.PlayoffsFinalsGame };

        /// <summary>
        /// The lists are checked in order: regular, play-in, playoffs. A type in none of them, such
        /// as Empty, increments nothing; a PlayoffsFinalsGame raises only
        /// m_iPlayOffsPhaseSimulations.
        /// </summary>
        public void AddSimulatedGame(SeasonMatch oSeasonMatch)
        {
            //MAIN PHASE
            if (m_aoRegularGames.Contains(oSeasonMatch.m_eSeasonGamesType)) m_iRegularPhaseSimulations++;
            //PLAY IN
            else if (m_aoPlayInGames.Contains(oSeasonMatch.m_eSeasonGamesType)) m_iPlayInPhaseSimulations++;
            //PLAY OFFS
            else if (m_aoPlayOffsGames.Contains(oSeasonMatch.m_eSeasonGamesType)) m_iPlayOffsPhaseSimulations++;
        }
    }
}
