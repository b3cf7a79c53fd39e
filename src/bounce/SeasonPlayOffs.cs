/*
 * Runs a season's playoffs as a ScriptableObject tournament strategy. It keeps the classified
 * teams of each conference, builds and simulates the bracket rounds in the tournament's playoff
 * save data, and schedules the playing team's seven-game series in the season match list.
 * InitializateNewTournamentEmptyData must run before CreateTournament, because CreateTournament
 * reads the team arrays stored by the first call. After each game, MarkMatchAsCompleted records
 * the result and checks the round state from 1 to 4 against the win and loss counters. From that
 * check it either steps the other series, moves the playing team into the next round, or simulates
 * the rest of the bracket and ends the season. All shared state lives on the SeasonManager
 * singleton's PlayingSeasonTournament, and home and away order comes from m_aobLocalitySystem.
 */
using System;
using System.Linq;
using UnityEngine;
namespace bounce
{
    /// <summary>
    /// Registers the asset in Unity's Assets &gt; Create menu under
    /// ScriptableObjects/SeasonPlayOffs, so a designer can create an instance of this tournament.
    /// </summary>
    [CreateAssetMenu(fileName = "SeasonPlayOffs", menuName = "ScriptableObjects/SeasonPlayOffs", order = 0)]
    public class SeasonPlayOffs : TournamentSO
    {
        /// Field that contains the initial data of every clasification for start the playoffs
        private PlayOffsInitializationData m_oInitialData;

        /// <summary>
        /// Method for give the parameters to start de season from the last sub state
        /// </summary>
        /// <param name="mData"></param>
        public override void InitializateNewTournamentEmptyData(ITournamentInitializationStrategyData mData = null)
        {
            // The cast uses as, so an argument of any other type leaves m_oInitialData null.
            // CreateTournament later reads the eastern and western classified arrays from this
            // field.
            m_oInitialData = mData as PlayOffsInitializationData;
            // The sub state is copied from the initialization data first. The main state is then
            // forced to PlayOffs, so the season resumes inside the playoffs at that sub state.
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_eSeasonTournamentSubState = m_oInitialData.m_eSeasonSubState;
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_eSeasonTournamentState = eSeasonTournamentState.PlayOffs;
        }

        /// <summary>
        /// Creates a new instance of play offs
        /// </summary>
        public override void CreateTournament(int iPlayingTeamID)
        {
            // Get the conference of the team with the clasified teams for the current conference
            BasketTeam.eConference eConference = SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_ePlayingConference;

            // Copies both ordered classifications into the save data. SimulateWholePlayOffs
            // rebuilds the first round from these saved arrays, not from m_oInitialData.
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_iClassifiedEastTeamInOrder = m_oInitialData.easternClassifiedTeam;
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_iClassifiedWestTeamInOrder = m_oInitialData.westernClassifiedTeam;

            // Set the current playoffs state attribute to the FirstRound(the default state)
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.GetPlayOffsState = 1;

            // Logs how many teams each conference sends to the playoffs, under the TALREFEN log
            // flag.
            DebugManager.log(m_oInitialData.easternClassifiedTeam.Length.ToString(), eLogFlags.TALREFEN);
            DebugManager.log(m_oInitialData.westernClassifiedTeam.Length.ToString(), eLogFlags.TALREFEN);

            // Create the first round matches of both conferences
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.SetUpFirstRound(m_oInitialData.westernClassifiedTeam, m_oInitialData.easternClassifiedTeam);

            // Create the match that has to been played in the playoffs according to the team and its conference
            int[] aiConferenceTeams = eConference == BasketTeam.eConference.EASTERN ? m_oInitialData.easternClassifiedTeam
                : m_oInitialData.westernClassifiedTeam;

            // Get the rival team of the playing team
            int iTeamOrderInConference = Array.IndexOf(aiConferenceTeams, iPlayingTeamID);
            // Teams are paired by adjacent slots in the conference array: 0 with 1, 2 with 3, and
            // so on. For example, index 4 gives rival index 5, and index 3 gives rival index 2.
            // The array order therefore decides every first-round pairing.
            int iRivalOrderInConference = iTeamOrderInConference % 2 == 0 ? iTeamOrderInConference + 1 : iTeamOrderInConference - 1;
            // The rival's id is read from the same conference array, using the paired index.
            int iRivalTeamId = aiConferenceTeams[iRivalOrderInConference];

            // Both win records are fetched so the playing team's home pattern can be chosen from
            // regular-season victories.
            BasketTeamRecord roOpponentRecord = SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.GetTeamRecord(iRivalTeamId);
            BasketTeamRecord roMyRecord = SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.GetSelfTeamRecord();

            // True means the playing team gets the pattern given to the better record.
            bool haveAHigherRecord;
            // Only the victory counts are compared; losses are not read.
            if (roMyRecord.m_iVictories > roOpponentRecord.m_iVictories)
            {
                haveAHigherRecord = true;
            }
            else
            {
                // With fewer victories the flag is false. With equal victories Unity's integer
                // Random.Range(0, 2) returns 0 or 1, so the tie is settled by an even coin flip.
                haveAHigherRecord = roMyRecord.m_iVictories != roOpponentRecord.m_iVictories ? false : UnityEngine.Random.Range(0, 2) == 0;
            }

            // Schedules all seven possible games of the series up front. Games left over when the
            // series ends are removed later by the Advance methods.
            for (int i = 0; i < 7; ++i)
            {
                // Each game number from 0 to 6 reads its own flag from m_aobLocalitySystem.
                bool bIvisaLocality = m_aobLocalitySystem[i];
                // When the flag equals haveAHigherRecord, the rival becomes team A. Example: with
                // haveAHigherRecord true, the rival is team A in games 0, 1, 4 and 6, and the
                // playing team is team A in games 2, 3 and 5. With false the two sides swap.
                SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches.Add
                    (
                        new SeasonMatch
                        {
                            m_iTeamAId = bIvisaLocality == haveAHigherRecord ? aiConferenceTeams[iRivalOrderInConference] : iPlayingTeamID,
                            m_iTeamBId = bIvisaLocality == haveAHigherRecord ? iPlayingTeamID : aiConferenceTeams[iRivalOrderInConference],
                            m_eSeasonGamesType = eSeasonGamesType.PlayoffsGame
                        }
                    );
            }

            // Renumbers every match so m_iGameIndex equals its list position. RecordMatchResult
            // indexes the list with m_iPlayingGameIndex, and the Advance methods remove games by
            // this index, so the two must stay in step.
            for (int i = 0; i < SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches.Count; ++i)
            {
                SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches[i].m_iGameIndex = i;
            }

            // Persists the new bracket, the classification arrays and the scheduled series.
            SaveManager.save();
        }

        
        /// <summary>
        /// Called after a game of the series is played. It finds the winner from the final score,
        /// stores the game in the bracket data and the match list, and then checks whether the
        /// round or season changes.
        /// </summary>
        public override void MarkMatchAsCompleted(MatchState oMatchState)
        {
            // Both stay null when the scores are equal. The check below then returns before
            // anything is recorded.
            BasketTeam oMatchWinner = null;
            BasketTeam oMatchLoser = null;

            // Score index 0 belongs to m_aoTeam0 and index 1 to m_aoTeam1, so the comparisons
            // below map scores to teams.
            int iAScore = oMatchState.m_aiScore[0];
            int iBScore = oMatchState.m_aiScore[1];
            // The playing team's id and conference are read here, because the win test and the
            // bracket save both need them.
            int iMyTeamId = SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_iPlayingTeamID;
            BasketTeam.eConference eCurrentConference = SceneSingleton<SeasonManager>.Instance.
                                                            PlayingSeasonTournament.m_ePlayingConference;

            // A strictly higher score wins. Equal scores fall through with no winner.
            if (iAScore > iBScore)
            {
                oMatchWinner = oMatchState.m_aoTeam0;
                oMatchLoser = oMatchState.m_aoTeam1;
            }
            else if (iBScore > iAScore)
            {
                oMatchWinner = oMatchState.m_aoTeam1;
                oMatchLoser = oMatchState.m_aoTeam0;
            }

            // A tied game or a missing team ends the call without touching any counter or the
            // match index.
            if (oMatchWinner == null || oMatchLoser == null)
            {
                return;
            }

            // The playing team's result is decided by the winner's unique id, not by whether it
            // was team A or team B.
            bool bHaveIwin = oMatchWinner.m_iTeamUniqueId == iMyTeamId;

            // Stores the game in the playoff bracket data for the playing team's conference, with
            // both raw scores.
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.SavePlayOffsGame(bHaveIwin, iMyTeamId, iAScore, iBScore, eCurrentConference);

            // Updates the match and the counters before the bracket check. The check reads the
            // counters, so this order decides whether a fourth win or loss is seen in the same
            // call.
            RecordMatchResult(iAScore, iBScore, bHaveIwin);

            // Check if round or season are completed and create a notification
            CheckPlayOffsBracketState();
        }

        /// <summary>
        /// Checks it the current round of play offs its completed or not and changes the current round for the coorrespondant.
        /// </summary>
        private void CheckPlayOffsBracketState()
        {
            // Takes a snapshot of the counters after RecordMatchResult has updated them for the
            // game just played.
            SeasonManager oSeason = SceneSingleton<SeasonManager>.Instance;
            SeasonTournament oTournament = oSeason.PlayingSeasonTournament;
            int iPlayingTeamId = oTournament.m_iPlayingTeamID;

            // State values 1 to 4 stand for first round, second round, conference finals and
            // finals. CreateTournament sets 1, and SetNewPlayOffsState adds one per round won.
            int iPlayOffsCurrentState = oTournament.GetPlayOffsState;
            int iPlayOffsVictories = oTournament.GetPlayOffsVictories;
            int iPlayOffsLoses = oTournament.GetPlayOffsLoses;


            // Depending in the state the action will differ
            switch (iPlayOffsCurrentState)
            {
                // Currently playing 1on8
                case 1:
                    // Check if play off round 1on8 is finished
                    if (iPlayOffsVictories == 4)
                    {
                        // If the player has won advance to next round(1on4)
                        oTournament.mOPlayingSeasonPlayOffTournamentSaveData.SimulateRoundStep(1, iPlayingTeamId, true);
                        // This is called after the round-1 step with true, because it reads the
                        // winner of every first-round match to build the second round.
                        AdvanceToSecondPlayOffsRound();
                        // The notification is queued on the tournament, not shown here.
                        oTournament.m_oPendingSeasonNotificationTypes.Add(eSeasonNotificationType.PlayOffsSecondRoundClassification);
                    }
                    else if (iPlayOffsLoses == 4)
                    {
                        // Simulate the remaining rounds
                        oTournament.mOPlayingSeasonPlayOffTournamentSaveData.SimulateRoundStep(1, iPlayingTeamId, true);

                        // Get the winners of the current round
                        int[] aiWesternConferenceWinners = (from oMatch in oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_aoWesternFirstRound
                                                            select oMatch.GetWinner()).ToArray();

                        // After a fourth loss, the rest of the bracket is played out round by
                        // round. The winners of each round set up the next round, which is then
                        // simulated, until the finals are decided.
                        int[] aiEasternConferenceWinners = (from oMatch in oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_aoEasternFirstRound
                                                            select oMatch.GetWinner()).ToArray();

                        // ToArray on an existing array returns a new array, so the bracket gets
                        // copies of the winner lists.
                        SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.SetUpSecondRound
                            (aiWesternConferenceWinners.ToArray(), aiEasternConferenceWinners.ToArray());

                        // The second round has no playing team in it now, but the id is still
                        // passed to the simulation step.
                        oTournament.mOPlayingSeasonPlayOffTournamentSaveData.SimulateRoundStep(2, iPlayingTeamId, true);

                        aiWesternConferenceWinners = (from oMatch in oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_aoWesternSecondRound
                                                      select oMatch.GetWinner()).ToArray();

                        aiEasternConferenceWinners = (from oMatch in oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_aoEasternSecondRound
                                                      select oMatch.GetWinner()).ToArray();

                        // Second-round winners feed the third round, one match per conference.
                        SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.SetUpThirdRound(aiWesternConferenceWinners.ToArray(),
                                                                                                                        aiEasternConferenceWinners.ToArray());

                        oTournament.mOPlayingSeasonPlayOffTournamentSaveData.SimulateRoundStep(3, iPlayingTeamId, true);

                        // The third round holds a single match per conference, so each winner list
                        // has one entry.
                        aiWesternConferenceWinners = new int[] { oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_oWesternThridRound.GetWinner() };
                        aiEasternConferenceWinners = new int[] { oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_oEasternThridRound.GetWinner() };

                        // SetUpFinals takes the eastern champion first and the western champion
                        // second, the same order AdvanceToPlayOffsFinals uses.
                        SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.SetUpFinals(aiEasternConferenceWinners[0], aiWesternConferenceWinners[0]);

                        oTournament.mOPlayingSeasonPlayOffTournamentSaveData.SimulateRoundStep(4, iPlayingTeamId, true);

                        // Ends the season with the lost-in-playoffs notification after the whole
                        // bracket has been decided.
                        oSeason.SetSeasonEndedAndAddNotificationType(eSeasonNotificationType.SeasonLostInPlayOffs);
                    }
                    else
                    {
                        // Simulate a step of the current round
                        oTournament.mOPlayingSeasonPlayOffTournamentSaveData.SimulateRoundStep(1, iPlayingTeamId, false);
                    }
                    // In the else branch neither counter has reached four, so the series goes on.
                    // Only one step of round 1 is simulated for the other series, with false.
                    break;

                // Second round. Same three outcomes as round 1, but a loss replays the bracket
                // from the second round onward.
                case 2:
                    // Check if play off round 1on4 is finished
                    if (iPlayOffsVictories == 4)
                    {
                        // The round-2 step with true comes first, because
                        // AdvanceToThirdPlayOffsRound reads the second-round winners.
                        oTournament.mOPlayingSeasonPlayOffTournamentSaveData.SimulateRoundStep(2, iPlayingTeamId, true);
                        // If the player has won advance to next round(1on2)
                        AdvanceToThirdPlayOffsRound();

                        // Queued after the advance, so the third round is already built when the
                        // notification is handled.
                        oTournament.m_oPendingSeasonNotificationTypes.Add(eSeasonNotificationType.PlayOffsThirdRoundClassification);
                    }
                    else if (iPlayOffsLoses == 4)
                    {
                        // Simulate the remaining rounds
                        oTournament.mOPlayingSeasonPlayOffTournamentSaveData.SimulateRoundStep(2, iPlayingTeamId, true);

                        // Get the winners of the current round
                        int[] aiWesternConferenceWinners = (from oMatch in oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_aoWesternSecondRound
                                                            select oMatch.GetWinner()).ToArray();

                        // Winners of both conferences' second rounds build the third round.
                        int[] aiEasternConferenceWinners = (from oMatch in oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_aoEasternSecondRound
                                                            select oMatch.GetWinner()).ToArray();

                        // From here the cascade matches the one in round 1, starting one round
                        // later.
                        SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.SetUpThirdRound(aiWesternConferenceWinners.ToArray(),
                                                                                                                        aiEasternConferenceWinners.ToArray());

                        // Decides both conference finals.
                        oTournament.mOPlayingSeasonPlayOffTournamentSaveData.SimulateRoundStep(3, iPlayingTeamId, true);

                        // Each conference final produces one winner.
                        aiWesternConferenceWinners = new int[] { oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_oWesternThridRound.GetWinner() };
                        aiEasternConferenceWinners = new int[] { oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_oEasternThridRound.GetWinner() };

                        // Eastern winner first, western winner second.
                        SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.SetUpFinals(aiEasternConferenceWinners[0], aiWesternConferenceWinners[0]);

                        // Decides the finals, which the playing team is no longer in.
                        oTournament.mOPlayingSeasonPlayOffTournamentSaveData.SimulateRoundStep(4, iPlayingTeamId, true);

                        // Ends the season with the lost-in-playoffs notification.
                        oSeason.SetSeasonEndedAndAddNotificationType(eSeasonNotificationType.SeasonLostInPlayOffs);
                    }
                    else
                    {
                        // Simulate a step of the current round
                        oTournament.mOPlayingSeasonPlayOffTournamentSaveData.SimulateRoundStep(2, iPlayingTeamId, false);
                    }

                    // Neither side has four wins yet, so one more step of round 2 was simulated.
                    break;

                // Conference finals. A win leads to the finals, and a loss only needs the finals
                // simulated.
                case 3:
                    // Check if the conference finals are finished
                    if (iPlayOffsVictories == 4)
                    {
                        // The round-3 step with true comes first, because AdvanceToPlayOffsFinals
                        // reads both third-round winners.
                        oTournament.mOPlayingSeasonPlayOffTournamentSaveData.SimulateRoundStep(3, iPlayingTeamId, true);
                        // If the player has won advance to the finals
                        AdvanceToPlayOffsFinals();

                        // Queues the notification that the playing team has reached the finals.
                        oTournament.m_oPendingSeasonNotificationTypes.Add(eSeasonNotificationType.PlayOffsFinalsClassification);
                    }
                    else if (iPlayOffsLoses == 4)
                    {
                        // Simulate the remaining rounds
                        oTournament.mOPlayingSeasonPlayOffTournamentSaveData.SimulateRoundStep(3, iPlayingTeamId, true);

                        // The other conference's final is decided by the step just before, so both
                        // winners can be read.
                        int[] aiWesternConferenceWinners = new int[] { oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_oWesternThridRound.GetWinner() };
                        int[] aiEasternConferenceWinners = new int[] { oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_oEasternThridRound.GetWinner() };

                        // Eastern winner first, western winner second.
                        SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.SetUpFinals(aiEasternConferenceWinners[0], aiWesternConferenceWinners[0]);

                        oTournament.mOPlayingSeasonPlayOffTournamentSaveData.SimulateRoundStep(4, iPlayingTeamId, true);

                        // Ends the season with the lost-in-playoffs notification.
                        oSeason.SetSeasonEndedAndAddNotificationType(eSeasonNotificationType.SeasonLostInPlayOffs);
                    }
                    else
                    {
                        // Simulate a step of the current round
                        oTournament.mOPlayingSeasonPlayOffTournamentSaveData.SimulateRoundStep(3, iPlayingTeamId, false);
                    }
                    // The conference finals are still open, so one more step of round 3 was
                    // simulated.
                    break;

                // Finals. Only the playing team's series is left, so no bracket step is simulated
                // here.
                case 4:
                    // Check if the finals are finished
                    if (iPlayOffsVictories == 4)
                    {
                        // A fourth finals win queues the victory notification.
                        oTournament.m_oPendingSeasonNotificationTypes.Add(eSeasonNotificationType.PlayoffsVictory);
                        // Passes the finals series result, for example 4 wins and 2 losses.
                        oSeason.RecordSeasonChampionship(iPlayOffsVictories, iPlayOffsLoses);
                    }
                    else if (iPlayOffsLoses == 4)
                    {
                        // A fourth finals loss ends the season as runner-up.
                        oSeason.SetSeasonEndedAndAddNotificationType(eSeasonNotificationType.PlayoffsSecondPlace);
                    }
                    // There is no default case, so any other state value leaves everything
                    // unchanged.
                    break;
            }
        }

        /// <summary>
        /// Distributes the winner teams at the first round in second round games
        /// </summary>
        private void AdvanceToSecondPlayOffsRound()
        {
            // Advance to the next play offs round
            SetNewPlayOffsState();

            // Moves the playing team into the second round after a series win. It rebuilds the
            // bracket round from the first-round winners and replaces the leftover games with a
            // new seven-game series.
            SeasonManager oSeason = SceneSingleton<SeasonManager>.Instance;
            int iPlayerTeamId = oSeason.PlayingSeasonTournament.m_iPlayingTeamID;
            // The conference decides which winner list holds the playing team's next rival.
            BasketTeam.eConference eCurrentConference = oSeason.PlayingSeasonTournament.m_ePlayingConference;

            // Get the winners of the first round
            int[] aiWesternConferenceWinners = (from oMatch in oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_aoWesternFirstRound
                                                select oMatch.GetWinner()).ToArray();

            // One winner per first-round match, kept in match order. The adjacent-slot pairing
            // below depends on that order.
            int[] aiEasternConferenceWinners = (from oMatch in oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_aoEasternFirstRound
                                                select oMatch.GetWinner()).ToArray();

            // Builds the second-round matches in the save data from both winner lists, western
            // first.
            oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.SetUpSecondRound(aiWesternConferenceWinners.ToArray(), aiEasternConferenceWinners.ToArray());

            // Removes every scheduled game whose index is at or after the current one; these are
            // the unplayed games of the finished series. Example: a series scheduled at 10 to 16
            // and won in four games leaves the index at 14. Games 14, 15 and 16 are removed, and
            // the new series is appended at 14 to 20.
            int[] aoConferenceWinners;

            // Remove future scheduled games
            oSeason.PlayingSeasonTournament.m_oSeasonMatches.RemoveAll(match => match.m_iGameIndex >= SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_iPlayingGameIndex);

            // Get the match that has to been played in the playoffs according to the team and its conference
            aoConferenceWinners = eCurrentConference == BasketTeam.eConference.EASTERN
                ? aiEasternConferenceWinners : aiWesternConferenceWinners;

            // Get the rival team of the playing team
            var iTeamOrderInConference = Array.IndexOf(aoConferenceWinners, iPlayerTeamId);
            // Uses the same adjacent pairing as the first round. Winners of matches 0 and 1 meet,
            // then winners of 2 and 3.
            var iRivalOrderInConference = iTeamOrderInConference % 2 == 0 ? iTeamOrderInConference + 1 : iTeamOrderInConference - 1;
            // Reads the rival's id from the paired slot.
            var iRivalTeamId = aoConferenceWinners[iRivalOrderInConference];

            // Compares regular-season victories again for the new series' home pattern.
            BasketTeamRecord roOpponentRecord = SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.GetTeamRecord(iRivalTeamId);
            BasketTeamRecord roMyRecord = SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.GetSelfTeamRecord();

            // More victories gives true, fewer gives false, and a tie is a coin flip, as in
            // CreateTournament.
            bool haveAHigherRecord;
            if (roMyRecord.m_iVictories > roOpponentRecord.m_iVictories)
            {
                haveAHigherRecord = true;
            }
            else
            {
                haveAHigherRecord = roMyRecord.m_iVictories != roOpponentRecord.m_iVictories ? false : UnityEngine.Random.Range(0, 2) == 0;
            }

            // Appends seven games for the new series, with sides swapped by the same locality
            // rule.
            for (int i = 0; i < 7; ++i)
            {
                bool bIvisaLocality = m_aobLocalitySystem[i];
                SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches.Add
                    (
                        new SeasonMatch
                        {
                            m_iTeamAId = bIvisaLocality == haveAHigherRecord ? aoConferenceWinners[iRivalOrderInConference] : iPlayerTeamId,
                            m_iTeamBId = bIvisaLocality == haveAHigherRecord ? iPlayerTeamId : aoConferenceWinners[iRivalOrderInConference],
                            m_eSeasonGamesType = eSeasonGamesType.PlayoffsGame
                        }
                    );
            }

            // Renumbers all matches after the removal and append, so m_iGameIndex again equals
            // list position.
            for (int i = 0; i < SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches.Count; ++i)
            {
                SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches[i].m_iGameIndex = i;
            }
        }

        /// <summary>
        /// Increases the current state of play offs
        /// </summary>
        private void SetNewPlayOffsState()
        {
            // The playing team's series counters are reset so the next round starts from zero wins
            // and losses. This must happen before the next round is checked, because
            // CheckPlayOffsBracketState compares these counters with four.
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.GetPlayOffsState += 1;

            // The state rises by one and the three counters go back to zero.
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.GetPlayOffsVictories = 0;
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.GetPlayOffsGamesCount = 0;
            SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.GetPlayOffsLoses = 0;
        }

        /// <summary>
        /// Distributes the winner teams at the second round in third round games
        /// </summary>
        private void AdvanceToThirdPlayOffsRound()
        {
            // Advance to the next play offs round
            SetNewPlayOffsState();

            // Same flow as AdvanceToSecondPlayOffsRound, one round later, using the second-round
            // winners.
            SeasonManager oSeason = SceneSingleton<SeasonManager>.Instance;
            // The playing team's id, read again from the singleton.
            int iPlayerTeamId = SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_iPlayingTeamID;
            BasketTeam.eConference eCurrentConference = oSeason.PlayingSeasonTournament.m_ePlayingConference;

            // Get the winners of the second round
            var aiWesternConferenceWinners = (from oMatch in oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_aoWesternSecondRound
                                              select oMatch.GetWinner()).ToArray();

            // One winner per second-round match, in match order.
            var aiEasternConferenceWinners = (from oMatch in oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_aoEasternSecondRound
                                              select oMatch.GetWinner()).ToArray();

            // Builds the conference finals, one match per conference, from both winner lists.
            oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.SetUpThirdRound(aiWesternConferenceWinners.ToArray(), aiEasternConferenceWinners.ToArray());

            // The leftover games of the second-round series are removed by index, as in the
            // previous round.
            int[] aoConferenceWinners;

            // Remove future scheduled games
            oSeason.PlayingSeasonTournament.m_oSeasonMatches.RemoveAll(match => match.m_iGameIndex >= SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_iPlayingGameIndex);

            // Get the match that has to been played in the playoffs according to the team and its conference
            aoConferenceWinners = eCurrentConference == BasketTeam.eConference.EASTERN
                ? aiEasternConferenceWinners : aiWesternConferenceWinners;

            // Get the rival team of the playing team
            var iTeamOrderInConference = Array.IndexOf(aoConferenceWinners, iPlayerTeamId);
            // Pairing by adjacent slots, so the two second-round winners of a conference meet.
            var iRivalOrderInConference = iTeamOrderInConference % 2 == 0 ? iTeamOrderInConference + 1 : iTeamOrderInConference - 1;
            var iRivalTeamId = aoConferenceWinners[iRivalOrderInConference];

            // The rival's and the playing team's records are read through the cached oSeason
            // reference.
            BasketTeamRecord roOpponentRecord = oSeason.PlayingSeasonTournament.GetTeamRecord(iRivalTeamId);
            BasketTeamRecord roMyRecord = oSeason.PlayingSeasonTournament.GetSelfTeamRecord();

            // More victories gives true, fewer gives false, and a tie is a coin flip.
            bool haveAHigherRecord;
            if (roMyRecord.m_iVictories > roOpponentRecord.m_iVictories)
            {
                haveAHigherRecord = true;
            }
            else
            {
                haveAHigherRecord = roMyRecord.m_iVictories != roOpponentRecord.m_iVictories ? false : UnityEngine.Random.Range(0, 2) == 0;
            }

            // Appends seven conference-final games using the locality pattern.
            for (int i = 0; i < 7; ++i)
            {
                bool bIvisaLocality = m_aobLocalitySystem[i];
                oSeason.PlayingSeasonTournament.m_oSeasonMatches.Add
                    (
                        new SeasonMatch
                        {
                            m_iTeamAId = bIvisaLocality == haveAHigherRecord ? aoConferenceWinners[iRivalOrderInConference] : iPlayerTeamId,
                            m_iTeamBId = bIvisaLocality == haveAHigherRecord ? iPlayerTeamId : aoConferenceWinners[iRivalOrderInConference],
                            m_eSeasonGamesType = eSeasonGamesType.PlayoffsGame
                        }
                    );
            }

            // Renumbers the whole match list after the change.
            for (int i = 0; i < SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches.Count; ++i)
            {
                SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches[i].m_iGameIndex = i;
            }
        }

        /// <summary>
        /// Advances the playoffs to the Finals stage, with two teams left, 1 vs 1
        /// </summary>
        private void AdvanceToPlayOffsFinals()
        {
            // Advance to the next play offs round
            SetNewPlayOffsState();
            // After a conference finals win, sets up the finals against the other conference's
            // champion and schedules seven finals games.
            SeasonManager oSeason = SceneSingleton<SeasonManager>.Instance;
            int iPlayerTeamId = oSeason.PlayingSeasonTournament.m_iPlayingTeamID;

            // The eastern champion goes at index 0 and the western at index 1, the same order
            // SetUpFinals receives in every other call.
            int[] aiFinalsTeams = new int[]
            {
                oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_oEasternThridRound.GetWinner(),
                oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_oWesternThridRound.GetWinner()
            };

            // Remove future scheduled games
            oSeason.PlayingSeasonTournament.m_oSeasonMatches.RemoveAll(match => match.m_iGameIndex >= oSeason.PlayingSeasonTournament.m_iPlayingGameIndex);

            // Builds the single finals match in the save data.
            oSeason.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.SetUpFinals(aiFinalsTeams[0], aiFinalsTeams[1]);

            // The rival is whichever finalist is not the playing team.
            var iRivalTeamId = (aiFinalsTeams[0] == iPlayerTeamId) ? aiFinalsTeams[1] : aiFinalsTeams[0];

            BasketTeamRecord roOpponentRecord = oSeason.PlayingSeasonTournament.GetTeamRecord(iRivalTeamId);
            BasketTeamRecord roMyRecord = oSeason.PlayingSeasonTournament.GetSelfTeamRecord();

            // More victories gives true, fewer gives false, and a tie is a coin flip.
            bool haveAHigherRecord;
            if (roMyRecord.m_iVictories > roOpponentRecord.m_iVictories)
            {
                haveAHigherRecord = true;
            }
            else
            {
                haveAHigherRecord = roMyRecord.m_iVictories != roOpponentRecord.m_iVictories ? false : UnityEngine.Random.Range(0, 2) == 0;
            }

            // The same seven-game locality pattern, but with the rival's id used directly.
            for (int i = 0; i < 7; ++i)
            {
                bool bIvisaLocality = m_aobLocalitySystem[i];
                // These games are typed PlayoffsFinalsGame, unlike the PlayoffsGame entries of the
                // earlier rounds.
                oSeason.PlayingSeasonTournament.m_oSeasonMatches.Add
                    (
                        new SeasonMatch
                        {
                            m_iTeamAId = bIvisaLocality == haveAHigherRecord ? iRivalTeamId : iPlayerTeamId,
                            m_iTeamBId = bIvisaLocality == haveAHigherRecord ? iPlayerTeamId : iRivalTeamId,
                            m_eSeasonGamesType = eSeasonGamesType.PlayoffsFinalsGame
                        }
                    );
            }

            // Renumbers every match so the indices line up with list positions.
            for (int i = 0; i < oSeason.PlayingSeasonTournament.m_oSeasonMatches.Count; ++i)
            {
                oSeason.PlayingSeasonTournament.m_oSeasonMatches[i].m_iGameIndex = i;
            }
        }

        /// <summary>
        /// Plays the entire bracket from the saved classification to the finals with every round
        /// run in full. It changes only the playoff save data: no match list entries, round state,
        /// counters or notifications.
        /// </summary>
        public void SimulateWholePlayOffs()
        {
            // Reads the tournament and its playoff save data once and reuses them for every round.
            SeasonTournament oTournament = SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament;
            SeasonPlayOffsTournamentSaveData oTournamentSave = oTournament.mOPlayingSeasonPlayOffTournamentSaveData;
            int iPlayerTeamId = oTournament.m_iPlayingTeamID;

            // Rebuilds the first round from the arrays stored by CreateTournament, western first.
            oTournamentSave.SetUpFirstRound(oTournamentSave.m_iClassifiedWestTeamInOrder, oTournamentSave.m_iClassifiedEastTeamInOrder);
            // Runs the whole first round, with true, before its winners are read.
            oTournamentSave.SimulateRoundStep(1, iPlayerTeamId, true);

            // Get the winners of the current round
            int[] aiWesternConferenceWinners = (from oMatch in oTournamentSave.m_aoWesternFirstRound
                                                select oMatch.GetWinner()).ToArray();

            // One winner per first-round match, in match order.
            int[] aiEasternConferenceWinners = (from oMatch in oTournamentSave.m_aoEasternFirstRound
                                                select oMatch.GetWinner()).ToArray();

            // Builds the second round from both winner lists.
            oTournamentSave.SetUpSecondRound(aiWesternConferenceWinners.ToArray(), aiEasternConferenceWinners.ToArray());

            // Runs the whole second round.
            oTournamentSave.SimulateRoundStep(2, iPlayerTeamId, true);

            // Collects the second-round winners of each conference.
            aiWesternConferenceWinners = (from oMatch in oTournamentSave.m_aoWesternSecondRound
                                          select oMatch.GetWinner()).ToArray();

            aiEasternConferenceWinners = (from oMatch in oTournamentSave.m_aoEasternSecondRound
                                          select oMatch.GetWinner()).ToArray();

            // Builds the conference finals.
            oTournamentSave.SetUpThirdRound(aiWesternConferenceWinners.ToArray(), aiEasternConferenceWinners.ToArray());

            // Runs both conference finals.
            oTournamentSave.SimulateRoundStep(3, iPlayerTeamId, true);

            // Each conference final gives a single champion.
            aiWesternConferenceWinners = new int[] { oTournamentSave.m_oWesternThridRound.GetWinner() };
            aiEasternConferenceWinners = new int[] { oTournamentSave.m_oEasternThridRound.GetWinner() };

            // Eastern champion first, as in the other finals setups.
            oTournamentSave.SetUpFinals(aiEasternConferenceWinners[0], aiWesternConferenceWinners[0]);

            // Runs the finals, which ends the bracket.
            oTournament.mOPlayingSeasonPlayOffTournamentSaveData.SimulateRoundStep(4, iPlayerTeamId, true);
        }

        /// <summary>
        /// Saves a define game, games type and then count the victories and loses
        /// </summary>
        /// <param name="oTeamAScore">Team A points</param>
        /// <param name="oTeamBScore">Team B points</param>
        /// <param name="bHaveIwon">Flag for see if I have won</param>
        private void RecordMatchResult(int oTeamAScore, int oTeamBScore, bool bHaveIwon)
        {
            // Get the current match index
            var currentMatchIndex = SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_iPlayingGameIndex;

            // The index is used as a list position. The renumbering loops keep m_iGameIndex equal
            // to that position.
            var currentMatch = SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_oSeasonMatches[currentMatchIndex];
            // The victory flag is stored from the playing team's point of view; the scores keep
            // team A and team B order.
            currentMatch.m_bIsVictory = bHaveIwon;
            currentMatch.m_iTeamAScore = oTeamAScore;
            currentMatch.m_iTeamBScore = oTeamBScore;

            // Finish playing and increament the games count
            ++SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.m_iPlayingGameIndex;
            // Moves to the next scheduled game and counts one more playoff game.
            ++SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_iPlayOffsGamesCount;

            // A win goes to the save data's victory counter, and a loss goes through the
            // tournament's GetPlayOffsLoses property.
            if (bHaveIwon == true)
            {
                ++SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_iVictoriesInPlayOffs;
            }
            else
            {
                ++SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament.GetPlayOffsLoses;
            }
        }

        /// <summary>
        /// Home and away flags for games 0 to 6 of a series, in the order true, true, false, false,
        /// true, false, true. The seven entries match the seven games each schedule loop adds.
        /// </summary>
        private bool[] m_aobLocalitySystem = new bool[]
        {
            true, true, false, false, true, false, true
        };
    }
}
