/*
 * Builds and runs the regular season of a season tournament for one controlled team. It allocates
 * an 82-slot match list and a record for each team in both conferences, then fills those slots
 * with the controlled team's schedule and updates the records as each of that team's matches
 * finishes. Matches between other teams are never played out. Each record instead walks a cyclic
 * position through one of seven fixed win/loss patterns picked by its strength, read either
 * forward or mirrored. When a real result disagrees with its pattern, the difference is kept on
 * the shared tournament as owed victories or owed defeats, and later simulated results are flipped
 * to pay it back. InitializateNewTournamentEmptyData must run before CreateTournament, and
 * MarkMatchAsCompleted is then called once per finished match until the game index reaches the end
 * of the list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace bounce
{
    [CreateAssetMenu(fileName = "SeasonRegularPhase", menuName = "ScriptableObjects/SeasonRegularPhase", order = 0)]
    public class SeasonRegularPhase : TournamentSO
    {
        /// <summary>
        /// Receives every finished match flagged as an in-season game, in addition to the regular
        /// handling done here.
        /// </summary>
        [SerializeField] InSeasonTournament m_oInSeasonTournamentStrategy;
        /// <summary>
        /// Runs its CPU in-season simulation whenever a finished match has the InSeasonCPU type.
        /// </summary>
        [SerializeField] private InSeasonCPU m_oInSeasonCPUStrategy;

        /// <summary>
        /// Resolved from the scene singleton on every access rather than cached.
        /// </summary>
        private SeasonManager m_oSeasonManager => SceneSingleton<SeasonManager>.Instance;
        private BasketTeamManager m_oBasketTeamManager => SceneSingleton<BasketTeamManager>.Instance;
        /// <summary>
        /// The tournament being played; every method reads and writes its matches, records and owed
        /// counters.
        /// </summary>
        private SeasonTournament m_oPlayingSeasonTournament => SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament;
        
        /// <summary>
        /// Seven win/loss patterns indexed by a record's m_iTeamStrenght, so strengths must stay in
        /// 0..6. The entry at a record's loop position says whether that record wins the round.
        /// </summary>
        private bool[][] iStrenghtDraw = new[] { Constants.m_iPerfectTeams, Constants.m_iBestTeams, Constants.m_iGooodTeams, Constants.m_iMidTeams, Constants.m_iRegularTeams, Constants.m_iBadTeams, Constants.m_iWorstTeams };
        
        
        /// <summary>
        /// Resets the tournament to 82 empty matches and fresh in-season groups, creates a record
        /// for each team of both conferences, and gives each record a strength and an inverted flag
        /// by its position in a shuffled list. It then dry-runs 82 rounds of the patterns to check
        /// that they stay balanced.
        /// </summary>
        public override void InitializateNewTournamentEmptyData(ITournamentInitializationStrategyData oData = null)
        {
            //creating calendar
            m_oSeasonManager.PlayingSeasonTournament.m_oSeasonMatches = new List<SeasonMatch>(82);
            m_oSeasonManager.PlayingSeasonTournament.m_eSeasonTournamentSubState = eSeasonSubState.RegularSeason;
            
            // Slots are created empty here and filled later by SetUpMatches, which only indexes
            // into this list. CreateTournament therefore fails on the index if this has not run
            // first.
            for (int i = 0; i < 82; i++)
            {
                m_oSeasonManager.PlayingSeasonTournament.m_oSeasonMatches.Add(new SeasonMatch());
            }
       
            // Replaces every group slot with a fresh instance and keeps the array length already
            // present in the save data.
            for (int i = 0; i < m_oSeasonManager.PlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_sInSeasonTournamentGroups.Length; i++)
            {
                m_oSeasonManager.PlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_sInSeasonTournamentGroups[i] =  new InSeasonTournamentGroup();
            }

            
            //creating a set of teams in inverted power draws to have an easier way to know how the team will perform against other teams without simulate.
            var westernTeams = SceneSingleton<BasketTeamManager>.Instance.GetWesternTeams(false);
            var easternTeams = SceneSingleton<BasketTeamManager>.Instance.GetEasternTeams(false);
            // The shuffle makes the positional strength and inversion assignment below land on
            // different teams each new season.
            RandomUtils.shuffle(westernTeams);
            RandomUtils.shuffle(easternTeams);

            // The western initializer leaves strength at its default, and the loop below
            // overwrites it anyway.
            m_oSeasonManager.PlayingSeasonTournament.m_oWesternBasketTeamRecords = westernTeams.Select(team => new BasketTeamRecord
            {
                m_iPlayingTeamID = team.m_iTeamUniqueId,
                eConference = BasketTeam.eConference.WESTERN,
                eDivision = team.m_eDivision,
            }).ToArray();

            m_oSeasonManager.PlayingSeasonTournament.m_oEasternBasketTeamRecords = easternTeams.Select(team => new BasketTeamRecord
            {
                m_iPlayingTeamID = team.m_iTeamUniqueId,
                eConference = BasketTeam.eConference.EASTERN,
                eDivision = team.m_eDivision,
                m_iTeamStrenght = 0,
            }).ToArray();
            
            // The lists hold the same record objects as the stored arrays, so the assignments
            // below change the tournament's records.
            var totalWesternTeams = m_oPlayingSeasonTournament.m_oWesternBasketTeamRecords.ToList();
            var totalEasternTeams = m_oPlayingSeasonTournament.m_oEasternBasketTeamRecords.ToList();
            
            // Asigns all inverted draw
            int regularIndex = 0;
            foreach (var basketTeamRecord in totalWesternTeams)
            {
                // A record's position in the shuffled list alone picks its inverted flag and its
                // strength.
                basketTeamRecord.m_bIsInverted = Constants.GetInvertedDraw(regularIndex);
                basketTeamRecord.m_iTeamStrenght = Constants.GetStrenghtValue(regularIndex);
                regularIndex++;
            }
            
            regularIndex = 0;
            foreach (var basketTeamRecord in totalEasternTeams)
            {
                // The eastern record at the same position gets the opposite inverted flag, so one
                // conference reads that pattern forward and the other reads it mirrored.
                basketTeamRecord.m_bIsInverted = !Constants.GetInvertedDraw(regularIndex);
                basketTeamRecord.m_iTeamStrenght = Constants.GetStrenghtValue(regularIndex);
                regularIndex++;
            }

            int victories = 0;
            int defeats = 0;
            
            // The western list now holds every record of both conferences for the balance check.
            totalWesternTeams.AddRange(totalEasternTeams);


            // Dry run of 82 league-wide rounds. It advances every record's loop 82 times, and
            // because the loop wraps after 9, each record ends two positions past where it started
            // (82 mod 10).
            for (int i = 0; i < 82; i++)
            {
                int wonTeamsRound = 0;
                int lostTeamsRound = 0;

                foreach (var basketTeamRecord in totalWesternTeams)
                {
                    // Throws if the strength is outside the seven pattern indices.
                    var regularDraw = iStrenghtDraw[basketTeamRecord.m_iTeamStrenght];
                    var winner = false;

                    if (!basketTeamRecord.m_bIsInverted)
                    {
                        winner = regularDraw[basketTeamRecord.m_iStrenghtLoop];
                    }
                    else
                    {
                        // Mirrored read: with a ten-entry pattern, loop position 3 reads index 6.
                        var invertedInded = regularDraw.Length - 1 - basketTeamRecord.m_iStrenghtLoop;

                        winner = regularDraw[invertedInded];
                    }
                    
                    basketTeamRecord.m_iStrenghtLoop++;

                    // The loop cycles through 0..9, so patterns need at least ten entries and only
                    // the first ten are read forward.
                    if (basketTeamRecord.m_iStrenghtLoop > 9)
                    {
                        basketTeamRecord.m_iStrenghtLoop = 0;
                    }

                    if (winner)
                    {
                        victories++;
                        wonTeamsRound++;
                    }
                    else
                    {
                        defeats++;
                        lostTeamsRound++;
                    }
                    
                }

                // A round should produce as many winners as losers across the league. An imbalance
                // is only logged and does not stop initialization.
                if (wonTeamsRound != lostTeamsRound)
                {
                    Debug.LogError("NOT THE SAME VICTORIES AND DEFEATS THIS ROUND" + wonTeamsRound + " , " + lostTeamsRound );
                }
                
                
                
            }
            
            // Logs the totals across all 82 rounds.
            DebugManager.log(victories + "," + defeats , eLogFlags.TALREFEN);
        }
        
        
        /// <summary>
        /// Writes the controlled team's schedule into the prepared slots in three blocks that share
        /// gameIndex, then shuffles the list so the blocks are mixed across the season. For
        /// example, with five-team divisions and fifteen-team conferences this gives 16 division
        /// games, 24 plus 12 out-of-division games and 30 out-of-conference games, which fills the
        /// 82 slots exactly.
        /// </summary>
        public override void CreateTournament(int iPlayingTeamID)
        { 
            int gameIndex = 0;
            m_oSeasonManager.PlayingSeasonTournament.m_iPlayingTeamID = iPlayingTeamID;
            // The team must exist, because the builders below read its division and conference.
            BasketTeam playingBasketTeam = m_oBasketTeamManager.getTeams().FirstOrDefault(team => team.m_iTeamUniqueId == iPlayingTeamID);
            SelfDivisionCalendar(playingBasketTeam, ref gameIndex);
            OutOfDivisionCalendar(playingBasketTeam, ref gameIndex);
            OutOfConferenceCalendar(playingBasketTeam, ref gameIndex);
            // The shuffle happens after every slot has been filled with its build-time index.
            RandomUtils.shuffle(m_oSeasonManager.PlayingSeasonTournament.m_oSeasonMatches);
            m_oSeasonManager.PlayingSeasonTournament.m_iSeasonTournamentState = 0;
            // Play starts at the first entry of the shuffled list.
            m_oSeasonManager.PlayingSeasonTournament.m_iPlayingGameIndex = 0;
        }
        
        
        //Calendar Creators
        
        /// <summary>
        /// 4 teams players 4 times, 5% 0.05
        /// </summary>
        private void SelfDivisionCalendar( BasketTeam playingBasketTeam, ref int iGameIndex)
        {
            //Get all teams from the same division as teh playing team
            List<BasketTeam> divisionTeams = m_oBasketTeamManager.getTeams().Where(team => team.m_eDivision == playingBasketTeam.m_eDivision).ToList();
            // The controlled team is removed so it is not scheduled against itself.
            divisionTeams.Remove(playingBasketTeam);
            RandomUtils.shuffle(divisionTeams);
            
            //config import data
            int iPlayingTeamIndex = playingBasketTeam.m_iTeamUniqueId;
            
            //Set up first match set
            SetUpMatches(divisionTeams, iPlayingTeamIndex,true,  ref iGameIndex );
            // A home pass followed by an away pass gives each rival one home and one away game.
            // Two such pairs mean four games per rival.
            SetUpMatches(divisionTeams, iPlayingTeamIndex,false, ref iGameIndex );
            
            //Reorder list for the last 2 sets.
            RandomUtils.shuffle(divisionTeams);
            
            // The reshuffle changes the order of rivals in the second pair of passes.
            SetUpMatches(divisionTeams, iPlayingTeamIndex,true, ref iGameIndex );
            SetUpMatches(divisionTeams, iPlayingTeamIndex,false, ref iGameIndex ); 
        }

        /// <summary>
        /// 6 teams players 4 time 7% 0.07
        /// </summary>
        private void OutOfDivisionCalendar(BasketTeam playingBasketTeam, ref int iGameIndex)
        {
            //get all teams from concrete conference that are from other division, random them.
            List<BasketTeam> outOfDivisionTeams = m_oBasketTeamManager.getTeams().Where(team => team.m_eDivision != playingBasketTeam.m_eDivision 
                                                                                                && team.m_eDivision != eDivision.NONE 
                                            && team.m_eConference == playingBasketTeam.m_eConference).ToList();
            // The shuffle decides which six teams get four games and which get three.
            RandomUtils.shuffle(outOfDivisionTeams);
            
            //take six first teams
            List<BasketTeam> outOfDivisionTeamsPlayTwice = outOfDivisionTeams.Take(6).ToList();
            
            //Get all the teams that not include in the playTwice list.
            outOfDivisionTeamsPlayTwice.ForEach(team =>
            {
                // Removing the six leaves the remaining teams in outOfDivisionTeams, which the
                // next line reuses as the same list.
                outOfDivisionTeams.Remove(team);
            });


            List<BasketTeam> outOfDivisionTeamsPlayOnce = outOfDivisionTeams;
            
            int iPlayingTeamID = playingBasketTeam.m_iTeamUniqueId;
                
            //set up the first to sets of games for the play twice teams
            SetUpMatches(outOfDivisionTeamsPlayTwice,iPlayingTeamID,false, ref iGameIndex);
            // Four passes over the six teams give each of them two home and two away games.
            SetUpMatches(outOfDivisionTeamsPlayTwice,iPlayingTeamID,true, ref iGameIndex);
            
            //set up the second two sets of games for the play twice teams
            RandomUtils.shuffle(outOfDivisionTeamsPlayOnce);
            
            SetUpMatches(outOfDivisionTeamsPlayTwice, iPlayingTeamID,false,  ref iGameIndex);
            SetUpMatches(outOfDivisionTeamsPlayTwice, iPlayingTeamID,true, ref iGameIndex);
            
            //set up the single match for teams that play once
            SetUpMatches(outOfDivisionTeamsPlayOnce, iPlayingTeamID,false, ref iGameIndex);
            SetUpMatches(outOfDivisionTeamsPlayOnce, iPlayingTeamID,true, ref iGameIndex);
            SetUpMatches(outOfDivisionTeamsPlayOnce, iPlayingTeamID,false, ref iGameIndex);
        }

        /// <summary>
        /// 2 for each team 14 % 0.14
        /// </summary>
        private void OutOfConferenceCalendar( BasketTeam playingBasketTeam, ref int iGameIndex )
        {
         
            
            //getallOT teams from the other conference
            List<BasketTeam> outOfConferenceTeams = m_oBasketTeamManager.getTeams().Where(team => team.m_eConference != playingBasketTeam.m_eConference 
                                                                                                  && team.m_eDivision != eDivision.NONE).ToList();
            
            // Only teams of the other conference that have a division other than NONE are
            // scheduled, each once away and once at home.
            int iPlayingTeamID = playingBasketTeam.m_iTeamUniqueId;
            //create two sets of games.
            SetUpMatches(outOfConferenceTeams,iPlayingTeamID, false,  ref iGameIndex);
            SetUpMatches(outOfConferenceTeams,iPlayingTeamID, true,  ref iGameIndex);
        }
        
        
        /// <summary>
        /// Records one finished match of the controlled team. It forwards in-season games, records
        /// the regular result or drops a final from the list, simulates the rest of the league for
        /// that round, and ends the season when the index passes the last match.
        /// </summary>
        public override void MarkMatchAsCompleted(MatchState oMatchState)
        {
            BasketTeam winnerTeam = null;
            BasketTeam loseTeam = null;

            if (oMatchState == null)
            {
                Debug.LogError("oMatchState == null");
            }

            if (oMatchState.m_aoTeam0 == null)
            {
                Debug.LogError("m_aoTeam0 == null");
            }
            
            if(oMatchState.m_aoTeam1 == null)
            {
                Debug.LogError("m_aoTeam1 == null");
            }


            // The enemy is whichever side is not the controlled team.
            var enemyBasketTeamRecord = oMatchState.m_aoTeam0.m_iTeamUniqueId == m_oPlayingSeasonTournament.m_iPlayingTeamID ? oMatchState.m_aoTeam1 : oMatchState.m_aoTeam0; 
            
            int iTeam0Score = oMatchState.m_aiScore[0];
            int iTeam1Score = oMatchState.m_aiScore[1];

            int iPlayingTeamIndex = m_oSeasonManager.PlayingSeasonTournament.m_iPlayingTeamID;
            
            //register match result for the playing team
            if (iTeam0Score > iTeam1Score)
            {
                winnerTeam = oMatchState.m_aoTeam0;
                loseTeam = oMatchState.m_aoTeam1;
            }
            else if (iTeam1Score > iTeam0Score)
            {
                winnerTeam = oMatchState.m_aoTeam1;
                loseTeam = oMatchState.m_aoTeam0;
            }

            if (winnerTeam == null || loseTeam == null)
            {
                Debug.LogError("Error on season match ended, couldnt find the winner and loser team, verify match creation");
                return;
            }
            
            bool playingTeamHaveWon = winnerTeam.m_iTeamUniqueId == iPlayingTeamIndex;
            var currentMatchInd = m_oSeasonManager.PlayingSeasonTournament.m_iPlayingGameIndex;
            
            DebugManager.log(currentMatchInd.ToString() , eLogFlags.TALREFEN);
            
            // The current match is the one at m_iPlayingGameIndex, which RegisterVictory and
            // RegisterDefeat advance.
            SeasonMatch curentMatch = m_oSeasonManager.PlayingSeasonTournament.m_oSeasonMatches[currentMatchInd];
            if (curentMatch.m_bIsInSeasonGame)
            {
                m_oInSeasonTournamentStrategy.MarkMatchAsCompleted(oMatchState);
            }
            
            
            // Non-final matches go through RecordMatchResult, which advances the index. A final is
            // removed and the list is renumbered instead, so the index stays put and now points at
            // the following match of a one-shorter list.
            if (!curentMatch.m_bIsFinalGame)
            {
                RecordMatchResult(iTeam0Score, iTeam1Score, playingTeamHaveWon );
            }
            else
            {
                m_oPlayingSeasonTournament.m_oSeasonMatches.Remove(curentMatch);

                for (int i = 0; i < m_oPlayingSeasonTournament.m_oSeasonMatches.Count; i++)
                {
                    m_oPlayingSeasonTournament.m_oSeasonMatches[i].m_iGameIndex = i;
                }
                
            }


            if(curentMatch.m_eSeasonGamesType == eSeasonGamesType.InSeasonCPU)
            {
                m_oInSeasonCPUStrategy.SimulateCPUInSeason();
            }
            
            
            ////simulate others matches.
            SimulateOtherTeamsMatches(enemyBasketTeamRecord.m_iTeamUniqueId,!playingTeamHaveWon, enemyBasketTeamRecord.m_eConference, curentMatch.m_bIsInSeasonGame, curentMatch);

            // The season ends when the index reaches the count, either after the last recorded
            // match or after removing a final that was last.
            if (m_oSeasonManager.PlayingSeasonTournament.m_iPlayingGameIndex == m_oSeasonManager.PlayingSeasonTournament.m_oSeasonMatches.Count)
            {
                //Game Over determine what stade it goes now
                m_oSeasonManager.DetermineEndOfSeasonStatus();
            }
            
        }
        
        //simulate a round of the tournament just for the teams the playing team doesnt play this round
        private void SimulateOtherTeamsMatches(int lastGameEnemyIndex, bool bHaveWon, BasketTeam.eConference eConference, bool bWasInSeason = false, SeasonMatch oMatch = null )
        {

            DebugManager.log("Simulando los partidos de los diferentes equipos, era un partida de season " + bWasInSeason , eLogFlags.TALREFEN);
            
            // The lists are copies of the arrays but hold the shared record objects, so updates
            // below reach the tournament.
            List<BasketTeamRecord> westernRecords = m_oPlayingSeasonTournament.m_oWesternBasketTeamRecords.ToList();
            List<BasketTeamRecord> easternRecords = m_oPlayingSeasonTournament.m_oEasternBasketTeamRecords.ToList();


            // Ids of teams in the current in-season bracket stage, which are left out of the
            // simulation.
            var aoTeamsToNoSimulate = new List<int>();
            
            if (oMatch.m_bIsQuarterFinalsGame)
            {
                aoTeamsToNoSimulate.AddRange(m_oPlayingSeasonTournament.SelfInSeasonQuarterBracket.ToList());
                aoTeamsToNoSimulate.AddRange(m_oPlayingSeasonTournament.OtherInSeasonQuarterBracket.ToList());
                
                DebugManager.log("QUARTERS GAMES : removed this teams to simulate "  +  string.Join(" , ", m_oPlayingSeasonTournament.SelfInSeasonQuarterBracket), eLogFlags.TALREFEN);
                DebugManager.log("QUARTERS GAMES : removed this teams to simulate "  +  string.Join(" , ", m_oPlayingSeasonTournament.OtherInSeasonQuarterBracket), eLogFlags.TALREFEN);

            }
            else if (oMatch.m_bIsSemiFinalGame)
            {
                
                aoTeamsToNoSimulate.AddRange(m_oPlayingSeasonTournament.SelfInSeasonSemisBracket.ToList());
                aoTeamsToNoSimulate.AddRange(m_oPlayingSeasonTournament.OtherInSeasonSemisBracket.ToList());

                DebugManager.log("SEMIS GAMES : removed this teams to simulate " +  string.Join(" , ", m_oPlayingSeasonTournament.SelfInSeasonSemisBracket), eLogFlags.TALREFEN);
                DebugManager.log("SEMIS GAMES : removed this teams to simulate " +  string.Join(" , ", m_oPlayingSeasonTournament.OtherInSeasonSemisBracket), eLogFlags.TALREFEN);

            }
            else if(oMatch.m_eSeasonGamesType == eSeasonGamesType.InSeasonCPU)
            {
                if (m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonCPURound == 1)
                {
                    aoTeamsToNoSimulate.AddRange(m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsEast.ToList());
                    aoTeamsToNoSimulate.AddRange(m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsWest.ToList());
                    
                    // The round counter moves from 1 to 2 here, so the next InSeasonCPU match
                    // excludes the semifinal teams instead.
                    m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonCPURound = 2;
                    
                    DebugManager.log("CPU IN SEASON QUARTERS: removed this teams to simulate " + string.Join(" , ", m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsEast), eLogFlags.TALREFEN);
                    DebugManager.log("CPU IN SEASON QUARTERS : removed this teams to simulate " +  string.Join(" , ", m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsWest), eLogFlags.TALREFEN);

                }
                else
                {
                    aoTeamsToNoSimulate.AddRange(m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsEast.ToList());
                    aoTeamsToNoSimulate.AddRange(m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsWest.ToList());
                }
            }
            else if (oMatch.m_bIsFinalGame)
            {
                // After a final game, no team is simulated.
                return;
            }
     
                
            // The controlled team's record is updated only by RecordMatchResult.
            westernRecords.RemoveAll(team => team.m_iPlayingTeamID == m_oPlayingSeasonTournament.m_iPlayingTeamID);
            easternRecords.RemoveAll(team => team.m_iPlayingTeamID == m_oPlayingSeasonTournament.m_iPlayingTeamID);
            
            // The enemy is looked up only in the conference passed in.
            BasketTeamRecord enemyRecord = eConference == BasketTeam.eConference.EASTERN ? easternRecords.FirstOrDefault(team => team.m_iPlayingTeamID == lastGameEnemyIndex) :  westernRecords.FirstOrDefault(team => team.m_iPlayingTeamID == lastGameEnemyIndex);
            
            if (enemyRecord == null)
            {
                Debug.LogError("ENEMY RECORD NOT FOUND, VERIFY MATCH SETTINGS");
            }
            
            if (eConference == BasketTeam.eConference.EASTERN)
            {
                // The enemy is removed so the loop below does not simulate it a second time.
                easternRecords.RemoveAll(team => team.m_iPlayingTeamID == lastGameEnemyIndex);
            }
            
            else
            {
                westernRecords.RemoveAll(team => team.m_iPlayingTeamID == lastGameEnemyIndex);
            }
                
            
            //fucking formula
            // vic = victories, vi = false  , vu = true , str = strenght
            // owedVictories += vi && enemyvu 

            enemyRecord.m_iSimulationTimes += 1;
            
            DebugManager.log("NOT SEASON GAME" , eLogFlags.TALREFEN);
            // The enemy's pattern is read only to compare it with the real result.
            var regularDraw = iStrenghtDraw[enemyRecord.m_iTeamStrenght];
            var currentWinner = false;

            if (!enemyRecord.m_bIsInverted)
            {
                currentWinner = regularDraw[enemyRecord.m_iStrenghtLoop];
            }
            else
            {
                var invertedInded = regularDraw.Length - 1 - enemyRecord.m_iStrenghtLoop;
                currentWinner = regularDraw[invertedInded];
            }
            
            // A pattern win with a real loss adds an owed victory, and a pattern loss with a real
            // win adds an owed defeat. When the two agree, nothing is owed.
            if (currentWinner)
            {
                if(!bHaveWon)                    
                    m_oSeasonManager.PlayingSeasonTournament.m_iOwedVictories++;
            }
            else
            {
                if(bHaveWon)
                    m_oSeasonManager.PlayingSeasonTournament.m_iOwedDefeats++;
                    
            }

            // The enemy's counts use the real result, not the pattern.
            if (bHaveWon)
            {
                enemyRecord.m_iVictories++;
                enemyRecord.m_iStreak++;
                if (bWasInSeason)
                {
                    enemyRecord.m_iVictoriesInSeason++;
                }
            }
            else
            {
                enemyRecord.m_iStreak = 0;
                enemyRecord.m_iLoses++;
                if (bWasInSeason)
                {
                    enemyRecord.m_iLosesInSeason++;
                }
            }
            
            // The loop advances whichever result was recorded.
            enemyRecord.m_iStrenghtLoop++;
                
            if (enemyRecord.m_iStrenghtLoop > 9)
            {
                enemyRecord.m_iStrenghtLoop = 0;
            }
                
            // Win rate is floored to a whole percent, for example 7 wins and 3 losses give 70. The
            // denominator is at least 1 because one count was just incremented.
            float winRate = ((float)enemyRecord.m_iVictories) / (float)(enemyRecord.m_iLoses + enemyRecord.m_iVictories) * 100f;
            enemyRecord.m_fWinRate = (int) System.Math.Floor(winRate);

            westernRecords.AddRange(easternRecords);
            
            // Bracket teams are dropped only after both conferences are merged.
            westernRecords.RemoveAll(team => aoTeamsToNoSimulate.Contains(team.m_iPlayingTeamID));
            var simulatedTeams = westernRecords;

            DebugManager.log(simulatedTeams.Count + " RECORDS TO SIMULATE", eLogFlags.TALREFEN);

            // The shuffle decides which teams absorb the owed counts first.
            RandomUtils.shuffle(simulatedTeams);
            
            //fucking formula
            // vic = victories, vi = false  , vu = true , str = strenght
            // owedVictories += vi && enemyvu 
            foreach (var otherTeamRecord in simulatedTeams)
            {
                var regularMatchDraw = iStrenghtDraw[otherTeamRecord.m_iTeamStrenght];
                var wonMatch = false;

                otherTeamRecord.m_iSimulationTimes += 1;
                
                if (!otherTeamRecord.m_bIsInverted)
                {
                    wonMatch = regularMatchDraw[otherTeamRecord.m_iStrenghtLoop];
                } else
                {
                    var invertedInded = regularMatchDraw.Length - 1 - otherTeamRecord.m_iStrenghtLoop;

                    wonMatch = regularMatchDraw[invertedInded];
                }

                otherTeamRecord.m_iStrenghtLoop++;
                
                if (otherTeamRecord.m_iStrenghtLoop > 9)
                {
                    otherTeamRecord.m_iStrenghtLoop = 0;
                }
                

                // Pays back owed results one per team: a pattern win becomes a loss while owed
                // defeats remain, and a pattern loss becomes a win while owed victories remain.
                // For example, with 2 owed victories, the first two pattern losers in shuffled
                // order are recorded as winners.
                if (wonMatch)
                {
                    if (m_oSeasonManager.PlayingSeasonTournament.m_iOwedDefeats > 0)
                    {
                        m_oSeasonManager.PlayingSeasonTournament.m_iOwedDefeats--;    
                        wonMatch = false;
                    }

                }
                else
                {
                    if (m_oSeasonManager.PlayingSeasonTournament.m_iOwedVictories > 0)
                    {
                        m_oSeasonManager.PlayingSeasonTournament.m_iOwedVictories--;
                        wonMatch = true;
                    }

                }
                
                if (wonMatch)
                {
                    otherTeamRecord.m_iVictories++;
                    otherTeamRecord.m_iStreak++;
                    if (bWasInSeason)
                    {
                        otherTeamRecord.m_iVictoriesInSeason++;
                    }
                }
                else
                {
                    otherTeamRecord.m_iStreak = 0;
                    otherTeamRecord.m_iLoses++;
                    if (bWasInSeason)
                    {
                        otherTeamRecord.m_iLosesInSeason++;
                    }
                }

                // The same floored percentage as for the enemy, over this record's own wins and
                // losses.
                float otherWinRate = ((float)otherTeamRecord.m_iVictories) / (float)(otherTeamRecord.m_iLoses + otherTeamRecord.m_iVictories) * 100f;

                otherTeamRecord.m_fWinRate = (int)System.Math.Floor(otherWinRate);
            }

        }
        
        /// <summary>
        /// Stores the controlled team's score and result on the current match, compares the result
        /// with its pattern the same way as for the enemy, advances its loop, counts the result and
        /// recomputes its win rate.
        /// </summary>
        private void RecordMatchResult(int oTeamAScore, int oTeamBScore, bool bHaveIwon)
        {
            int gameIndex = m_oPlayingSeasonTournament.m_iPlayingGameIndex;
            SeasonMatch oSeasonMatch = m_oPlayingSeasonTournament.m_oSeasonMatches[gameIndex];
            
            var playingTeam = m_oPlayingSeasonTournament.GetSelfTeamRecord();

            playingTeam.m_iSimulationTimes += 1;
            
            oSeasonMatch.m_bIsVictory = bHaveIwon; 
            oSeasonMatch.m_iTeamAScore = oTeamAScore;
            oSeasonMatch.m_iTeamBScore = oTeamBScore;
            
            var regularDraw = iStrenghtDraw[playingTeam.m_iTeamStrenght];
            // Computed on every call, but used only when the record is inverted.
            var invertedInded = regularDraw.Length - 1 - playingTeam.m_iStrenghtLoop;


            bool currentWinner = playingTeam.m_bIsInverted
                ? regularDraw[invertedInded]
                : regularDraw[playingTeam.m_iStrenghtLoop];


            // Mismatches feed the same owed counters as the enemy's, so both sides of the real
            // match can add results for the simulation to pay back.
            if (currentWinner)
            {
                if (!bHaveIwon)
                {
                    m_oSeasonManager.PlayingSeasonTournament.m_iOwedVictories++;
                }
            }
            else
            {
                if(bHaveIwon)
                    m_oSeasonManager.PlayingSeasonTournament.m_iOwedDefeats++;
                    
            }
     
            playingTeam.m_iStrenghtLoop++;
                
            if (playingTeam.m_iStrenghtLoop > 9)
            {
                playingTeam.m_iStrenghtLoop = 0;
            }
            
            // Both Register methods advance m_iPlayingGameIndex.
            if (bHaveIwon)
            {
                RegisterVictory(oSeasonMatch, playingTeam);
            }
            else
            {
                RegisterDefeat(oSeasonMatch, playingTeam);
            }

            // The index is reread after the increment, so it counts games played. For example, 5
            // victories with the index now at 8 give 62.5, floored to 62.
            gameIndex = m_oPlayingSeasonTournament.m_iPlayingGameIndex;
            float winRate = ((float)playingTeam.m_iVictories) / (float)gameIndex * 100f;
            
            DebugManager.log("Match result: " + winRate + " " + playingTeam.m_iVictories + " " + gameIndex, eLogFlags.TALREFEN);
            
            
            playingTeam.m_fWinRate = (int) System.Math.Floor(winRate);
        }
        
        /// <summary>
        /// The index advances even for a final game, which leaves wins and streak untouched.
        /// </summary>
        private void RegisterVictory(SeasonMatch oMatch, BasketTeamRecord oTeamRecord )
        {
            //Record the victory if the match is not the final game
            if (!oMatch.m_bIsFinalGame)
            {
                //record victory
                oTeamRecord.m_iVictories++;
                oTeamRecord.m_iStreak++;
            }
            
            m_oPlayingSeasonTournament.m_iPlayingGameIndex++;
            
        }
        
        /// <summary>
        /// Mirrors RegisterVictory: the index advances even when a final game skips the loss count.
        /// </summary>
        private void RegisterDefeat(SeasonMatch oMatch, BasketTeamRecord oTeamRecord )
        {
            //Record the defeat if the match is not the final game
            if (!oMatch.m_bIsFinalGame)
            {
                //record defeat
                oTeamRecord.m_iLoses++;
                oTeamRecord.m_iStreak = 0;
            }

            m_oPlayingSeasonTournament.m_iPlayingGameIndex++;
        }



        /// <summary>
        /// Writes one match per team into consecutive slots starting at gameIndex and advances it
        /// by reference, so the next call continues where this one stopped. For example, six teams
        /// starting at 16 fill slots 16 to 21 and leave gameIndex at 22. Writing past the 82
        /// prepared slots throws from the list indexer.
        /// </summary>
        private void SetUpMatches(List<BasketTeam> basketTeams, int playingTeamId, bool isHomePlaying, ref int gameIndex )
        {
            foreach (var basketTeam in basketTeams)
            {
                // A missing tournament is only logged, and the slot access below runs regardless.
                if (m_oPlayingSeasonTournament == null )
                {
                    Debug.LogError("No tournament selected, season manager cant create a new season because no tournament slot is selected");
                }
                
                int iGameIndexToSet = gameIndex;

                // At home, the controlled team is passed as the first team.
                if (isHomePlaying)
                {
                    // Each slot records its build-time position as its game index and is marked as
                    // a regular season game.
                    m_oPlayingSeasonTournament.m_oSeasonMatches[gameIndex].SetUpMatch(iGameIndexToSet, playingTeamId, basketTeam.m_iTeamUniqueId, false, eSeasonGamesType.RegularSeasonGame);
                }
                else
                {
                    m_oPlayingSeasonTournament.m_oSeasonMatches[gameIndex].SetUpMatch(iGameIndexToSet,  basketTeam.m_iTeamUniqueId,playingTeamId, false, eSeasonGamesType.RegularSeasonGame);
                }
                gameIndex++;
            }
        }






    }
}
