/*
 * Runs the play-in stage of a season for the playing team: CreateTournament seeds round one for
 * both conferences from the ranked team lists, and each finished game of the playing team comes
 * back through MarkMatchAsCompleted. That result moves the play-in counters, and
 * CheckPlayInBracketState uses the starting seed plus those counters to pick the next step. The
 * next step can be simulating the games the playing team is not in with random winners, appending
 * its next game, or filling the last two playoff slots. A team that qualifies is handed to
 * SeasonManager for the playoffs; a team knocked out triggers a full playoff simulation and the
 * lost-season state. SimulateNonPlayerPlayIn resolves every play-in game at random and returns the
 * eight-slot seeding. All state lives in SeasonManager's PlayingSeasonTournament, reached through
 * the scene singleton, and InitializateNewTournamentEmptyData must run before CreateTournament.
 */
using System;
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "SeasonPlayIn", menuName = "ScriptableObjects/SeasonPlayIn", order = 0)]
    public class SeasonPlayIn : TournamentSO
    {
        private int[] m_oClassifiedTeamDrawSystem = { 0, 7, 3, 4, 2, 5, 1, 7 };

        /// <summary>
        /// Set in the Inspector on the asset; used only to simulate the remaining playoffs after
        /// the playing team is eliminated in the play-in.
        /// </summary>
        [SerializeField] private SeasonPlayOffs m_oSeasonPlayOffs;

        /// <summary>
        /// Reads the singleton on every access, so it reflects whatever tournament SeasonManager
        /// holds at that moment rather than a cached copy.
        /// </summary>
        private PlayInTournamentSaveData m_oPlayInTournamentSaveData => SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_sPlayInTournament;

        private SeasonManager m_oSeasonManager => SceneSingleton<SeasonManager>.Instance;

        /// <summary>
        /// Private and not marked SerializeField, so Unity does not serialize it with the asset; it
        /// only holds what the last InitializateNewTournamentEmptyData call passed in.
        /// </summary>
        private PlayOffsInitializationData m_oInitialData;

        public override void InitializateNewTournamentEmptyData(ITournamentInitializationStrategyData mData = null)
        {
            // `as` yields null when mData is null or not a PlayOffsInitializationData, and
            // CreateTournament then throws a NullReferenceException on its first read of
            // m_oInitialData.
            m_oInitialData = mData as PlayOffsInitializationData;
        }

        /// <summary>
        /// Records the playing team's one-based seed, seeds round one for both conferences,
        /// schedules the playing team's first play-in game and saves, in that order.
        /// </summary>
        public override void CreateTournament(int iPlayingTeamID)
        {
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_eSeasonTournamentState = eSeasonTournamentState.PlayIn;
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_eSeasonTournamentSubState = eSeasonSubState.RegularSeasonPlayInClassified;

            var m_iPlayerWestPosition = 0;
            // Looks up the playing team in the eastern ranking first and only falls back to the
            // western one when it is not found there.
            m_iPlayerWestPosition = Array.IndexOf(m_oInitialData.easternClassifiedTeam, iPlayingTeamID);

            if (m_iPlayerWestPosition == -1)
            {
                m_iPlayerWestPosition = Array.IndexOf(m_oInitialData.westernClassifiedTeam, iPlayingTeamID);
            }

            // Turns the zero-based index into a one-based seed, e.g. index 6 gives seed 7. A team
            // in neither list stays at -1 and becomes 0, which matches no case in
            // CheckPlayInBracketState.
            m_iPlayerWestPosition += 1;

            // Stored so CheckPlayInBracketState can tell seeds 7/8 from seeds 9/10 when later
            // results arrive.
            m_oPlayInTournamentSaveData.m_iPlayInStartPosition = m_iPlayerWestPosition;

            CreatePlayInFirstPhase(m_oInitialData.westernClassifiedTeam, m_oInitialData.easternClassifiedTeam);

            // Round-one slot 1 holds seeds 7 v 8 and slot 0 holds seeds 9 v 10, so seed 7 or 8
            // picks slot 1 and any other seed picks slot 0; e.g. seed 9 plays the teams at ranking
            // indices 8 and 9.
            int playerBracketIndex = m_iPlayerWestPosition == 7 || m_iPlayerWestPosition == 8 ? 1 : 0;

            // Only the playing team's own game enters m_oSeasonMatches; the other play-in games
            // stay in the bracket arrays and are given random winners later.
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches.Add(
                SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.PlayInBracket(true, 1, default, BasketTeam.eConference.EASTERN)[playerBracketIndex]);

            // Renumbers every match so its m_iGameIndex equals its position in the list that
            // RecordMatchResult indexes with m_iPlayingGameIndex.
            for (int i = 0; i < SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches.Count; i++)
            {
                SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches[i].m_iGameIndex = i;
            }

            SaveManager.save();
        }

        /// <summary>
        /// Builds both conferences' round-one games from ranking indices 6 to 9 and copies seeds 1
        /// to 6 into the classified arrays; each ranking needs at least ten entries and each
        /// classified array at least eight slots, since slot 7 is filled later.
        /// </summary>
        private void CreatePlayInFirstPhase(int[] oWesternTeams, int[] oEasternTeams)
        {
            SeasonTournament mPlayingSeasonTournament = SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament;

            // Escolhe a conferência que joga o Play-In
            int[] mTeams0 = mPlayingSeasonTournament.m_ePlayingConference == BasketTeam.eConference.EASTERN ? oEasternTeams : oWesternTeams;
            int[] mTeams1 = mPlayingSeasonTournament.m_ePlayingConference == BasketTeam.eConference.EASTERN ? oWesternTeams : oEasternTeams;

            // Fase 1 (chave 0 e 1 da conferência do jogador)
            mPlayingSeasonTournament.PlayInBracket(true, 1, default, BasketTeam.eConference.EASTERN)[0] = new SeasonMatch().SetTeams(mTeams0[8], mTeams0[9]).AsPlayIn();
            mPlayingSeasonTournament.PlayInBracket(true, 1, default, BasketTeam.eConference.EASTERN)[1] = new SeasonMatch().SetTeams(mTeams0[6], mTeams0[7]).AsPlayIn();

            // The false bracket flag receives the same two pairings for the other conference.
            mPlayingSeasonTournament.PlayInBracket(false, 1, default, BasketTeam.eConference.EASTERN)[0] = new SeasonMatch().SetTeams(mTeams1[8], mTeams1[9]).AsPlayIn();
            mPlayingSeasonTournament.PlayInBracket(false, 1, default, BasketTeam.eConference.EASTERN)[1] = new SeasonMatch().SetTeams(mTeams1[6], mTeams1[7]).AsPlayIn();

            // Writes into the existing save-data arrays, mapping seed 1 to slot 0, seed 4 to 2,
            // seed 5 to 3, seed 3 to 4, seed 6 to 5 and seed 2 to 6. Once slots 1 and 7 are
            // filled, adjacent slot pairs hold seeds 1 and 8, 4 and 5, 3 and 6, 2 and 7.
            m_oPlayInTournamentSaveData.m_iClassifiedEastTeam[0] = oEasternTeams[0];
            m_oPlayInTournamentSaveData.m_iClassifiedEastTeam[2] = oEasternTeams[3];
            m_oPlayInTournamentSaveData.m_iClassifiedEastTeam[3] = oEasternTeams[4];
            m_oPlayInTournamentSaveData.m_iClassifiedEastTeam[4] = oEasternTeams[2];
            m_oPlayInTournamentSaveData.m_iClassifiedEastTeam[5] = oEasternTeams[5];
            m_oPlayInTournamentSaveData.m_iClassifiedEastTeam[6] = oEasternTeams[1];

            // Same layout for the western conference.
            m_oPlayInTournamentSaveData.m_iClassifiedWestTeam[0] = oWesternTeams[0];
            m_oPlayInTournamentSaveData.m_iClassifiedWestTeam[2] = oWesternTeams[3];
            m_oPlayInTournamentSaveData.m_iClassifiedWestTeam[3] = oWesternTeams[4];
            m_oPlayInTournamentSaveData.m_iClassifiedWestTeam[4] = oWesternTeams[2];
            m_oPlayInTournamentSaveData.m_iClassifiedWestTeam[5] = oWesternTeams[5];
            m_oPlayInTournamentSaveData.m_iClassifiedWestTeam[6] = oWesternTeams[1];

        }

        /// <summary>
        /// Turns a finished match state into a result for the playing team: team 0's score is read
        /// as A, team 1's as B, and the higher score decides winner and loser.
        /// </summary>
        public override void MarkMatchAsCompleted(MatchState oMatchState)
        {
            BasketTeam winner = null;
            BasketTeam loser = null;

            int scoreTeamA = oMatchState.m_aiScore[0];
            int scoreTeamB = oMatchState.m_aiScore[1];

            int playingID = SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_iPlayingTeamID;

            if (scoreTeamA > scoreTeamB)
            {
                winner = oMatchState.m_aoTeam0;
                loser = oMatchState.m_aoTeam1;
            }
            else if (scoreTeamB > scoreTeamA)
            {
                winner = oMatchState.m_aoTeam1;
                loser = oMatchState.m_aoTeam0;
            }

            // Equal scores leave both null, so nothing is recorded or saved and the play-in
            // counters stay unchanged.
            if (winner == null || loser == null)
            {
                Debug.LogError("Error on season match ended, couldnt find the winner and loser team, verify match creation");
                return;
            }

            // A victory means the winner's unique id equals the playing team's id; every other
            // outcome counts as a defeat.
            bool bHaveIwon = winner.m_iTeamUniqueId == playingID;

            RecordMatchResult(scoreTeamA, scoreTeamB, bHaveIwon);

            // Runs after RecordMatchResult, so it also persists any game appended or seeding
            // written by CheckPlayInBracketState.
            SaveManager.save();

        }

        /// <summary>
        /// Writes the result onto the game at m_iPlayingGameIndex, updates the counters, and only
        /// then evaluates the bracket, because CheckPlayInBracketState branches on counters that
        /// must include this game; e.g. seed 8 winning its first game arrives there with 1 victory
        /// in 1 game.
        /// </summary>
        private void RecordMatchResult(int oTeamAScore, int oTeamBScore, bool bHaveIwon)
        {
            var m_iPlayingGameIndex = SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_iPlayingGameIndex;
            // The index is read before RegisterVictory or RegisterDefeat increments it, so the
            // result lands on the game just played.
            var oSeasonMatch = SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches[m_iPlayingGameIndex];

            oSeasonMatch.m_bIsVictory = bHaveIwon;

            oSeasonMatch.m_iTeamAScore = oTeamAScore;
            oSeasonMatch.m_iTeamBScore = oTeamBScore;

            if (bHaveIwon)
            {
                RegisterVictory();
            }
            else
            {
                RegisterDefeat();
            }

            CheckPlayInBracketState(oSeasonMatch);
        }

        /// <summary>
        /// Moves to the next scheduled game and counts this one, leaving m_iVictoriesInPlayIn
        /// unchanged.
        /// </summary>
        private void RegisterDefeat()
        {
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_iPlayingGameIndex++;
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_sPlayInTournament.m_iPlayInGamesCount++;
        }

        /// <summary>
        /// Same as RegisterDefeat plus one victory; together the two counters select the branch in
        /// CheckPlayInBracketState.
        /// </summary>
        private void RegisterVictory()
        {
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_iPlayingGameIndex++;
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_sPlayInTournament.m_iPlayInGamesCount++;
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_sPlayInTournament.m_iVictoriesInPlayIn++;
        }

        /// <summary>
        /// Branches on the starting seed and the (victories, games) pair after the latest game.
        /// Seeds 7/8: (1,1) qualifies as seed 7, (0,1) schedules a second game, (1,2) qualifies as
        /// seed 8, (0,2) eliminates. Seeds 9/10: (0,1) eliminates, (1,1) schedules a second game,
        /// (2,2) qualifies as seed 8, (1,2) eliminates. Any other seed or pair does nothing.
        /// </summary>
        private void CheckPlayInBracketState(SeasonMatch oMatch)
        {
            var m_ePlayingConference = m_oSeasonManager.PlayingSeasonTournament.m_ePlayingConference;
            var m_iPlayInStartPosition = m_oSeasonManager.PlayingSeasonTournament.m_sPlayInTournament.m_iPlayInStartPosition;
            var m_iPlayInGamesCount = m_oSeasonManager.PlayingSeasonTournament.m_sPlayInTournament.m_iPlayInGamesCount;
            var m_iVictoriesInPlayIn = m_oSeasonManager.PlayingSeasonTournament.m_sPlayInTournament.m_iVictoriesInPlayIn;

            var m_iPlayingTeamID = m_oSeasonManager.PlayingSeasonTournament.m_iPlayingTeamID;

            // These locals are references to the save-data arrays, not copies, so every write
            // below updates m_sPlayInTournament directly.
            var iClassifiedPlayerConferenceTeam = m_ePlayingConference == BasketTeam.eConference.EASTERN
                ? m_oSeasonManager.PlayingSeasonTournament.m_sPlayInTournament.m_iClassifiedEastTeam
                : m_oSeasonManager.PlayingSeasonTournament.m_sPlayInTournament.m_iClassifiedWestTeam;

            var iClassifiedNonPlayerConferenceTeam = m_ePlayingConference != BasketTeam.eConference.EASTERN
                ? m_oSeasonManager.PlayingSeasonTournament.m_sPlayInTournament.m_iClassifiedEastTeam
                : m_oSeasonManager.PlayingSeasonTournament.m_sPlayInTournament.m_iClassifiedWestTeam;

            switch (m_iPlayInStartPosition)
            {
                case 7:
                case 8:

                    if (m_iVictoriesInPlayIn == 1 && m_iPlayInGamesCount == 1)
                    {

                        DebugManager.log("YOU WERE ON 7 OR 8 POSITION YOU ADVANCE DIRECTLY", eLogFlags.DIEGO);

                        // The 9 v 10 game in the playing conference gets a random winner, and the
                        // finished game replaces slot 1 so its recorded scores are the ones kept.
                        int mNoPlayerWinnerFirstGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 1, default(bool), BasketTeam.eConference.EASTERN)[0].SetRandomWinner().GetWinner();
                        m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 1, default(bool), BasketTeam.eConference.EASTERN)[1] = oMatch;
                        // Read from oMatch, the game just played, so this is the 7 v 8 team the
                        // playing team beat.
                        int mNoPlayerLoserFirstGame = oMatch.GetLoser();

                        // Round two pairs the 9 v 10 winner with that loser and is resolved at
                        // once, since the playing team is not in it.
                        m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 2, default(bool), BasketTeam.eConference.EASTERN)[0] = new SeasonMatch().SetTeams(
                            mNoPlayerWinnerFirstGame,
                            mNoPlayerLoserFirstGame).SetRandomWinner().AsPlayIn();

                        int mNoPlayerWinnerSecondGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 2, default(bool), BasketTeam.eConference.EASTERN)[0].GetWinner();

                        // The playing team takes slot 7 (seed 7) and the round-two winner takes
                        // slot 1 (seed 8).
                        iClassifiedPlayerConferenceTeam[7] = m_iPlayingTeamID;
                        iClassifiedPlayerConferenceTeam[1] = mNoPlayerWinnerSecondGame;


                        // WE HANDLE NON PLAYER NOW

                        mNoPlayerWinnerFirstGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 1, default(bool), BasketTeam.eConference.EASTERN)[0].SetRandomWinner().GetWinner();
                        // The loser and winner of the other conference's slot 1 come from one draw.
                        mNoPlayerLoserFirstGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 1, default(bool), BasketTeam.eConference.EASTERN)[1].SetRandomWinner().GetLoser();
                        int mNoMatchWinner = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 1, default(bool), BasketTeam.eConference.EASTERN)[1].GetWinner();

                        // The other conference's round two uses the same pairing: its 9 v 10
                        // winner against its 7 v 8 loser.
                        m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 2, default(bool), BasketTeam.eConference.EASTERN)[0] = new SeasonMatch().SetTeams(
                            mNoPlayerWinnerFirstGame,
                            mNoPlayerLoserFirstGame).SetRandomWinner();

                        mNoPlayerWinnerSecondGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 2, default(bool), BasketTeam.eConference.EASTERN)[0].GetWinner();

                        // Fills the other conference's seeds 7 and 8 the same way.
                        iClassifiedNonPlayerConferenceTeam[7] = mNoMatchWinner;
                        iClassifiedNonPlayerConferenceTeam[1] = mNoPlayerWinnerSecondGame;

                        // Both eight-slot arrays are complete here, and they are mapped back to
                        // east and west by the playing conference before SeasonManager takes over.
                        PlayOffsInitializationData pPlayOffsFromPlayIn = new PlayOffsInitializationData();
                        pPlayOffsFromPlayIn.easternClassifiedTeam = m_ePlayingConference == BasketTeam.eConference.EASTERN ? iClassifiedPlayerConferenceTeam : iClassifiedNonPlayerConferenceTeam;
                        pPlayOffsFromPlayIn.westernClassifiedTeam = m_ePlayingConference != BasketTeam.eConference.EASTERN ? iClassifiedPlayerConferenceTeam : iClassifiedNonPlayerConferenceTeam;
                        pPlayOffsFromPlayIn.m_eSeasonSubState = eSeasonSubState.SeasonPlayOffsFromPlayIn;
                        m_oSeasonManager.AdvanceToPlayOffsFromPlayIn(pPlayOffsFromPlayIn);

                    }
                    else if (m_iVictoriesInPlayIn == 0 && m_iPlayInGamesCount == 1)
                    {
                        DebugManager.log("YOU LOST IN THE FIRST ROUND BECAUSE YOU WERE 7 OR 8 RANKING YOU STILL HAVE A CHANCE, CREATING SECOND BRACKET....", eLogFlags.DIEGO);

                        // The playing team lost the 7 v 8 game: the 9 v 10 game is simulated, and
                        // its winner becomes the playing team's round-two opponent.
                        int mNoPlayerWinnerFirstGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 1, default(bool), BasketTeam.eConference.EASTERN)[0].SetRandomWinner().GetWinner();
                        m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 1, default(bool), BasketTeam.eConference.EASTERN)[1] = oMatch;

                        // No winner is set, since the playing team plays this game itself.
                        m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 2, default(bool), BasketTeam.eConference.EASTERN)[0] = new SeasonMatch().SetTeams(
                            mNoPlayerWinnerFirstGame,
                            m_iPlayingTeamID).AsPlayIn();

                        // Appends the second game to the schedule; RegisterDefeat has already
                        // moved m_iPlayingGameIndex forward by one, and the loop below keeps each
                        // m_iGameIndex equal to its list position.
                        SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches.Add(new SeasonMatch()
                        {
                            m_iTeamAId = mNoPlayerWinnerFirstGame,
                            m_iTeamBId = m_iPlayingTeamID,
                            m_eSeasonGamesType = eSeasonGamesType.PlayInTournamentGame
                        });

                        for (int i = 0; i < SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches.Count; i++)
                        {
                            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches[i].m_iGameIndex = i;
                        }

                        // The other conference's round one is resolved now, while its round two is
                        // only set up; it is resolved when the playing team's second game ends.
                        int mNoPlayerWinnerSecondGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 1, default(bool), BasketTeam.eConference.EASTERN)[1].SetRandomWinner().GetWinner();
                        int mNoPlayerLoserFirstGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 1, default(bool), BasketTeam.eConference.EASTERN)[1].GetLoser();
                        mNoPlayerWinnerFirstGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 1, default(bool), BasketTeam.eConference.EASTERN)[0].SetRandomWinner().GetWinner();

                        m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 2, default(bool), BasketTeam.eConference.EASTERN)[0] = new SeasonMatch().SetTeams(
                            mNoPlayerWinnerFirstGame,
                            mNoPlayerLoserFirstGame).AsPlayIn();

                        // Both 7 v 8 winners become seed 7; in the playing conference that is the
                        // team that won oMatch.
                        iClassifiedNonPlayerConferenceTeam[7] = mNoPlayerWinnerSecondGame;
                        iClassifiedPlayerConferenceTeam[7] = oMatch.GetWinner();

                    }
                    else if (m_iVictoriesInPlayIn == 1 && m_iPlayInGamesCount == 2)
                    {
                        DebugManager.log("YOU WON IN THE SECOND BRACKET, YOU ADANCE AS 8 SEED", eLogFlags.DIEGO);

                        // The playing team won round two: the other conference's round two is
                        // resolved now, completing both sets of seeds.
                        int mNoPlayerWinnerSecondGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 2, default(bool), BasketTeam.eConference.EASTERN)[0].SetRandomWinner().GetWinner();

                        // Replaces the round-two entry set up earlier with the game actually
                        // played.
                        m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 2, default(bool), BasketTeam.eConference.EASTERN)[0] = oMatch;

                        iClassifiedNonPlayerConferenceTeam[1] = mNoPlayerWinnerSecondGame;
                        iClassifiedPlayerConferenceTeam[1] = m_iPlayingTeamID;

                        PlayOffsInitializationData pPlayOffsFromPlayIn = new PlayOffsInitializationData();
                        // Passes the save-data arrays themselves: slots 0 and 2 to 6 came from
                        // CreatePlayInFirstPhase, slot 7 from the (0,1) branch and slot 1 from
                        // just above.
                        pPlayOffsFromPlayIn.easternClassifiedTeam = m_oSeasonManager.PlayingSeasonTournament.m_sPlayInTournament.m_iClassifiedEastTeam;
                        pPlayOffsFromPlayIn.westernClassifiedTeam = m_oSeasonManager.PlayingSeasonTournament.m_sPlayInTournament.m_iClassifiedWestTeam;
                        pPlayOffsFromPlayIn.m_eSeasonSubState = eSeasonSubState.SeasonPlayOffsFromPlayIn;
                        m_oSeasonManager.AdvanceToPlayOffsFromPlayIn(pPlayOffsFromPlayIn);
                    }
                    else if (m_iVictoriesInPlayIn == 0 && m_iPlayInGamesCount == 2)
                    {
                        // The playing team lost both games and is out: the other conference's
                        // round two is resolved, and the playing conference's seed 8 is whoever
                        // won oMatch.
                        int mNoPlayerWinnerSecondGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 2, default(bool), BasketTeam.eConference.EASTERN)[0].SetRandomWinner().GetWinner();

                        m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 2, default(bool), BasketTeam.eConference.EASTERN)[0] = oMatch;

                        iClassifiedNonPlayerConferenceTeam[1] = mNoPlayerWinnerSecondGame;
                        iClassifiedPlayerConferenceTeam[1] = oMatch.GetWinner();

                        // Slot 1 for each conference is then written again from the round-two
                        // lookups that pass the conference explicitly.
                        m_oPlayInTournamentSaveData.m_iClassifiedEastTeam[1] = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 2, true,
                            BasketTeam.eConference.EASTERN)[0].GetWinner();
                        m_oPlayInTournamentSaveData.m_iClassifiedWestTeam[1] = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 2, true,
                            BasketTeam.eConference.WESTERN)[0].GetWinner();


                        // Assigns the same array references, so the play-off and play-in save data
                        // share one pair of seeding arrays.
                        m_oSeasonManager.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_iClassifiedEastTeamInOrder = m_oPlayInTournamentSaveData.m_iClassifiedEastTeam;
                        m_oSeasonManager.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_iClassifiedWestTeamInOrder = m_oPlayInTournamentSaveData.m_iClassifiedWestTeam;

                        // With the playing team out, the whole playoffs are simulated from that
                        // seeding and then the season is marked as lost in the play-in.
                        m_oSeasonPlayOffs.SimulateWholePlayOffs();

                        m_oSeasonManager.SetSeasonLostInPlayIn();
                    }

                    break;
                case 9:
                case 10:

                    if (m_iVictoriesInPlayIn == 0 && m_iPlayInGamesCount == 1)
                    {
                        DebugManager.log("YOU WERE 9 OR 10 POSITION YOU CANT MAKE IT TO PLAYOFFS", eLogFlags.DIEGO);

                        // The playing team lost the 9 v 10 game and is out, so every remaining
                        // play-in game in both conferences is simulated here.
                        m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 1, default(bool), BasketTeam.eConference.EASTERN)[0] = oMatch;
                        int mPlayerConferenceWinnerFirstGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 1, default(bool), BasketTeam.eConference.EASTERN)[1].SetRandomWinner().GetWinner();
                        int mPlayerConferenceLoserFirstGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 1, default(bool), BasketTeam.eConference.EASTERN)[1].GetLoser();

                        int mNoPlayerWinnerFirstGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 1, default(bool), BasketTeam.eConference.EASTERN)[0].SetRandomWinner().GetWinner();
                        int mNoPlayerLoserFirstGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 1, default(bool), BasketTeam.eConference.EASTERN)[1].SetRandomWinner().GetLoser();
                        int mNoMatchWinner = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 1, default(bool), BasketTeam.eConference.EASTERN)[1].GetWinner();

                        m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 2, default(bool), BasketTeam.eConference.EASTERN)[0] = new SeasonMatch().SetTeams(
                            mNoPlayerWinnerFirstGame,
                            mNoPlayerLoserFirstGame).SetRandomWinner().AsPlayIn();

                        // The playing conference's round two pairs the team that beat the playing
                        // team with the 7 v 8 loser.
                        m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 2, default(bool), BasketTeam.eConference.EASTERN)[0] = new SeasonMatch().SetTeams(
                            oMatch.GetWinner(),
                            mPlayerConferenceLoserFirstGame).SetRandomWinner().AsPlayIn();

                        // Slot 7 takes each conference's 7 v 8 winner and slot 1 each round-two
                        // winner, completing both arrays before the playoff simulation.
                        iClassifiedPlayerConferenceTeam[7] = mPlayerConferenceWinnerFirstGame;
                        iClassifiedNonPlayerConferenceTeam[7] = mNoMatchWinner;
                        iClassifiedPlayerConferenceTeam[1] = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 2, default(bool), BasketTeam.eConference.EASTERN)[0].GetWinner();
                        iClassifiedNonPlayerConferenceTeam[1] = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 2, default(bool), BasketTeam.eConference.EASTERN)[0].GetWinner();

                        m_oSeasonManager.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_iClassifiedEastTeamInOrder = m_oPlayInTournamentSaveData.m_iClassifiedEastTeam;
                        m_oSeasonManager.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_iClassifiedWestTeamInOrder = m_oPlayInTournamentSaveData.m_iClassifiedWestTeam;

                        m_oSeasonPlayOffs.SimulateWholePlayOffs();

                        m_oSeasonManager.SetSeasonLostInPlayIn();
                    }
                    else if (m_iVictoriesInPlayIn == 1 && m_iPlayInGamesCount == 1)
                    {
                        DebugManager.log("YOU WIN THE FIRST GAMES BEEING 10 OR 9 POSITION, YOU NEED TO WIN SECOND GAME NOW", eLogFlags.DIEGO);

                        // The playing team won the 9 v 10 game; storing oMatch keeps its scores,
                        // and the 7 v 8 game is simulated to find the next opponent.
                        m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 1, default(bool), BasketTeam.eConference.EASTERN)[0] = oMatch;
                        int mNoPlayerWinnerFirstGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 1, default(bool), BasketTeam.eConference.EASTERN)[1].SetRandomWinner().GetWinner();
                        int mNoPlayerLoserFirstGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 1, default(bool), BasketTeam.eConference.EASTERN)[1].GetLoser();

                        // The 7-versus-8 winner is seed 7; its loser is the user's second opponent.
                        iClassifiedPlayerConferenceTeam[7] = mNoPlayerWinnerFirstGame;

                        // Schedules the playing team against the 7 v 8 loser and mirrors it in the
                        // round-two bracket without a winner; the loop afterwards keeps
                        // m_iGameIndex aligned with list positions.
                        SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches.Add(new SeasonMatch()
                        {
                            m_iTeamAId = m_iPlayingTeamID,
                            m_iTeamBId = mNoPlayerLoserFirstGame,
                            m_eSeasonGamesType = eSeasonGamesType.PlayInTournamentGame
                        });

                        m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 2, default(bool), BasketTeam.eConference.EASTERN)[0] = new SeasonMatch().SetTeams(
                            m_iPlayingTeamID,
                            mNoPlayerLoserFirstGame).AsPlayIn();

                        for (int i = 0; i < SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches.Count; i++)
                        {
                            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches[i].m_iGameIndex = i;
                        }


                        // The other conference's round one is resolved and its round two only set
                        // up, to be resolved after the playing team's next game.
                        int mNoPlayerLoserFirstGame2 = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 1, default(bool), BasketTeam.eConference.EASTERN)[1].SetRandomWinner().GetLoser();
                        int mNoPlayerWinnerFirstGame2 = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 1, default(bool), BasketTeam.eConference.EASTERN)[1].GetWinner();
                        int mNoPlayerWinnerSecondGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 1, default(bool), BasketTeam.eConference.EASTERN)[0].SetRandomWinner().GetWinner();

                        m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 2, default(bool), BasketTeam.eConference.EASTERN)[0] = new SeasonMatch().SetTeams(
                            mNoPlayerWinnerSecondGame,
                            mNoPlayerLoserFirstGame2).AsPlayIn();

                        // Only the other conference's seed 7 is known at this point; both slot 1
                        // entries wait for round two.
                        iClassifiedNonPlayerConferenceTeam[7] = mNoPlayerWinnerFirstGame2;

                    }
                    else if (m_iVictoriesInPlayIn == 2 && m_iPlayInGamesCount == 2)
                    {
                        DebugManager.log("YOU WERE ON 9 OR 10 POSITION AND ADVANCED TO PLAYOFFS WINNING TWO GAMES", eLogFlags.DIEGO);

                        // The playing team won both games and becomes seed 8 in slot 1; the other
                        // conference's round two is resolved to fill its slot 1.
                        m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 2, default(bool), BasketTeam.eConference.EASTERN)[0] = oMatch;

                        int mNoPlayerWinnerSecondGame = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 2, default(bool), BasketTeam.eConference.EASTERN)[0].SetRandomWinner().GetWinner();

                        iClassifiedNonPlayerConferenceTeam[1] = mNoPlayerWinnerSecondGame;
                        iClassifiedPlayerConferenceTeam[1] = m_iPlayingTeamID;

                        PlayOffsInitializationData pPlayOffsFromPlayIn = new PlayOffsInitializationData();
                        pPlayOffsFromPlayIn.easternClassifiedTeam = m_oSeasonManager.PlayingSeasonTournament.m_sPlayInTournament.m_iClassifiedEastTeam;
                        pPlayOffsFromPlayIn.westernClassifiedTeam = m_oSeasonManager.PlayingSeasonTournament.m_sPlayInTournament.m_iClassifiedWestTeam;
                        pPlayOffsFromPlayIn.m_eSeasonSubState = eSeasonSubState.SeasonPlayOffsFromPlayIn;
                        m_oSeasonManager.AdvanceToPlayOffsFromPlayIn(pPlayOffsFromPlayIn);
                    }
                    else if (m_iVictoriesInPlayIn == 1 && m_iPlayInGamesCount == 2)
                    {
                        DebugManager.log("YOU WERE ON 9 OR 10 POSITION AND LOST IN SECOND PLAYOFFS ROUND", eLogFlags.DIEGO);

                        // The playing team lost round two: the other conference's round two is
                        // resolved, and slot 1 for both conferences is read back from the
                        // round-two lookups that pass the conference explicitly.
                        m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 2, default(bool), BasketTeam.eConference.EASTERN)[0] = oMatch;
                        m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(false, 2, default(bool), BasketTeam.eConference.EASTERN)[0].SetRandomWinner();

                        m_oPlayInTournamentSaveData.m_iClassifiedEastTeam[1] = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 2, true,
                            BasketTeam.eConference.EASTERN)[0].GetWinner();
                        m_oPlayInTournamentSaveData.m_iClassifiedWestTeam[1] = m_oSeasonManager.PlayingSeasonTournament.PlayInBracket(true, 2, true,
                            BasketTeam.eConference.WESTERN)[0].GetWinner();

                        // Shares the seeding arrays with the play-off save data before the
                        // remaining playoffs are simulated and the season is marked lost.
                        m_oSeasonManager.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_iClassifiedEastTeamInOrder = m_oPlayInTournamentSaveData.m_iClassifiedEastTeam;
                        m_oSeasonManager.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_iClassifiedWestTeamInOrder = m_oPlayInTournamentSaveData.m_iClassifiedWestTeam;

                        m_oSeasonPlayOffs.SimulateWholePlayOffs();

                        m_oSeasonManager.SetSeasonLostInPlayIn();
                    }
                    break;
            }
        }


        /// <summary>
        /// Resolves every play-in game in both conferences with random winners and rewrites oData:
        /// its ranking arrays are replaced by eight-slot seeding arrays, which are also stored in
        /// the play-in and play-off save data. Each ranking in oData needs at least ten teams.
        /// </summary>
        public void SimulateNonPlayerPlayIn(PlayOffsInitializationData oData)
        {
            var m_mPlayingSeasonTournament = SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament;

            var m_ePlayingConference = m_mPlayingSeasonTournament.m_ePlayingConference;
            var oPlayerConference = m_ePlayingConference == BasketTeam.eConference.EASTERN
                ? oData.easternClassifiedTeam
                : oData.westernClassifiedTeam;

            var oNonPlayerConference = m_ePlayingConference == BasketTeam.eConference.EASTERN
                ? oData.westernClassifiedTeam
                : oData.easternClassifiedTeam;

            // Copies are taken first because oData's arrays are replaced by new eight-element
            // arrays below, and seeds 1 to 6 are read from these copies.
            int[] auxWestern = new int[oData.westernClassifiedTeam.Length];
            int[] auxEastern = new int[oData.westernClassifiedTeam.Length];

            oData.westernClassifiedTeam.CopyTo(auxWestern, 0);
            oData.easternClassifiedTeam.CopyTo(auxEastern, 0);

            // The chained assignment stores the new match in the bracket and keeps a reference to
            // that same object for the round-two pairing; the true bracket flag receives the
            // playing conference's 9 v 10 in slot 0 and 7 v 8 in slot 1.
            var m_oNonPlayerConferencePlayInBracket00 =
            m_mPlayingSeasonTournament.PlayInBracket(true, 1, default(bool), BasketTeam.eConference.EASTERN)[0] =
                new SeasonMatch().SetTeams(oPlayerConference[8], oPlayerConference[9]).SetRandomWinner();

            var m_oNonPlayerConferencePlayInBracket01 =
            m_mPlayingSeasonTournament.PlayInBracket(true, 1, default(bool), BasketTeam.eConference.EASTERN)[1] =
                new SeasonMatch().SetTeams(oPlayerConference[6], oPlayerConference[7]).SetRandomWinner();

            // The false bracket flag receives the other conference's games in the same slot order.
            var m_oPlayerConferencePlayInBracket00 =
            m_mPlayingSeasonTournament.PlayInBracket(false, 1, default(bool), BasketTeam.eConference.EASTERN)[0] =
                new SeasonMatch().SetTeams(oNonPlayerConference[8], oNonPlayerConference[9]).SetRandomWinner();

            var m_oPlayerConferencePlayInBracket01 =
            m_mPlayingSeasonTournament.PlayInBracket(false, 1, default(bool), BasketTeam.eConference.EASTERN)[1] =
                new SeasonMatch().SetTeams(oNonPlayerConference[6], oNonPlayerConference[7]).SetRandomWinner();

            // New arrays are assigned to oData, so the original ranking arrays are left
            // unmodified.
            oData.easternClassifiedTeam = new int[8];
            oData.westernClassifiedTeam = new int[8];

            // EAST
            oData.easternClassifiedTeam[0] = auxEastern[0];
            // Same slot layout as CreatePlayInFirstPhase: seeds 1, 4, 5, 3, 6 and 2 go to slots 0,
            // 2, 3, 4, 5 and 6.
            oData.easternClassifiedTeam[2] = auxEastern[3];
            oData.easternClassifiedTeam[3] = auxEastern[4];
            oData.easternClassifiedTeam[4] = auxEastern[2];
            oData.easternClassifiedTeam[5] = auxEastern[5];
            oData.easternClassifiedTeam[6] = auxEastern[1];
            // Slot 7 for each conference is its 7 v 8 winner, read through the lookup that names
            // the conference.
            oData.easternClassifiedTeam[7] = m_mPlayingSeasonTournament.PlayInBracket(false, 1, true, BasketTeam.eConference.EASTERN)[1].GetWinner();
            oData.westernClassifiedTeam[7] = m_mPlayingSeasonTournament.PlayInBracket(false, 1, true, BasketTeam.eConference.WESTERN)[1].GetWinner();

            // WEST
            oData.westernClassifiedTeam[0] = auxWestern[0];
            oData.westernClassifiedTeam[2] = auxWestern[3];
            oData.westernClassifiedTeam[3] = auxWestern[4];
            oData.westernClassifiedTeam[4] = auxWestern[2];
            oData.westernClassifiedTeam[5] = auxWestern[5];
            oData.westernClassifiedTeam[6] = auxWestern[1];


            // Round two in each conference pairs the 9 v 10 winner with the 7 v 8 loser and is
            // resolved at once; its winner fills slot 1.
            m_mPlayingSeasonTournament.PlayInBracket(true, 2, default, BasketTeam.eConference.EASTERN)[0] = new SeasonMatch().SetTeams(
                    m_oNonPlayerConferencePlayInBracket00.GetWinner(),
                    m_oNonPlayerConferencePlayInBracket01.GetLoser()).SetRandomWinner();

            m_mPlayingSeasonTournament.PlayInBracket(false, 2, default, BasketTeam.eConference.EASTERN)[0] = new SeasonMatch().SetTeams(
                 m_oPlayerConferencePlayInBracket00.GetWinner(),
                 m_oPlayerConferencePlayInBracket01.GetLoser()).SetRandomWinner();

            oData.easternClassifiedTeam[1] = m_mPlayingSeasonTournament.PlayInBracket(false, 2, true, BasketTeam.eConference.EASTERN)[0].GetWinner();
            oData.westernClassifiedTeam[1] = m_mPlayingSeasonTournament.PlayInBracket(false, 2, true, BasketTeam.eConference.WESTERN)[0].GetWinner();

            // The same two arrays end up on oData, in the play-in save data and in the play-off
            // save data, so all three refer to one pair of arrays.
            m_mPlayingSeasonTournament.m_sPlayInTournament.m_iClassifiedEastTeam = oData.easternClassifiedTeam;
            m_mPlayingSeasonTournament.m_sPlayInTournament.m_iClassifiedWestTeam = oData.westernClassifiedTeam;

            m_mPlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_iClassifiedEastTeamInOrder = oData.easternClassifiedTeam;
            m_mPlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_iClassifiedWestTeamInOrder = oData.westernClassifiedTeam;
        }

    }
}
