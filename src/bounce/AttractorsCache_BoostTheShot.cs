/*
 * Keeps the boost star attractor chosen for each player of each team, indexed by team index and
 * index in team. computeBestAttractors first gathers the attractions of a whole team. It then
 * gives each player the strongest attractor that no later player in that team wants as much or
 * more. The previous choice is passed back to the manager, so a star that is still visible scores
 * infinitely high for the player who held it. The constructor runs one pass with every slot still
 * null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    public class AttractorsCache_BoostTheShot
    {
        private readonly Attractor_BoostTheShot[][] m_aoAttractorsCache;
        private readonly List<TeamEntity> m_aoTeams;
        private readonly AttractorManager<Attractor_BoostTheShot> m_oAttractorManager;

        public Attractor_BoostTheShot this[int _iTeamIndex, int _iPlayerIndex] => m_aoAttractorsCache[_iTeamIndex][_iPlayerIndex];

        public AttractorsCache_BoostTheShot(List<TeamEntity> _aoTeams, AttractorManager<Attractor_BoostTheShot> oAttractorManager)
        {
            // Rows are placed by each team's m_iTeamIndex, so those indices must lie between zero
            // and the team count minus one.
            m_aoAttractorsCache = new Attractor_BoostTheShot[_aoTeams.Count][];
            foreach (TeamEntity oTeam in _aoTeams)
                m_aoAttractorsCache[oTeam.m_iTeamIndex] = new Attractor_BoostTheShot[oTeam.m_aoPlayers.Length];
            m_aoTeams = _aoTeams;
            m_oAttractorManager = oAttractorManager;
            computeBestAttractors();
        }

        public void computeBestAttractors()
        {
            foreach (TeamEntity oTeam in m_aoTeams)
            {
                PlayerEntity[] aoPlayers = oTeam.m_aoPlayers;
                List<AttractorManager<Attractor_BoostTheShot>.Attraction>[] aoTeamAttractions = new List<AttractorManager<Attractor_BoostTheShot>.Attraction>[aoPlayers.Length];

                int iTeamIndex = oTeam.m_iTeamIndex;
                foreach (PlayerEntity oPlayer in aoPlayers)
                {
                    int iPlayerIndex = oPlayer.m_iIndexInTeam;
                    Attractor_BoostTheShot oPreviousAttractor = m_aoAttractorsCache[iTeamIndex][iPlayerIndex];
                    aoTeamAttractions[iPlayerIndex] = m_oAttractorManager.getAttractions(oPlayer, oPreviousAttractor);
                }

                // Assignment waits until every player's list is built, because each choice
                // compares against the lists of later players.
                for (int iPlayerIndex = 0; iPlayerIndex < aoPlayers.Length; iPlayerIndex++)
                    m_aoAttractorsCache[iTeamIndex][iPlayerIndex] = getBestAttractionForPlayer(aoPlayers, iPlayerIndex, aoTeamAttractions)?.m_oAttractor;
            }
        }

        private static AttractorManager<Attractor_BoostTheShot>.Attraction getBestAttractionForPlayer(ReadOnlySpan<PlayerEntity> _aoPlayers, int _iPlayerIndex, ReadOnlySpan<List<AttractorManager<Attractor_BoostTheShot>.Attraction>> _aoTeamAttractions)
        {
            AttractorManager<Attractor_BoostTheShot>.Attraction oBestAttraction = null;
            List<AttractorManager<Attractor_BoostTheShot>.Attraction> aoAttractions = _aoTeamAttractions[_iPlayerIndex];
            for (int iPlayerAttractionIndex = 0; iPlayerAttractionIndex < aoAttractions.Count; iPlayerAttractionIndex++)
            {
                float fAttraction = aoAttractions[iPlayerAttractionIndex].m_fAttraction;
                // A candidate must beat the best so far, which starts at zero, so an attractor
                // scoring zero is never picked and the slot becomes null. Example: for star A,
                // player 0 scores 0.6 and player 1 scores 0.8. Player 0 skips A because player 1
                // is more attracted, and player 1 may take it.
                if ((oBestAttraction?.m_fAttraction ?? 0f) < fAttraction
                        && IsAnyPlayerMoreAttracted(_aoPlayers.Slice(_iPlayerIndex + 1), fAttraction, iPlayerAttractionIndex, _aoTeamAttractions.Slice(_iPlayerIndex + 1)) == false)
                    oBestAttraction = aoAttractions[iPlayerAttractionIndex];
            }

            return oBestAttraction;
        }

        private static bool IsAnyPlayerMoreAttracted(ReadOnlySpan<PlayerEntity> _aoPlayers, float _fAttraction, int _iAttractionIndex, ReadOnlySpan<List<AttractorManager<Attractor_BoostTheShot>.Attraction>> _aoTeamAttractions)
        {
            bool bIsAnyPlayerMoreAttracted = false;
            // Only players after the one being assigned are checked, and a tie counts as more
            // attracted, so an earlier player gives way to a later one on equal scores. The same
            // attractor index is valid in every list because the manager builds each list in
            // insertion order.
            for (int iPlayerIndex = 0; !bIsAnyPlayerMoreAttracted && iPlayerIndex < _aoPlayers.Length; iPlayerIndex++)
                bIsAnyPlayerMoreAttracted = _aoTeamAttractions[iPlayerIndex][_iAttractionIndex].m_fAttraction >= _fAttraction;
            return bIsAnyPlayerMoreAttracted;
        }
    }
}
