/*
 * Holds the running state of a playoffs tournament, with the persisted parts kept in
 * m_PlayOffsTournamentSaveData and exposed through the properties here. SetPlayOffsType must run
 * first: it sizes the per-conference bracket arrays and per-round match lists that AddMatchUp
 * fills and GetMatchUps reads. m_iPlayOffsRoundState is the current round used by the
 * next-match-up queries. m_bFinals switches AddMatchUp and GetMatchUps over to the single final
 * match-up list. GetLocalityAdvantage decides home advantage from each team's summed score
 * difference in its conference's matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace bounce
{
    [Serializable]
    public class PlayOffsTournament
    {
        public PlayOffsTournamentSaveData m_PlayOffsTournamentSaveData = new PlayOffsTournamentSaveData();

        public int m_iPlayingTeamID = -2;

        public int m_iSimulationTimes;
        public int m_iPlayingGameIndex = 1;
        public int m_iPlayOffsRoundState;
        public bool m_bFinals = false;
        public bool m_bHasPlayOffsEnded;

        public ePlayOffsTournamentState m_ePlayOffsState;
        public ePlayOffsType m_ePlayOffsType = ePlayOffsType.PlayOffs8;
        public MatchSettingsSaveData m_oMatchSettingsSaveData = new MatchSettingsSaveData();

        private PlayOffsMatchUp m_oPlayingMatchUp;

        public BasketTeam.eConference m_ePlayingConference;
        public List<ePlayOffsNotificationType> m_oPlayOffsNotificationType = new List<ePlayOffsNotificationType>();

        public PlayOffsMatchUp PlayingMatchUp
        {
            get => m_oPlayingMatchUp;

            set => m_oPlayingMatchUp = value;
        }

        /// <summary>
        /// Maps PlayOffs8, PlayOffs16 and PlayOffs32 to 4, 8 and 16; any other type throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int GetBracketLenght()
        {
            int iBracketLenght;

            switch (m_ePlayOffsType)
            {
                case ePlayOffsType.PlayOffs8:
                    iBracketLenght = 4;
                    break;
                case ePlayOffsType.PlayOffs16:
                    iBracketLenght = 8;
                    break;
                case ePlayOffsType.PlayOffs32:
                    iBracketLenght = 16;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }


            return iBracketLenght;
        }

        public int[] PlayingTeamIds
        {
            get => m_PlayOffsTournamentSaveData.m_iTeamsIDs;
            set => m_PlayOffsTournamentSaveData.m_iTeamsIDs = value;
        }

        public int[] EasternPlayingTeamIds
        {
            get => m_PlayOffsTournamentSaveData.m_iEasternTeamIDs;
            set => m_PlayOffsTournamentSaveData.m_iEasternTeamIDs = value;
        }

        public int[] WesternPlayingTeamIds
        {
            get => m_PlayOffsTournamentSaveData.m_iWesternTeamIDs;
            set => m_PlayOffsTournamentSaveData.m_iWesternTeamIDs = value;
        }

        public int[] WesternHumanTeams
        {
            get => m_PlayOffsTournamentSaveData.m_iWesternHumanPlayingTeamIDs;
            set => m_PlayOffsTournamentSaveData.m_iWesternHumanPlayingTeamIDs = value;
        }

        public int[] EasternHumanTeams
        {
            get => m_PlayOffsTournamentSaveData.m_iEasternHumanPlayingTeamIDs;
            set => m_PlayOffsTournamentSaveData.m_iEasternHumanPlayingTeamIDs = value;
        }

        public void SetPlayingTeamIDs(int[] iTeamIDs)
        {
            m_PlayOffsTournamentSaveData.m_iTeamsIDs = iTeamIDs;
        }

        /// <summary>
        /// oPlayOffsValues.First is the number of rounds per conference and also becomes
        /// m_iMaxRoundState. Second is the first round's bracket size, halved with integer division
        /// for each later round. With First 3 and Second 8, each conference gets brackets of 8, 4
        /// and 2 slots and three empty match lists. Calling this again replaces all earlier
        /// brackets and match lists.
        /// </summary>
        public void SetPlayOffsType(Pair<int, int> oPlayOffsValues, ePlayOffsType oPlayOffsType)
        {
            m_ePlayOffsType = oPlayOffsType;

            m_PlayOffsTournamentSaveData.m_oPlayOffsWesternBrackets = new PlayOffsBracket[oPlayOffsValues.First];
            m_PlayOffsTournamentSaveData.m_oPlayOffsEasternBrackets = new PlayOffsBracket[oPlayOffsValues.First];
            m_PlayOffsTournamentSaveData.m_iMaxRoundState = oPlayOffsValues.First;

            m_PlayOffsTournamentSaveData.m_EasternPlayOffsMatches = new PlayOffsBracketMatches[oPlayOffsValues.First];
            m_PlayOffsTournamentSaveData.m_WesternPlayOffsMatches = new PlayOffsBracketMatches[oPlayOffsValues.First];

            for (int i = 0; i < m_PlayOffsTournamentSaveData.m_EasternPlayOffsMatches.Length; i++)
            {
                m_PlayOffsTournamentSaveData.m_EasternPlayOffsMatches[i] = new PlayOffsBracketMatches();
            }

            for (int i = 0; i < m_PlayOffsTournamentSaveData.m_WesternPlayOffsMatches.Length; i++)
            {
                m_PlayOffsTournamentSaveData.m_WesternPlayOffsMatches[i] = new PlayOffsBracketMatches();
            }


            int iReductionValue = oPlayOffsValues.Second;

            for (int i = 0; i < m_PlayOffsTournamentSaveData.m_oPlayOffsWesternBrackets.Length; i++)
            {
                m_PlayOffsTournamentSaveData.m_oPlayOffsWesternBrackets[i] = new PlayOffsBracket
                    {Bracket = new int[iReductionValue]};
                iReductionValue = iReductionValue / 2;
            }

            iReductionValue = oPlayOffsValues.Second;
            for (int i = 0; i < m_PlayOffsTournamentSaveData.m_oPlayOffsEasternBrackets.Length; i++)
            {
                m_PlayOffsTournamentSaveData.m_oPlayOffsEasternBrackets[i] = new PlayOffsBracket
                    {Bracket = new int[iReductionValue]};
                iReductionValue = iReductionValue / 2;
            }


            // The finalist bracket always has two slots, whatever the playoffs type.
            m_PlayOffsTournamentSaveData.m_oPlayOffsFinalist = new PlayOffsBracket
                {Bracket = new int[2]};
        }


        /// <summary>
        /// When m_bFinals is set, the match-up goes to the final list and iRound and eConference
        /// are ignored. Otherwise iRound must be below the round count given to SetPlayOffsType.
        /// </summary>
        public void AddMatchUp(PlayOffsMatchUp oMatchUp, int iRound, BasketTeam.eConference eConference = BasketTeam.eConference.WESTERN)
        {
            if (m_bFinals)
            {
                m_PlayOffsTournamentSaveData.m_oPlayOffsFinalMatchUp.oBracketMatches.Add(oMatchUp);
                return;
            }

            if (eConference == BasketTeam.eConference.WESTERN)
            {
                m_PlayOffsTournamentSaveData.m_WesternPlayOffsMatches[iRound].oBracketMatches.Add(oMatchUp);
                return;
            }

            m_PlayOffsTournamentSaveData.m_EasternPlayOffsMatches[iRound].oBracketMatches.Add(oMatchUp);
        }

        /// <summary>
        /// In the finals, the stored final list itself is returned, so adding to it changes the
        /// saved state. Otherwise a new list is returned, holding the round's western match-ups
        /// followed by its eastern ones.
        /// </summary>
        public List<PlayOffsMatchUp> GetMatchUps(int iRound)
        {
            if (m_bFinals)
            {
                return m_PlayOffsTournamentSaveData.m_oPlayOffsFinalMatchUp.oBracketMatches;
            }

            return m_PlayOffsTournamentSaveData.m_WesternPlayOffsMatches[iRound].oBracketMatches
                .Concat(m_PlayOffsTournamentSaveData.m_EasternPlayOffsMatches[iRound].oBracketMatches).ToList();
        }

        /// <summary>
        /// This ignores m_bFinals and keeps the unfinished match-ups of iRound for which
        /// IsHumanMatchUp returns false.
        /// </summary>
        public List<PlayOffsMatchUp> GetNextHumanMatchUps(int iRound)
        {
            return m_PlayOffsTournamentSaveData.m_WesternPlayOffsMatches[iRound].oBracketMatches
                .Concat(m_PlayOffsTournamentSaveData.m_EasternPlayOffsMatches[iRound].oBracketMatches).ToList()
                .Where(match => match.m_iRound == iRound && !match.m_bIsMatchOver && !match.IsHumanMatchUp()).ToList();
        }


        public int GetMaxRoundValue =>
            m_PlayOffsTournamentSaveData.m_iMaxRoundState;

        /// <summary>
        /// Both values are shown one-based: round 0 with m_iMaxRoundState 3 reads "1 / 4".
        /// </summary>
        public string GetStateString()
        {
            return (m_iPlayOffsRoundState + 1) + " / " + (m_PlayOffsTournamentSaveData.m_iMaxRoundState + 1);
        }

        public MatchSettingsSaveData GetPlayOffsSettings
        {
            get => m_PlayOffsTournamentSaveData.matchMatchSettingsSaveData;
            set => m_PlayOffsTournamentSaveData.matchMatchSettingsSaveData = value;
        }

        /// <summary>
        /// Returns null when the current round has no human match-up left unfinished.
        /// </summary>
        public PlayOffsMatchUp GetNextHumanMatchUp()
        {
            return GetMatchUps(m_iPlayOffsRoundState).FirstOrDefault(match => match.m_iRound == m_iPlayOffsRoundState && match.IsHumanMatchUp() && !match.m_bIsMatchOver);
        }

        public List<PlayOffsMatchUp> GetNextHumanMatchUps()
        {
            return GetMatchUps(m_iPlayOffsRoundState).Where(match => match.m_iRound == m_iPlayOffsRoundState && match.IsHumanMatchUp() && !match.m_bIsMatchOver).ToList();
        }

        /// <summary>
        /// Same filter as GetNextHumanMatchUps, further limited to match-ups of the given
        /// conference.
        /// </summary>
        public List<PlayOffsMatchUp> GetNextHumanMatchUpsByConference(BasketTeam.eConference eConference)
        {
            return GetMatchUps(m_iPlayOffsRoundState).Where(match => match.m_iRound == m_iPlayOffsRoundState && match.IsHumanMatchUp() && !match.m_bIsMatchOver && match.m_eConferenceMatchUp == eConference).ToList();
        }

        public void SetWinner(int iTeamID)
        {
            m_PlayOffsTournamentSaveData.m_iPlayerWinner = iTeamID;
        }

        /// <summary>
        /// Returns true when team A has the larger score difference. Equal differences are settled
        /// by Random.Range(0, 2), whose integer upper bound is exclusive, giving even odds. With A
        /// at +12 and B at +5, the result is true.
        /// </summary>
        public bool GetLocalityAdvantage(int iPlayerAID, int iPlayerBID)
        {
            int iScoreDiffA = GetTeamScoreDifference(iPlayerAID);
            int iScoreDiffB = GetTeamScoreDifference(iPlayerBID);

            if (iScoreDiffA == iScoreDiffB)
            {
                bool bTieBreaker = UnityEngine.Random.Range(0, 2) == 1;
                return bTieBreaker;
            }

            return iScoreDiffA > iScoreDiffB;
        }

        /// <summary>
        /// Reads only the matches of the team's own conference, so the final match-up list is not
        /// counted. In each round, the first match-up containing the team adds the First value of
        /// both returned pairs to separate totals, and the break ends the search for that round.
        /// Rounds of 110 against 100 and 95 against 99 give 205 - 199 = 6.
        /// </summary>
        private int GetTeamScoreDifference(int iTeamID)
        {
            BasketTeam oTeam = SceneSingleton<BasketTeamManager>.Instance.getTeam(iTeamID);

            PlayOffsBracketMatches[] aoPlayOffBrackets =
                oTeam.m_eConference == BasketTeam.eConference.EASTERN ?
                    m_PlayOffsTournamentSaveData.m_EasternPlayOffsMatches :
                    m_PlayOffsTournamentSaveData.m_WesternPlayOffsMatches;

            int iScoreA = 0, iScoreB = 0;

            for (int i = 0; i < aoPlayOffBrackets.Length; i++)
            {
                List<PlayOffsMatchUp> aoMatchUps = aoPlayOffBrackets[i].oBracketMatches;

                for (int j = 0; j < aoMatchUps.Count; j++)
                {
                    PlayOffsMatchUp oMatch = aoMatchUps[j];

                    if (oMatch.IsPlayerInBracket(iTeamID, out Pair<int, int> oScorePlayerA, out Pair<int, int> oScorePlayerB))
                    {
                        iScoreA += oScorePlayerA.First;
                        iScoreB += oScorePlayerB.First;
                        break;
                    }
                }
            }

            return iScoreA - iScoreB;
        }
    }
}
