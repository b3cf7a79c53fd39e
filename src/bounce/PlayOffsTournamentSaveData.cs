/*
 * Serializable playoff save state. It holds team ID lists, per-round brackets for each conference
 * and the finals, and the match-ups played in each round. The indexer maps a conference, a round
 * and a finals flag to a bracket's ID array, which PlayOffsMatchUp writes to when moving winners
 * forward. The helpers read results from the last stored match-ups.
 */
using System.Collections.Generic;

namespace bounce
{
    [System.Serializable]
    public class PlayOffsTournamentSaveData
    {
        public MatchSettingsSaveData matchMatchSettingsSaveData = new MatchSettingsSaveData();
        public int m_iPlayerWinner;
        public int m_iMaxRoundState = 0;
        public PlayOffsBracketMatches m_oPlayOffsFinalMatchUp = new PlayOffsBracketMatches();
        public PlayOffsBracketMatches[] m_WesternPlayOffsMatches;
        public PlayOffsBracketMatches[] m_EasternPlayOffsMatches;
        public int[] m_iTeamsIDs = null;
        public int[] m_iWesternTeamIDs = null;
        public int[] m_iEasternTeamIDs = null;
        public int[] m_iWesternHumanPlayingTeamIDs = null;
        public int[] m_iEasternHumanPlayingTeamIDs = null;
        public PlayOffsBracket[] m_oPlayOffsWesternBrackets;
        public PlayOffsBracket[] m_oPlayOffsEasternBrackets;
        public PlayOffsBracket m_oPlayOffsFinalist;

        /// <summary>
        /// Reports the winner of the last match-up in the conference's last round, but only once
        /// that match-up is over. The out values stay -1 otherwise.
        /// </summary>
        public bool TryGet16x16Finals(BasketTeam.eConference eConference, out int iWinnerIndex, out int iWinnerID)
        {
            iWinnerIndex = -1;
            iWinnerID = -1;

            PlayOffsBracketMatches[] oPlayOffsBracketMatches = eConference == BasketTeam.eConference.EASTERN ? m_EasternPlayOffsMatches : m_WesternPlayOffsMatches;
            // A null or empty array, or a null last round, reports no result.
            if (oPlayOffsBracketMatches == null || oPlayOffsBracketMatches.Length == 0 || oPlayOffsBracketMatches[oPlayOffsBracketMatches.Length - 1] == null)
            {
                return false;
            }

            if (oPlayOffsBracketMatches[oPlayOffsBracketMatches.Length - 1].oBracketMatches.Count == 0)
            {
                return false;
            }
            List<PlayOffsMatchUp> oFirstFinalsMatches = oPlayOffsBracketMatches[oPlayOffsBracketMatches.Length - 1].oBracketMatches;
            PlayOffsMatchUp oFirstFinalsMatchUp = oFirstFinalsMatches[oFirstFinalsMatches.Count - 1];
            if (!oFirstFinalsMatchUp.m_bIsMatchOver)
            {
                return false;
            }

            iWinnerIndex = oFirstFinalsMatchUp.GetWinnerIndex();
            iWinnerID = oFirstFinalsMatchUp.m_iWinner;
            return true;
        }

        /// <summary>
        /// Returns the last entry of the finals match-up list, so that list must hold at least one
        /// match-up.
        /// </summary>
        public PlayOffsMatchUp GetFinals()
        {
            var oPlayOffsBracketMatches = m_oPlayOffsFinalMatchUp.oBracketMatches;
            return oPlayOffsBracketMatches[oPlayOffsBracketMatches.Count - 1];
        }
        public PlayOffsBracketMatches[] GetWesternPlayOffsMatches
        {
            get { return m_WesternPlayOffsMatches; }
            set { m_WesternPlayOffsMatches = value; }
        }
        public PlayOffsBracketMatches[] GetEasternPlayOffsMatches
        {
            get { return m_EasternPlayOffsMatches; }
            set { m_EasternPlayOffsMatches = value; }
        }
        /// <summary>
        /// With bIsFinals set, conference and round are ignored and the finalist bracket is used.
        /// The defaults read EASTERN round 0.
        /// </summary>
        public int[] this[BasketTeam.eConference eConference = BasketTeam.eConference.EASTERN,
                int iRound = 0, bool bIsFinals = false]
        {
            get
            {
                if (bIsFinals)
                {
                    return m_oPlayOffsFinalist.Bracket;
                }

                return eConference == BasketTeam.eConference.WESTERN ?
                       m_oPlayOffsWesternBrackets[iRound].Bracket :
                       m_oPlayOffsEasternBrackets[iRound].Bracket;
            }
            set
            {
                if (bIsFinals)
                {
                    m_oPlayOffsFinalist.Bracket = value;
                }
                else
                {
                    if (eConference == BasketTeam.eConference.WESTERN)
                    {
                        m_oPlayOffsWesternBrackets[iRound].Bracket = value;
                    }
                    else
                    {
                        m_oPlayOffsEasternBrackets[iRound].Bracket = value;
                    }
                }
            }
        }

        /// <summary>
        /// Counts only the Western team IDs.
        /// </summary>
        public int GetBracketLength()
        {
            return m_iWesternTeamIDs.Length;
        }
    }
}
