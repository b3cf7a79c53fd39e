/*
 * Runs a two-conference playoff bracket kept in PlayOffsManager's current tournament and its save
 * data. CreateTournament shuffles each conference, stores the seeding as round 0 and pairs teams
 * into matchups. Once a game is played, one of the simulate methods resolves the remaining
 * matchups of the current round with random scores. CheckForEndedRound then either builds the next
 * round or, when every matchup has reached its bracket limit, the finals. The round counter
 * m_iPlayOffsRoundState is shared state that each step reads and advances, and these steps can
 * re-enter one another until a human matchup is pending.
 */
namespace bounce
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Random = UnityEngine.Random;

    [CreateAssetMenu(fileName = "TournamentPlayOffs", menuName = "ScriptableObjects/TournamentPlayOffs", order = 0)]
    public class TournamentPlayOffs : TournamentSO
    {
        /// <summary>
        /// Both properties are evaluated again on every access, so they always read the current
        /// scene singleton and its current tournament.
        /// </summary>
        private PlayOffsManager m_oPlayOffsManager => SceneSingleton<PlayOffsManager>.Instance;
        private PlayOffsTournamentSaveData m_oSaveData => this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_PlayOffsTournamentSaveData;

        /// <summary>
        /// Each template has one entry per game of its series length (7, 5 or 3). A matchup with a
        /// human team gets a copy of the template that matches the best-of setting.
        /// </summary>
        private readonly bool[] m_aobLocalitySystemBO7 = { true, true, false, false, true, false, true };
        private readonly bool[] m_aobLocalitySystemBO5 = { true, true, false, false, true };
        private readonly bool[] m_aobLocalitySystemBO3 = { true, false, true };

        public override void InitializateNewTournamentEmptyData(ITournamentInitializationStrategyData mData = null)
        {
            
        }

        public override void CreateTournament(int iPlayingTeamID)
        {
            // Resets the round counter, so the seeding below is stored and paired as round 0.
            this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_iPlayOffsRoundState = 0;

            int iNumOfWestTeams = this.m_oPlayOffsManager.PlayingPlayOffsTournament.WesternPlayingTeamIds.Length;

            int[] eWesternTeams = new int[iNumOfWestTeams];
            // The eastern array is also sized by the western count, so both conferences must have
            // the same number of teams for CopyTo to fit.
            int[] eEasternTeams = new int[iNumOfWestTeams];

            this.m_oPlayOffsManager.PlayingPlayOffsTournament.EasternPlayingTeamIds.CopyTo(eEasternTeams, 0);
            this.m_oPlayOffsManager.PlayingPlayOffsTournament.WesternPlayingTeamIds.CopyTo(eWesternTeams, 0);
            UnityUtils.shuffle(eWesternTeams, 0, int.MaxValue);
            UnityUtils.shuffle(eEasternTeams, 0, int.MaxValue);

            this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_PlayOffsTournamentSaveData[
                    BasketTeam.eConference.WESTERN, 0, false] =
                eWesternTeams;

            this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_PlayOffsTournamentSaveData[
                    BasketTeam.eConference.EASTERN, 0, false] =
                eEasternTeams;

            this.CreateFirstRoundGames(eWesternTeams, eEasternTeams);

            // Persists the seeding and the first-round matchups together.
            SaveManager.save();
        }

        private void CreateFirstRoundGames(int[] oWesternTeams, int[] oEasternTeams)
        {
            int[] oWesternHumanTeams = this.m_oPlayOffsManager.PlayingPlayOffsTournament.WesternHumanTeams;
            int[] oEasternHumanTeams = this.m_oPlayOffsManager.PlayingPlayOffsTournament.EasternHumanTeams;

            this.CreateMatchUps(BasketTeam.eConference.WESTERN, oWesternTeams, oWesternHumanTeams, 0);
            this.CreateMatchUps(BasketTeam.eConference.EASTERN, oEasternTeams, oEasternHumanTeams, 0);
        }

        /// <summary>
        /// Pairs consecutive entries of oBracketTeams into matchups for one conference and round,
        /// e.g. [4, 9, 2, 7] gives 4 vs 9 and 2 vs 7. An odd last team stays in the buffer and is
        /// never paired.
        /// </summary>
        private void CreateMatchUps(BasketTeam.eConference oConference, int[] oBracketTeams, int[] oHumanTeams, int iRound)
        {
            PlayOffsManager oPlayOffsManager = SceneSingleton<PlayOffsManager>.Instance;

            int iBestOf =oPlayOffsManager.PlayingPlayOffsTournament.m_PlayOffsTournamentSaveData.matchMatchSettingsSaveData.m_oBestOf;
            bool[] aoLocalitySystem;

            switch (iBestOf)
            {
                case 7:
                    aoLocalitySystem = this.m_aobLocalitySystemBO7;
                    break;
                case 5:
                    aoLocalitySystem = this.m_aobLocalitySystemBO5;
                    break;
                case 3:
                    aoLocalitySystem = this.m_aobLocalitySystemBO3;
                    break;
                default:
                    // Any best-of value other than 3, 5 or 7 throws here, before any matchup is
                    // created.
                    throw new ArgumentOutOfRangeException();
            }
            
            List<int> oTeamsToMatchUp = new List<int>();
            
            foreach (int iBracketTeam in oBracketTeams)
            {
                oTeamsToMatchUp.Add(iBracketTeam);
                if (oTeamsToMatchUp.Count == 2)
                {
                    PlayOffsMatchUp oNewMatchUp = new PlayOffsMatchUp();

                    oNewMatchUp.m_eConferenceMatchUp = oConference;                    
                    oNewMatchUp.m_iRound = iRound;

                    bool bAIsHuman = oHumanTeams.Contains(oTeamsToMatchUp[0]);
                    bool bBIsHuman = oHumanTeams.Contains(oTeamsToMatchUp[1]);
                    
                    oNewMatchUp.m_oPlayerAdata = new Pair<bool, int>
                    {
                        First = bAIsHuman,
                        Second = oTeamsToMatchUp[0],
                    };
                    
                    oNewMatchUp.m_oPlayerBdata = new Pair<bool, int>
                    {
                        First = bBIsHuman,
                        Second = oTeamsToMatchUp[1],
                    };

                    // The locality copy and the advantage flag are set only when at least one side
                    // is human; all-AI matchups keep their defaults.
                    if (bAIsHuman || bBIsHuman)
                    {
                        // Cloned so that changing one matchup's locality array cannot affect the
                        // shared template or other matchups.
                        oNewMatchUp.m_aoLocalitySystem = (bool[]) aoLocalitySystem.Clone();
                        oNewMatchUp.m_bAHasAdvantage =
                            oPlayOffsManager.PlayingPlayOffsTournament.GetLocalityAdvantage(oTeamsToMatchUp[0],
                                oTeamsToMatchUp[1]);
                    }
                    
                    // Emptying the buffer makes the next two teams form a new pair.
                    oTeamsToMatchUp.Clear();
                    
                    oPlayOffsManager.PlayingPlayOffsTournament.AddMatchUp(oNewMatchUp, iRound, oConference);
                }
            }
        }

        public override void MarkMatchAsCompleted(MatchState oMatchState)
        {
        }

        /// <summary>
        /// Resolves the current round's unfinished all-AI matchups after a human game. The played
        /// matchup is removed first so it is not simulated; with null, Remove finds nothing and all
        /// candidates are simulated.
        /// </summary>
        public void SimulateNonHumanPlayOffsGames(PlayOffsMatchUp oPlayedMatchUp)
        {
            if (this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_bHasPlayOffsEnded)
                return;
            
            int iRound = this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_iPlayOffsRoundState;
            List<PlayOffsMatchUp> oCurrentRoundMatches = this.m_oPlayOffsManager.PlayingPlayOffsTournament
                .GetMatchUps(iRound).Where(match => match.m_iRound == iRound && !match.m_bIsMatchOver && !match.IsHumanMatchUp()).ToList();

            // With no AI games left, this can still be the moment the round ends, so the round-end
            // check runs before returning.
            if (oCurrentRoundMatches.Count == 0)
            {
                this.CheckForEndedRound();
                return;
            }
            
            oCurrentRoundMatches.Remove(oPlayedMatchUp);

            // The filter is evaluated lazily, so a matchup already over when the loop reaches it
            // is skipped.
            foreach (PlayOffsMatchUp oMatch in oCurrentRoundMatches.Where(oMatch => !oMatch.m_bIsMatchOver))
            {
                this.SimulateMatch(oMatch);
            }
            
            this.CheckForEndedRound();
            // Runs after the round check, so it looks at the round that may have just been
            // created.
            this.CheckForAllHumanRoundsEnded();
        }

        private void CheckForAllHumanRoundsEnded()
        {
            int iRound = this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_iPlayOffsRoundState;
            
            List<PlayOffsMatchUp> oCurrentRoundMatches = this.m_oPlayOffsManager.PlayingPlayOffsTournament
                .GetMatchUps(iRound).Where(match => match.IsHumanMatchUp() && !match.m_bIsMatchOver).ToList();

            if (oCurrentRoundMatches.Count == 0)
            {
                // No human series is open in this round, so the AI games are simulated again,
                // possibly round after round, until a human matchup is pending or
                // m_bHasPlayOffsEnded is set.
                this.SimulateNonHumanPlayOffsGames(null);
            }
        }

        /// <summary>
        /// Like SimulateNonHumanPlayOffsGames, but it also simulates human matchups, and it adds
        /// one to m_iSimulationTimes on every call, including calls it makes to itself.
        /// </summary>
        public void SimulateAllPlayOffsRounds(PlayOffsMatchUp oPlayedMatchUp)
        {
            if (this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_bHasPlayOffsEnded)
                return;

            this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_iSimulationTimes++;

            int iRound = this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_iPlayOffsRoundState;
            List<PlayOffsMatchUp> oCurrentRoundMatches = this.m_oPlayOffsManager.PlayingPlayOffsTournament
                .GetMatchUps(iRound).Where(match => match.m_iRound == iRound && !match.m_bIsMatchOver).ToList();

            // Unlike the non-human path, an empty round returns without the round-end check.
            if (oCurrentRoundMatches.Count == 0)
            {
                return;
            }

            oCurrentRoundMatches.Remove(oPlayedMatchUp);

            foreach (PlayOffsMatchUp oMatch in oCurrentRoundMatches.Where(oMatch => !oMatch.m_bIsMatchOver))
            {
                this.SimulateMatch(oMatch);
            }
            
            this.CheckForEndedRound();
            this.CheckForKeepSimulating();
        }

        private void CheckForKeepSimulating()
        {
            int iRound = this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_iPlayOffsRoundState;
            // Starts true and turns false when an unfinished human matchup is found in the current
            // round; only when it stays true does simulation go on.
            bool bHumanIsMatchingSomeone = true;
            foreach (PlayOffsMatchUp oMatch in this.m_oPlayOffsManager.PlayingPlayOffsTournament.GetMatchUps(iRound))
            {
                if (oMatch.IsHumanMatchUp() && !oMatch.m_bIsMatchOver)
                    bHumanIsMatchingSomeone = false;
            }
            
            if (bHumanIsMatchingSomeone)
                this.SimulateAllPlayOffsRounds(null);
        }

        /// <summary>
        /// Builds the next stage only after every matchup of the current round is over. If every
        /// matchup also has m_bMaxBracketReached, the finals are created; otherwise the next round
        /// is created. A round with no matchups leaves both flags true and so leads to the finals.
        /// </summary>
        private void CheckForEndedRound()
        {
            if (this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_bHasPlayOffsEnded)
                return;

            int iRound = this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_iPlayOffsRoundState;
            bool bAllGamesInCurrentRoundEnded = true;
            bool bAllGamesInBracketHadFinalWinner = true;
            
            foreach (PlayOffsMatchUp oMatch in this.m_oPlayOffsManager.PlayingPlayOffsTournament.GetMatchUps(iRound))
            {
                if (!oMatch.m_bIsMatchOver)
                {
                    bAllGamesInCurrentRoundEnded = false;
                    // The break skips the bracket flag for the remaining matchups, which is fine
                    // because an unfinished round returns before that flag is used.
                    break;
                }

                if (!oMatch.m_bMaxBracketReached)
                    bAllGamesInBracketHadFinalWinner = false;
            }

            if (!bAllGamesInCurrentRoundEnded)
                return;
            
            if (bAllGamesInBracketHadFinalWinner)
            {
                this.CreateFinalsGame();
            }
            else
            {
                this.CreateNextRoundGames();
            }
        }

        private void CreateNextRoundGames()
        {
            // The counter is advanced first, so the save-data lookups and new matchups below use
            // the new round number.
            this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_iPlayOffsRoundState++;
            DebugManager.log(this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_iPlayOffsRoundState.ToString(),
                eLogFlags.TALREFEN);

            int iRound = this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_iPlayOffsRoundState;
            
            // The third index is false, the same as for the round 0 seeding in CreateTournament.
            int[] aiWesternBracketTeams = this.m_oSaveData[BasketTeam.eConference.WESTERN, iRound, false];
            int[] aiEasternBracketTeams = this.m_oSaveData[BasketTeam.eConference.EASTERN, iRound, false];
            
            // From this round on, human team IDs come from the save data fields, while round 0
            // uses the tournament's WesternHumanTeams and EasternHumanTeams.
            this.CreateMatchUps(BasketTeam.eConference.WESTERN, aiWesternBracketTeams, 
                this.m_oSaveData.m_iWesternHumanPlayingTeamIDs, iRound);
            this.CreateMatchUps(BasketTeam.eConference.EASTERN, aiEasternBracketTeams, 
                this.m_oSaveData.m_iEasternHumanPlayingTeamIDs, iRound);

            iRound = this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_iPlayOffsRoundState;
            
            List<PlayOffsMatchUp> oCurrentRoundMatches = this.m_oPlayOffsManager.PlayingPlayOffsTournament
                .GetMatchUps(iRound).Where(match => match.m_iRound == iRound && !match.m_bIsMatchOver && match.IsHumanMatchUp()).ToList();

            // When the new round has no human matchup, it is simulated at once, which can advance
            // further rounds before the save below.
            if (oCurrentRoundMatches.Count == 0)
            {
                this.SimulateAllPlayOffsRounds(null);
            }
            
            SaveManager.save();
        }

        /// <summary>
        /// Advances the round one more time and switches the tournament to its Finals state, then
        /// builds a single matchup from two champion IDs.
        /// </summary>
        private void CreateFinalsGame()
        {
            DebugManager.log("Creating finals", eLogFlags.TALREFEN);
            this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_iPlayOffsRoundState++;
            this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_bFinals = true;
            this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_ePlayOffsState = ePlayOffsTournamentState.Finals;
            int iRound = this.m_oPlayOffsManager.PlayingPlayOffsTournament.m_iPlayOffsRoundState;
            
            PlayOffsMatchUp oNewMatchUp = new PlayOffsMatchUp();

            int[] oWesternHumanTeams = this.m_oPlayOffsManager.PlayingPlayOffsTournament.WesternHumanTeams;
            int[] oEasternHumanTeams = this.m_oPlayOffsManager.PlayingPlayOffsTournament.EasternHumanTeams;

            // Both finalists are read from the same save-data slot (EASTERN, round 0, third index
            // true), as entries 0 and 1.
            int iAchampTeam = this.m_oSaveData[BasketTeam.eConference.EASTERN, 0, true][0];
            int iBchampTeam = this.m_oSaveData[BasketTeam.eConference.EASTERN, 0, true][1];

            oNewMatchUp.m_iRound = iRound;
            // Side A is checked for a human team against the eastern list and side B against the
            // western list.
            oNewMatchUp.m_oPlayerAdata = new Pair<bool, int>
            {
                First = oEasternHumanTeams.Contains(iAchampTeam),
                Second = iAchampTeam,
            };
            
            oNewMatchUp.m_oPlayerBdata = new Pair<bool, int>
            {
                First = oWesternHumanTeams.Contains(iBchampTeam),
                Second = iBchampTeam,
            };
            
            int iBestOf =m_oPlayOffsManager.PlayingPlayOffsTournament.m_PlayOffsTournamentSaveData.matchMatchSettingsSaveData.m_oBestOf;
            bool[] aoLocalitySystem;

            switch (iBestOf)
            {
                case 7:
                    aoLocalitySystem = this.m_aobLocalitySystemBO7;
                    break;
                case 5:
                    aoLocalitySystem = this.m_aobLocalitySystemBO5;
                    break;
                case 3:
                    aoLocalitySystem = this.m_aobLocalitySystemBO3;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (oEasternHumanTeams.Contains(iAchampTeam) || oWesternHumanTeams.Contains(iBchampTeam))
            {
                oNewMatchUp.m_aoLocalitySystem = (bool[]) aoLocalitySystem.Clone();
                oNewMatchUp.m_bAHasAdvantage =
                    this.m_oPlayOffsManager.PlayingPlayOffsTournament.GetLocalityAdvantage(iAchampTeam, iBchampTeam);
            }
            
            // The finals matchup is stored under the WESTERN conference for the new round.
            SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.AddMatchUp(oNewMatchUp, iRound, BasketTeam.eConference.WESTERN);
                
            SaveManager.save();
        }

        /// <summary>
        /// Draws two scores from 80 to 140, since UnityEngine.Random.Range excludes the integer
        /// upper bound. A tie is broken in A's favour, e.g. 100 and 100 becomes 101 to 100.
        /// </summary>
        private void SimulateMatch(PlayOffsMatchUp oMatchUp)
        {
            int iRandomA = Random.Range(80, 141);
            int iRandomB = Random.Range(80, 141);

            if (iRandomA == iRandomB)
                iRandomA++;

            bool bAWins = iRandomA > iRandomB;

            oMatchUp.SetWinner(bAWins, iRandomA, iRandomB);
        }
    }
}
