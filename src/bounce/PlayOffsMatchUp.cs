/*
 * Holds one playoff series between two teams and moves the bracket forward once a team reaches the
 * required number of wins. A player data Pair keeps a human flag and a team ID; a scores Pair
 * keeps series wins and accumulated points. SetWinner and SetWinnerByID record one game each. Once
 * a side reaches m_oBestOf / 2 + 1 wins, they call SetBestOfSevenWinner, which either ends the
 * playoffs with notifications and achievements or writes the winner into the next round's bracket
 * in the save data. The remaining methods read the series state.
 */
using UnityEngine;

namespace bounce
{
    [System.Serializable]
    public class PlayOffsMatchUp
    {
        public BasketTeam.eConference m_eConferenceMatchUp;
        public int m_iRound;
        /// <summary>
        /// Stays -1 until the series ends.
        /// </summary>
        public int m_iWinner = -1;
        public int m_iGameIndex;
        public bool m_bIsMatchOver;
        public bool m_bMaxBracketReached = false;
        public Pair<bool, int> m_oPlayerAdata;
        public Pair<bool, int> m_oPlayerBdata;
        public Pair<int, int> m_iTeamAScores;
        public Pair<int, int> m_iTeamBScores;
        /// <summary>
        /// Indexed by games played so far, so it needs an entry for every game the series can
        /// reach.
        /// </summary>
        public bool[] m_aoLocalitySystem;
        public bool m_bAHasAdvantage = false;

        /// <summary>
        /// True when either side's data pair has its human flag set.
        /// </summary>
        public bool IsHumanMatchUp()
        {
            return m_oPlayerAdata.First || m_oPlayerBdata.First;
        }

        /// <summary>
        /// Records one game by side. A best of 7 gives 7 / 2 + 1 = 4 wins needed. Points are added
        /// to both sides whoever wins, and the equality check ends the series on exactly the game
        /// that reaches the target.
        /// </summary>
        public void SetWinner(bool bIsTeamA, int iScoreTeamA, int iScoreTeamB)
        {
            int iNumberOfWins = SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.GetPlayOffsSettings.m_oBestOf / 2;
            iNumberOfWins++;
            if (bIsTeamA)
            {
                m_iTeamAScores.First++;
            }
            else
            {
                m_iTeamBScores.First++;
            }

            m_iTeamAScores.Second += iScoreTeamA;
            m_iTeamBScores.Second += iScoreTeamB;

            if (m_iTeamAScores.First == iNumberOfWins ||
                m_iTeamBScores.First == iNumberOfWins)
            {
                SetBestOfSevenWinner(bIsTeamA);
            }
        }

        /// <summary>
        /// Records one game by team ID, mapping the winner and loser scores onto sides A and B.
        /// </summary>
        public void SetWinnerByID(int iWinnerID, int iScoreWinner, int iScoreLoser)
        {
            int iNumberOfWins = SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.GetPlayOffsSettings.m_oBestOf / 2;
            iNumberOfWins++;

            if (iWinnerID == m_oPlayerAdata.Second)
            {
                m_iTeamAScores.First++;

                m_iTeamAScores.Second += iScoreWinner;
                m_iTeamBScores.Second += iScoreLoser;
            }
            else if (iWinnerID == m_oPlayerBdata.Second)
            {
                m_iTeamBScores.First++;

                m_iTeamBScores.Second += iScoreWinner;
                m_iTeamAScores.Second += iScoreLoser;
            }
            else
            {
                // An unknown ID adds no win or points, but the series-end check below still runs.
                DebugManager.logError("Not player found in a ended playoffs match up", eLogFlags.TALREFEN);
            }

            if (m_iTeamAScores.First == iNumberOfWins  ||
                m_iTeamBScores.First == iNumberOfWins)
            {
                SetBestOfSevenWinner(iWinnerID == m_oPlayerAdata.Second);
            }
        }

        private void SetBestOfSevenWinner(bool bIsTeamA)
        {
            PlayOffsManager oPlayOffsManager = SceneSingleton<PlayOffsManager>.Instance;
            m_bIsMatchOver = true;
            m_iWinner = bIsTeamA ? m_oPlayerAdata.Second : m_oPlayerBdata.Second;
            // In the finals, the tournament winner is set and the playoffs are marked ended, and
            // no bracket advance follows.
            if (oPlayOffsManager.PlayingPlayOffsTournament.m_bFinals)
            {
                oPlayOffsManager.PlayingPlayOffsTournament.SetWinner(bIsTeamA ? m_oPlayerAdata.Second: m_oPlayerBdata.Second);
                oPlayOffsManager.PlayingPlayOffsTournament.m_bHasPlayOffsEnded = true;

                // A human winner gets a PlayOffsWon notification. Achievements fire only when
                // m_iSimulationTimes is 0.
                if ((bIsTeamA && m_oPlayerAdata.First) ||
                           (!bIsTeamA && m_oPlayerBdata.First))
                {
                    oPlayOffsManager.PlayingPlayOffsTournament.m_oPlayOffsNotificationType.Add(ePlayOffsNotificationType.PlayOffsWon);
                    if (oPlayOffsManager.PlayingPlayOffsTournament.m_iSimulationTimes == 0)
                    {
                        StateMachineSingleton<AchievementsManager>.Instance.playOffsModeWon();
                    }
                    // A 4-0 sweep by the human side also unlocks the best-of-7 achievement.
                    if (bIsTeamA && m_oPlayerAdata.First && m_iTeamAScores.First == 4 && m_iTeamBScores.First == 0)
                    {
                        if (oPlayOffsManager.PlayingPlayOffsTournament.m_iSimulationTimes == 0)
                        {
                            StateMachineSingleton<AchievementsManager>.Instance.playOffsBestOf7();
                        }
                    }
                    else if (!bIsTeamA && m_oPlayerBdata.First && m_iTeamBScores.First == 4 && m_iTeamAScores.First == 0)
                    {
                        if (oPlayOffsManager.PlayingPlayOffsTournament.m_iSimulationTimes == 0)
                        {
                            StateMachineSingleton<AchievementsManager>.Instance.playOffsBestOf7();
                        }
                    }

                }
                else if(!m_oPlayerAdata.First && !m_oPlayerBdata.First)
                {
                    // When neither side is human, the notification is PlayOffsLost.
                    oPlayOffsManager.PlayingPlayOffsTournament.m_oPlayOffsNotificationType.Add(ePlayOffsNotificationType.PlayOffsLost);
                }
                else
                {
                    // One side is human and it lost, so the notification is PlayOffsLost.
                    if ((bIsTeamA && !m_oPlayerAdata.First) ||
                          (!bIsTeamA && !m_oPlayerBdata.First))
                    {
                        oPlayOffsManager.PlayingPlayOffsTournament.m_oPlayOffsNotificationType.Add(ePlayOffsNotificationType.PlayOffsLost);
                    }
                }

                return;
            }


            // Finds the winner's position in the current round's bracket so it can be placed in
            // the next one.
            int iRoundState = oPlayOffsManager.PlayingPlayOffsTournament.m_iPlayOffsRoundState;
            int iNextRound = iRoundState + 1;

            int iNextPos = 0;
            int iTeamIndex = 0;
            int[] aoBracketSelection = oPlayOffsManager.PlayingPlayOffsTournament.m_PlayOffsTournamentSaveData[m_eConferenceMatchUp,
                    iRoundState, false];

            iTeamIndex = System.Array.IndexOf(aoBracketSelection, bIsTeamA ? m_oPlayerAdata.Second: m_oPlayerBdata.Second );
          

            // When the next round is the last conference round, the winner fills the finals
            // bracket instead: slot 0 for EASTERN and slot 1 for WESTERN.
            if(iNextRound == SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.GetMaxRoundValue )
            {
                DebugManager.log("max bracket round found, advancing to finals", eLogFlags.TALREFEN);
                oPlayOffsManager.PlayingPlayOffsTournament.m_PlayOffsTournamentSaveData[BasketTeam.eConference.EASTERN,
                    0, true][m_eConferenceMatchUp == BasketTeam.eConference.EASTERN ? 0 : 1] =
                    bIsTeamA ? m_oPlayerAdata.Second : m_oPlayerBdata.Second;
                m_bMaxBracketReached = true;
            }
            else
            {
                // Adjacent positions share one next-round slot, e.g. position 5 moves to slot 2.
                iNextPos = iTeamIndex / 2;
                DebugManager.log("Adcance to next bracket, " + iNextRound, eLogFlags.TALREFEN);
                oPlayOffsManager.PlayingPlayOffsTournament.m_PlayOffsTournamentSaveData[m_eConferenceMatchUp, iNextRound, false][iNextPos] = bIsTeamA ? m_oPlayerAdata.Second : m_oPlayerBdata.Second;
            }
        }

        /// <summary>
        /// Returns 0 when the winner is team A and 1 otherwise. With no winner yet (-1), it returns
        /// 1 unless team A's ID is also -1.
        /// </summary>
        public int GetWinnerIndex()
        {
            if (m_iWinner != m_oPlayerAdata.Second)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Reads the entry for the next game by total games played (a 2-1 series reads index 3) and
        /// flips it when team A lacks advantage.
        /// </summary>
        public bool GetLocalityAdvantage()
        {
            bool bCurrentLocalityAdvantage = m_aoLocalitySystem[m_iTeamAScores.First + m_iTeamBScores.First];

            if(m_bAHasAdvantage )
            {
                return bCurrentLocalityAdvantage;
            }
            else
            {
                return !bCurrentLocalityAdvantage;
            }
        }


        /// <summary>
        /// When the player is found, the out pairs take the player's and the rival's score pairs.
        /// Otherwise both stay new, empty pairs.
        /// </summary>
        public bool IsPlayerInBracket(int iPlayerID, out Pair<int,int> oPlayerRecord, out Pair<int,int> oRivalRecord)
        {
            oPlayerRecord = new Pair<int, int>();
            oRivalRecord = new Pair<int, int>();
            bool bIsPlayerInMatchup = m_oPlayerAdata.Second == iPlayerID || m_oPlayerBdata.Second == iPlayerID;

            bool bIsTeamA = m_oPlayerAdata.Second == iPlayerID;

            if(bIsPlayerInMatchup)
            {
                oRivalRecord = bIsTeamA ? m_iTeamBScores : m_iTeamAScores;
                oPlayerRecord = bIsTeamA ? m_iTeamAScores : m_iTeamBScores;
            }

            return bIsPlayerInMatchup;
        }
    }
}
