/*
 * Simulates the CPU side of the in-season tournament. It builds the knockout brackets, picks
 * random winners for matches, and updates the affected team records. CreateInSeasonCPUTournament
 * must run first: it fills the round-1 or round-2 brackets, tags one upcoming regular-season match
 * as InSeasonCPU and stores the CPU round in the save data. SimulateCPUInSeason later reads that
 * round number, resolves the pending matches, builds the next round and passes winners and losers
 * to CalculateOwedGames. FixGlobalComputeGames then adjusts each record and the tournament's
 * owed-victory and owed-defeat counters using a per-strength draw table, with all shared state
 * held on the playing SeasonTournament reached through the SeasonManager singleton.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "InSeasonCPU", menuName = "ScriptableObjects/InSeasonCPU", order = 0)]
    public class InSeasonCPU : ScriptableObject
    {
    	/// <summary>
    	/// Rows run from perfect to worst teams, and a record's m_iTeamStrenght picks the row, so
    	/// it must lie in 0 to 6. A true entry turns a simulated loss into an owed victory, and a
    	/// false entry turns a simulated win into an owed defeat.
    	/// </summary>
    	private bool[][] iStrenghtDraw = { Constants.m_iPerfectTeams, Constants.m_iBestTeams, Constants.m_iGooodTeams,
                                                                                                    Constants.m_iMidTeams, Constants.m_iRegularTeams, Constants.m_iBadTeams, Constants.m_iWorstTeams};

        /// <summary>
        /// Looked up through the scene singleton on every access rather than cached on this asset.
        /// </summary>
        private SeasonManager m_oSeasonManager
        {
            get
            {
                return SceneSingleton<SeasonManager>.Instance;
            }
        }

        private BasketTeamManager m_oBasketTeamManager
        {
            get
            {
                return SceneSingleton<BasketTeamManager>.Instance;
            }
        }

        /// <summary>
        /// Every bracket, save-data field and season match used below comes from this tournament.
        /// </summary>
        private SeasonTournament m_oPlayingSeasonTournament
        {
            get { return m_oSeasonManager.PlayingSeasonTournament; }
        }

        /// <summary>
        /// Advances the CPU bracket by the round stored in m_iInSeasonCPURound. Any value other
        /// than 1 or 2 leaves both lists empty, so no record changes.
        /// </summary>
        public void SimulateCPUInSeason()
        {
            int iCurrentRound = m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonCPURound;
            int[] aoNonPossibleTeams;
            System.Collections.Generic.List<int> aoWinnerTeams = new List<int>();
            System.Collections.Generic.List<int> aoLoserTeams = new List<int>();


            switch (iCurrentRound)
            {
                // Round 1: the four quarter-finals, two per conference, are still open.
                case 1:

                    // Each quarter-final gets a random result, and its winner and loser feed the
                    // record updates at the end of the method.
                    SeasonMatch oWinnerMatchA1 = m_oPlayingSeasonTournament.InSeasonBrackets(1, BasketTeam.eConference.EASTERN)[0].SetRandomWinner();
                    SeasonMatch oWinnerMatchB1 = m_oPlayingSeasonTournament.InSeasonBrackets(1, BasketTeam.eConference.EASTERN)[1].SetRandomWinner();
                    SeasonMatch oWinnerMatchA2 = m_oPlayingSeasonTournament.InSeasonBrackets(1, BasketTeam.eConference.WESTERN)[0].SetRandomWinner();
                    SeasonMatch oWinnerMatchB2 = m_oPlayingSeasonTournament.InSeasonBrackets(1, BasketTeam.eConference.WESTERN)[1].SetRandomWinner();


                    aoWinnerTeams.Add(oWinnerMatchA1.GetWinner());
                    aoWinnerTeams.Add(oWinnerMatchB1.GetWinner());
                    aoWinnerTeams.Add(oWinnerMatchA2.GetWinner());
                    aoWinnerTeams.Add(oWinnerMatchB2.GetWinner());

                    aoLoserTeams.Add(oWinnerMatchA1.GetLoser());
                    aoLoserTeams.Add(oWinnerMatchB1.GetLoser());
                    aoLoserTeams.Add(oWinnerMatchA2.GetLoser());
                    aoLoserTeams.Add(oWinnerMatchB2.GetLoser());

                    // Each conference's two quarter-final winners meet in that conference's single
                    // round-2 slot, read back from the round-1 brackets just resolved.
                    SeasonMatch oFinalSeasonMatch = new SeasonMatch().SetTeams(m_oPlayingSeasonTournament.InSeasonBrackets(1, BasketTeam.eConference.EASTERN)[0].GetWinner(),
                        m_oPlayingSeasonTournament.InSeasonBrackets(1, BasketTeam.eConference.EASTERN)[1].GetWinner());
                    m_oPlayingSeasonTournament.InSeasonBrackets(2, BasketTeam.eConference.EASTERN)[0] = oFinalSeasonMatch;
                    SeasonMatch oFinalSeasonMatchB = new SeasonMatch().SetTeams(m_oPlayingSeasonTournament.InSeasonBrackets(1, BasketTeam.eConference.WESTERN)[0].GetWinner(),
                        m_oPlayingSeasonTournament.InSeasonBrackets(1, BasketTeam.eConference.WESTERN)[1].GetWinner());
                    m_oPlayingSeasonTournament.InSeasonBrackets(2, BasketTeam.eConference.WESTERN)[0] = oFinalSeasonMatchB;

                    // The semi-final pairs are also written to the save data: West from the
                    // WESTERN matches and East from the EASTERN ones.
                    m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsWest[0] = oWinnerMatchA2.GetWinner();
                    m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsWest[1] = oWinnerMatchB2.GetWinner();
                    m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsEast[0] = oWinnerMatchA1.GetWinner();
                    m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsEast[1] = oWinnerMatchB1.GetWinner();

                    // Teams in either semi-final bracket are excluded, so the tagged match
                    // involves none of them.
                    aoNonPossibleTeams = m_oPlayingSeasonTournament.OtherInSeasonSemisBracket.Concat(m_oPlayingSeasonTournament.SelfInSeasonSemisBracket).ToArray();

                    // Takes the first season match in list order that meets all of these: it has
                    // no excluded team, its index is m_iPlayingGameIndex + 1 or later, its score
                    // is 0-0, and it is not an in-season tournament game.
                    SeasonMatch oCurrentMatch = m_oPlayingSeasonTournament.m_oSeasonMatches.FirstOrDefault(match =>
                     !aoNonPossibleTeams.Contains(match.m_iTeamAId) && !aoNonPossibleTeams.Contains(match.m_iTeamBId) &&
                     match.m_iGameIndex >= m_oPlayingSeasonTournament.m_iPlayingGameIndex + 1 &&
                     match.m_iTeamAScore == 0 && match.m_iTeamBScore == 0 && match.m_eSeasonGamesType != eSeasonGamesType.InSeasonTournamentGame);

                    oCurrentMatch.m_eSeasonGamesType = eSeasonGamesType.InSeasonCPU;

                    break;
                // Round 2: both conference semi-finals are resolved, and the final is built and
                // decided at once.
                case 2:



                    SeasonMatch oWMatchA1 = m_oPlayingSeasonTournament.InSeasonBrackets(2, BasketTeam.eConference.EASTERN)[0].SetRandomWinner();
                    SeasonMatch oWMatchA2 = m_oPlayingSeasonTournament.InSeasonBrackets(2, BasketTeam.eConference.WESTERN)[0].SetRandomWinner();

                    // The final uses only the EASTERN round-3 slot.
                    SeasonMatch oFinalSeasonMatch2 = new SeasonMatch().SetTeams(oWMatchA1.GetWinner(), oWMatchA2.GetWinner());
                    m_oPlayingSeasonTournament.InSeasonBrackets(3, BasketTeam.eConference.EASTERN)[0] = oFinalSeasonMatch2;

                    // Final slot 1 takes the EASTERN winner and slot 0 the WESTERN winner.
                    m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonFinal[1] = oWMatchA1.GetWinner();
                    m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonFinal[0] = oWMatchA2.GetWinner();
                    // The final's random result is kept only as the winner ID. Its teams are not
                    // added to the lists, so CalculateOwedGames counts just the semi-final
                    // results.
                    m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonFinalsWinner = m_oPlayingSeasonTournament.InSeasonBrackets(3, BasketTeam.eConference.EASTERN)[0].SetRandomWinner().GetWinner();

                    aoWinnerTeams.Add(oWMatchA1.GetWinner());
                    aoWinnerTeams.Add(oWMatchA2.GetWinner());

                    aoLoserTeams.Add(oWMatchA1.GetLoser());
                    aoLoserTeams.Add(oWMatchA2.GetLoser());
                    break;
            }

            CalculateOwedGames(aoWinnerTeams, aoLoserTeams);
        }

        /// <summary>
        /// Seeds the CPU bracket. Passing 1 starts from the quarter-finals. Passing 2 starts from
        /// the semi-finals and needs oMatch, the player's finished quarter-final, whose winner
        /// enters the semis. Other values do nothing.
        /// </summary>
        public void CreateInSeasonCPUTournament(int iStartingRound, SeasonMatch oMatch = null)
        {
            switch (iStartingRound)
            {
                case 1:
                    CreateFromFirstRound();
                    break;
                case 2:
                    CreateFromSecondRound(oMatch);
                    break;
            }
        }

        /// <summary>
        /// Builds both conferences' quarter-finals from indexes 0 to 3 of each saved ID array, then
        /// sets the CPU round to 1.
        /// </summary>
        private void CreateFromFirstRound()
        {
            // Whatever the local names suggest, m_iInSeasonQuarterFinalsEast feeds the EASTERN
            // round-1 brackets and m_iInSeasonQuarterFinalsWest feeds the WESTERN ones.
            var oQuarterSeasonBracketWest = m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsEast;
            var oQuarterSeasonBracketEast = m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsWest;


            // In each conference, team 0 meets team 1 and team 2 meets team 3.
            SeasonMatch oMatchA1 = new SeasonMatch().SetTeams(oQuarterSeasonBracketWest[0], oQuarterSeasonBracketWest[1]);
            SeasonMatch oMatchB1 = new SeasonMatch().SetTeams(oQuarterSeasonBracketWest[2], oQuarterSeasonBracketWest[3]);

            SeasonMatch oMatchA2 = new SeasonMatch().SetTeams(oQuarterSeasonBracketEast[0], oQuarterSeasonBracketEast[1]);
            SeasonMatch oMatchB2 = new SeasonMatch().SetTeams(oQuarterSeasonBracketEast[2], oQuarterSeasonBracketEast[3]);

            m_oPlayingSeasonTournament.InSeasonBrackets(1, BasketTeam.eConference.EASTERN)[0] = oMatchA1;
            m_oPlayingSeasonTournament.InSeasonBrackets(1, BasketTeam.eConference.EASTERN)[1] = oMatchB1;
            m_oPlayingSeasonTournament.InSeasonBrackets(1, BasketTeam.eConference.WESTERN)[0] = oMatchA2;
            m_oPlayingSeasonTournament.InSeasonBrackets(1, BasketTeam.eConference.WESTERN)[1] = oMatchB2;


            // Every ID in both quarter-final arrays is kept out of the match search below.
            int[] aoNonPossibleTeams = oQuarterSeasonBracketEast.Concat(oQuarterSeasonBracketWest).ToArray();


            SeasonMatch oOtherMatch = m_oPlayingSeasonTournament.m_oSeasonMatches.FirstOrDefault(match =>
             !aoNonPossibleTeams.Contains(match.m_iTeamAId) && !aoNonPossibleTeams.Contains(match.m_iTeamBId) &&
             match.m_iGameIndex >= m_oPlayingSeasonTournament.m_iPlayingGameIndex + 1 &&
             match.m_iTeamAScore == 0 && match.m_iTeamBScore == 0 && match.m_eSeasonGamesType != eSeasonGamesType.InSeasonTournamentGame);

            // Logs an error when no season match meets the criteria, which are the same as in
            // SimulateCPUInSeason.
            if (oOtherMatch == null)
            {
                Debug.LogError("OQuarter final match not found");
            }

            oOtherMatch.m_eSeasonGamesType = eSeasonGamesType.InSeasonCPU;
            // Stored so SimulateCPUInSeason resolves round 1 next.
            m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonCPURound = 1;
        }

        /// <summary>
        /// Used when the player's own quarter-final is already decided. It simulates the other
        /// three quarter-finals, builds both semi-finals, fills the semi brackets and sets the CPU
        /// round to 2.
        /// </summary>
        private void CreateFromSecondRound(SeasonMatch oMatch)
        {
            // The player's position in its quarter bracket decides which half it sits in.
            // Positions 0 and 1 form the first game; anything else, including -1 when the ID is
            // absent, takes the else branch.
            int iPlayingTeamIndex = System.Array.IndexOf(m_oPlayingSeasonTournament.SelfInSeasonQuarterBracket, m_oPlayingSeasonTournament.m_iPlayingTeamID);
            bool bIsEastern = iPlayingTeamIndex == 0 || iPlayingTeamIndex == 1;


            if (bIsEastern)
            {
                // The player was in game 0, so only game 1 of the true-side quarter-finals is
                // simulated, and the player's winner takes semi slot 0.
                SeasonMatch oMatchEastWinner = m_oPlayingSeasonTournament.QuarterSeasonBracketGames(true)[1].SetRandomWinner();
                SeasonMatch oMatchEast = new SeasonMatch().SetTeams(oMatch.GetWinner(), oMatchEastWinner.GetWinner());
                m_oPlayingSeasonTournament.SemiFinalsSeasonGame(true)[0] = oMatchEast;

                m_oPlayingSeasonTournament.SelfInSeasonSemisBracket[0] = oMatch.GetWinner();
                m_oPlayingSeasonTournament.SelfInSeasonSemisBracket[1] = oMatchEastWinner.GetWinner();
            }
            else
            {
                // Mirror case: game 0 is simulated and the player's winner takes semi slot 1, so
                // the first game's winner always sits in slot 0.
                SeasonMatch oMatchEastWinner = m_oPlayingSeasonTournament.QuarterSeasonBracketGames(true)[0].SetRandomWinner();
                SeasonMatch oMatchEast = new SeasonMatch().SetTeams(oMatchEastWinner.GetWinner(), oMatch.GetWinner());
                m_oPlayingSeasonTournament.SemiFinalsSeasonGame(true)[0] = oMatchEast;

                m_oPlayingSeasonTournament.SelfInSeasonSemisBracket[1] = oMatch.GetWinner();
                m_oPlayingSeasonTournament.SelfInSeasonSemisBracket[0] = oMatchEastWinner.GetWinner();
            }

            // Both false-side quarter-finals get random winners, who then meet in that side's
            // semi-final.
            SeasonMatch oMatchWestA = m_oPlayingSeasonTournament.QuarterSeasonBracketGames(false)[0].SetRandomWinner();
            SeasonMatch oMatchWestB = m_oPlayingSeasonTournament.QuarterSeasonBracketGames(false)[1].SetRandomWinner();


            m_oPlayingSeasonTournament.OtherInSeasonSemisBracket[0] = oMatchWestA.GetWinner();
            m_oPlayingSeasonTournament.OtherInSeasonSemisBracket[1] = oMatchWestB.GetWinner();
            int[] aoNonPossibleTeams = m_oPlayingSeasonTournament.OtherInSeasonSemisBracket.Concat(m_oPlayingSeasonTournament.SelfInSeasonSemisBracket).ToArray();

            SeasonMatch oMatchFinal = new SeasonMatch().SetTeams(oMatchWestA.GetWinner(), oMatchWestB.GetWinner());
            m_oPlayingSeasonTournament.SemiFinalsSeasonGame(false)[0] = oMatchFinal;

            // Stored so SimulateCPUInSeason resolves round 2 next.
            m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonCPURound = 2;


            // Same search as in CreateFromFirstRound, now excluding every semi-finalist on both
            // sides.
            SeasonMatch oOtherMatch = m_oPlayingSeasonTournament.m_oSeasonMatches.FirstOrDefault(match =>
             !aoNonPossibleTeams.Contains(match.m_iTeamAId) && !aoNonPossibleTeams.Contains(match.m_iTeamBId) &&
             match.m_iGameIndex >= m_oPlayingSeasonTournament.m_iPlayingGameIndex + 1 &&
             match.m_iTeamAScore == 0 && match.m_iTeamBScore == 0 && match.m_eSeasonGamesType != eSeasonGamesType.InSeasonTournamentGame);
            
            oOtherMatch.m_eSeasonGamesType = eSeasonGamesType.InSeasonCPU;
        }

        /// <summary>
        /// Applies one simulated result per listed team, with all winners handled before losers.
        /// </summary>
        private void CalculateOwedGames(List<int> aoWinnerTeams, List<int> aoLoserTeams)
        {
            foreach (var iWinnerID in aoWinnerTeams)
            {
                FixGlobalComputeGames(m_oPlayingSeasonTournament.GetTeamRecord(iWinnerID), true);
            }
            foreach (var iLoserID in aoLoserTeams)
            {
                FixGlobalComputeGames(m_oPlayingSeasonTournament.GetTeamRecord(iLoserID), false);
            }
        }

        /// <summary>
        /// Records one simulated game for a team. It counts the simulation, draws the next entry
        /// from the team's strength row, updates wins, losses, streak and win rate, and raises an
        /// owed counter when the result disagrees with the draw.
        /// </summary>
        private void FixGlobalComputeGames(BasketTeamRecord oTeamRecord, bool bVictory)
        {
            bool[] oEventDraw = iStrenghtDraw[oTeamRecord.m_iTeamStrenght];
            oTeamRecord.m_iSimulationTimes += 1;

            bool bOwedGameDraw = false;

            if (oTeamRecord.m_bIsInverted == false)
            {
                bOwedGameDraw = oEventDraw[oTeamRecord.m_iStrenghtLoop];
            }
            else
            {
                // Inverted records read the row from the end: for a 10-entry row and
                // m_iStrenghtLoop 2, the index is 10 - 1 - 2 = 7.
                int iIndex = oEventDraw.Length - 1 - oTeamRecord.m_iStrenghtLoop;
                bOwedGameDraw = oEventDraw[iIndex];
            }

            oTeamRecord.m_iStrenghtLoop++;

            // The cursor runs 0 to 9 and then wraps, so every row needs at least 10 entries.
            if (oTeamRecord.m_iStrenghtLoop > 9)
            {
                oTeamRecord.m_iStrenghtLoop = 0;
            }

            if (bVictory)
            {
                oTeamRecord.m_iVictories++;
                oTeamRecord.m_iStreak++;
                oTeamRecord.m_iVictoriesInSeason++;
            }
            else
            {
                // A loss resets the streak; only wins extend it.
                oTeamRecord.m_iStreak = 0;
                oTeamRecord.m_iLoses++;
                oTeamRecord.m_iLosesInSeason++;
            }

            // Floored percentage of wins, e.g. 3 wins and 1 loss give 75. The counter just
            // incremented keeps the denominator at least 1.
            float fOwedMatches = ((float)oTeamRecord.m_iVictories / (oTeamRecord.m_iLoses + oTeamRecord.m_iVictories)) * 100;
            oTeamRecord.m_fWinRate = (int)System.Math.Floor(fOwedMatches);

            // A win against a false draw adds an owed defeat, and a loss against a true draw adds
            // an owed victory. Outcomes that match the draw add nothing.
            if (bVictory)
            {
                if (bOwedGameDraw == false)
                {
                    m_oSeasonManager.PlayingSeasonTournament.m_iOwedDefeats++;
                }
            }
            else
            {
                if (bOwedGameDraw)
                {
                    m_oSeasonManager.PlayingSeasonTournament.m_iOwedVictories++;
                }
            }
        }
    }
}
