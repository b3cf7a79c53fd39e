/*
 * Serializable record of one scheduled season game: two team IDs, a game type, flags and final
 * scores. Builder-style setters return the same instance so calls can be chained. The winner and
 * loser queries come purely from comparing the two scores.
 */
using System;
using UnityEngine;

namespace bounce
{
    [Serializable]
    public class SeasonMatch
    {
        public int m_iGameIndex;
        public int m_iTeamAId;
        public int m_iTeamBId;
        public eSeasonGamesType m_eSeasonGamesType;
        public int m_iTeamAScore;
        public int m_iTeamBScore;
        public bool m_bIsInSeasonGame;
        public bool m_bIsQuarterFinalsGame;
        public bool m_bIsSemiFinalGame;
        public bool m_bIsFinalGame;
        public bool m_bIsVictory;

        public bool PlayInMatch() { return m_eSeasonGamesType == eSeasonGamesType.PlayInTournamentGame || m_eSeasonGamesType == eSeasonGamesType.PlayInTournamentFinalsGame; }

        public bool PlayOffsMatch() { return m_eSeasonGamesType == eSeasonGamesType.PlayoffsGame || m_eSeasonGamesType == eSeasonGamesType.PlayoffsFinalsGame; }

        /// <summary>
        /// bIsSpecialGame is stored as m_bIsInSeasonGame, and the game type defaults to Empty;
        /// scores and the quarter, semi and final flags are left as they were.
        /// </summary>
        public void SetUpMatch(int iGameIndex, int iTeamAId, int iTeamBId, bool bIsSpecialGame, eSeasonGamesType eSeasonGamesType = eSeasonGamesType.Empty)
        {
            m_iGameIndex = iGameIndex;
            m_iTeamAId = iTeamAId;
            m_iTeamBId = iTeamBId;
            m_bIsInSeasonGame = bIsSpecialGame;
            m_eSeasonGamesType = eSeasonGamesType;
        }

        public void SetGameResult(int iTeamAScore, int iTeamBScore)
        {
            //Sets the result of the game
            m_iTeamAScore = iTeamAScore;
            m_iTeamBScore = iTeamBScore;
        }

        /// <summary>
        /// Swaps only the two IDs; the scores stay in their A and B slots.
        /// </summary>
        public void SwitchSides()
        {
            int aux = m_iTeamAId;
            int aux2 = m_iTeamBId;
            m_iTeamBId = aux;
            m_iTeamAId = aux2;
        }

        /// <summary>
        /// A tie counts team B as the winner, and GetLoser then returns team A; for example,
        /// 100-100 gives winner B.
        /// </summary>
        public int GetWinner() { return m_iTeamAScore > m_iTeamBScore ? m_iTeamAId : m_iTeamBId; }

        public int GetLoser() { return m_iTeamAScore > m_iTeamBScore ? m_iTeamBId : m_iTeamAId; }

        public void DebugLoser() { Debug.Log(m_iTeamAScore > m_iTeamBScore ? m_iTeamBId : m_iTeamAId); }

        /// <summary>
        /// Any ID that is not team A reads team B's score.
        /// </summary>
        public int GetTeamScore(int iTeamId) { return iTeamId == m_iTeamAId ? m_iTeamAScore : m_iTeamBScore; }

        public int GetOtherTeamScore(int iTeamId) { return iTeamId == m_iTeamAId ? m_iTeamBScore : m_iTeamAScore; }

        public SeasonMatch SetRandomWinner()
        {
            // Range's int overload excludes the upper bound, so each score is 80 to 149.
            m_iTeamAScore = UnityEngine.Random.Range(80, 150);
            m_iTeamBScore = UnityEngine.Random.Range(80, 150);

            // A tie becomes a 10-point team A win; for example, 120-120 turns into 125-115.
            if (m_iTeamAScore == m_iTeamBScore)
            {
                m_iTeamAScore += 5;
                m_iTeamBScore -= 5;
            }

            return this;
        }

        public SeasonMatch SetTeams(int iTeamA, int iTeamB)
        {
            m_iTeamAId = iTeamA;
            m_iTeamBId = iTeamB;
            return this;
        }

        public SeasonMatch AsPlayIn()
        {
            m_eSeasonGamesType = eSeasonGamesType.PlayInTournamentGame;

            return this;
        }

        public SeasonMatch SetWinnerByID(int iTeamID)
        {
            int iRandomA = UnityEngine.Random.Range(80, 150);
            int iRandomB = UnityEngine.Random.Range(80, 150);

            // After this swap iRandomA is never below iRandomB, so the chosen side always gets the
            // larger value plus 5.
            if (iRandomA < iRandomB)
            {
                int aux = iRandomA;
                iRandomA = iRandomB;
                iRandomB = aux;
            }

            // An ID that is not team A falls to the else branch and makes team B the winner; for
            // example, rolls of 95 and 120 give the chosen team 125 and the other 95.
            if (iTeamID == m_iTeamAId)
            {
                if (iRandomA >= iRandomB)
                {
                    m_iTeamAScore = iRandomA + 5;
                    m_iTeamBScore = iRandomB;
                }
            }
            else
            {
                if (iRandomA >= iRandomB)
                {
                    m_iTeamBScore = iRandomA + 5;
                    m_iTeamAScore = iRandomB;
                }
            }

            return this;
        }
    }
}
