/*
 * Runs an in-season cup inside a basketball season. It draws six groups, three per conference,
 * from the division lists, tags the player's group games, moves them and a set of reserve fixtures
 * to fixed calendar positions, and then advances a knockout of quarterfinals, semifinals and a
 * final as the player's results arrive. CreateTournament must run first, because it writes the
 * group arrays and the schedule order that MarkMatchAsCompleted later reads. After the fourth
 * counted game the group tables become eight-team brackets, and each knockout win or loss rewrites
 * an upcoming fixture into the next round or hands the rest of the cup to the CPU strategy. Games
 * without the player are settled by SetRandomWinner and folded into team records and the
 * tournament's owed win and loss counters, all kept on the season manager's playing tournament.
 */
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace bounce
{
	/// <summary>
	/// An asset that drives the in-season cup for the season being played. Besides the CPU strategy
	/// reference and the strength table it keeps no state of its own, and it reads and writes
	/// everything else on SeasonManager.PlayingSeasonTournament.
	/// </summary>
	[CreateAssetMenu(fileName = "InSeasonTournament", menuName = "ScriptableObjects/InSeasonTournament", order = 0)]
	public class InSeasonTournament : TournamentSO
	{
		/// <summary>
		/// Assigned in the inspector. It takes over the bracket whenever the player drops out,
		/// either at the quarterfinal draw or after a quarterfinal loss, and it is told which round
		/// to start from.
		/// </summary>
		[SerializeField]
		private InSeasonCPU m_oInSeasonCPUStrategy;

		/// <summary>
		/// These three are properties, not cached fields. Each access goes back to the singletons,
		/// so the tournament seen here is whichever one the season manager is currently playing.
		/// </summary>
		private SeasonManager m_oSeasonManager => SeasonManager.Instance;
		private BasketTeamManager m_oBasketTeamManager => BasketTeamManager.Instance;
		private SeasonTournament m_oPlayingSeasonTournament => m_oSeasonManager.PlayingSeasonTournament;


		/// <summary>
		/// Holds one row of outcome flags per strength tier, indexed by a record's m_iTeamStrenght,
		/// so the valid tiers are 0 to 6. FixGlobalComputeGames reads positions 0 to 9 of a row, so
		/// each row needs at least ten entries.
		/// </summary>
		bool[][] iStrenghtDraw = new bool[][]
		{
			Constants.m_iPerfectTeams,
			Constants.m_iBestTeams,
			Constants.m_iGooodTeams,
			Constants.m_iMidTeams,
			Constants.m_iRegularTeams,
			Constants.m_iBadTeams,
			Constants.m_iWorstTeams,
		};

		/// <summary>
		/// The group draw must come before the calendar pass, because CheckInSeasonTournamentGames
		/// reads m_iSelfInSeasonTournamentGroup, which the draw writes. The parameter is not read;
		/// the player's team comes from the playing tournament.
		/// </summary>
		public override void CreateTournament(int iPlayingTeamID)
		{
			CreateInSeasonGroups();
			CheckInSeasonTournamentGames();
		}

		public override void InitializateNewTournamentEmptyData(ITournamentInitializationStrategyData mData = null)
		{
		   
		}

		/// <summary>
		/// Called for each finished match of the player's schedule. m_iPlayingGameIndex must still
		/// point at that match, because the result is written into m_oSeasonMatches at that index.
		/// </summary>
		public override void MarkMatchAsCompleted(MatchState oMatchState)
		{
			DebugManager.log("MarkSeasonMatchAsCompleted", eLogFlags.TALREFEN);
			BasketTeam oWinner = null;

			// Index 0 holds team 0's score and index 1 holds team 1's, whatever the variable names
			// suggest. The higher score picks the winner.
			int iWinnerScore = oMatchState.m_aiScore[0];
			int iLoserScore = oMatchState.m_aiScore[1];
			int iPlayerTeam = m_oPlayingSeasonTournament.m_iPlayingTeamID;


			if (iWinnerScore > iLoserScore)
				oWinner = oMatchState.m_aoTeam0;
			else if (iLoserScore > iWinnerScore)
				oWinner = oMatchState.m_aoTeam1;

			bool bVictory = oWinner.m_iTeamUniqueId == iPlayerTeam;

			int iPlayingSeasonMatchIndex = m_oPlayingSeasonTournament.m_iPlayingGameIndex;

			// The played fixture is overwritten with the real teams and scores. Later searches for
			// unplayed games, which require both scores to be 0, therefore skip it.
			SeasonMatch oCurrentSeasonMatch = m_oPlayingSeasonTournament.m_oSeasonMatches[iPlayingSeasonMatchIndex];
			oCurrentSeasonMatch.m_iTeamAId = oMatchState.m_aoTeam0.m_iTeamUniqueId;
			oCurrentSeasonMatch.m_iTeamBId = oMatchState.m_aoTeam1.m_iTeamUniqueId;
			oCurrentSeasonMatch.m_iTeamAScore = oMatchState.m_aiScore[0];
			oCurrentSeasonMatch.m_iTeamBScore = oMatchState.m_aiScore[1];

			// This counter sets the phase. The four group games bring it to 4, which triggers the
			// bracket draw and resets it to 0. The knockout rounds then add at most three more, so
			// the draw never runs a second time.
			m_oSeasonManager.PlayingSeasonTournament.GetSelfTeamRecord().m_iInSeasonGamesCount += 1;
			// A group game has none of the knockout flags, so it only updates the record. A
			// quarterfinal, semifinal or final flag routes the result on to the next round.
			if (bVictory) RegisterInSeasonVictory(oCurrentSeasonMatch);
			else RegisterInSeasonDefeat(oCurrentSeasonMatch);

			if (m_oSeasonManager.PlayingSeasonTournament.GetSelfTeamRecord().m_iInSeasonGamesCount == 4)
				CreateInSeasonTournamentBrackets();
		}


		/// <summary>
		/// Builds each conference's eight-team bracket from the group standings. It then either
		/// books the player's quarterfinal or, if the player did not qualify, hands the whole
		/// bracket to the CPU strategy.
		/// </summary>
		void CreateInSeasonTournamentBrackets()
		{
			int iPlayerTeam = m_oPlayingSeasonTournament.m_iPlayingTeamID;

			m_oPlayingSeasonTournament.GetSelfTeamRecord().m_iInSeasonGamesCount = 0; //Reseteamos los partidos para volver a jugar
			// The flag is set first and cleared below if the player turns out not to be among the
			// qualifiers.
			m_oPlayingSeasonTournament.m_bHasClassifiedToInSeasonQuarters = true;

			DebugManager.log("Creating In Season Tournament Brackets", eLogFlags.TALREFEN);

			// Groups 0 to 2 hold western teams and groups 3 to 5 hold eastern teams, in the order
			// CreateInSeasonGroups stored them.
			InSeasonTournamentGroup[] oGroupsIndexes = m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_sInSeasonTournamentGroups;
			int[] iWinnersWesternWinnersIndexes = new int[4];
			int[] iWinnersEasternWinnersIndexes = new int[4];
			// Each group winner is the first record, in conference list order, whose
			// m_iVictoriesInSeason equals the group maximum, so ties go to the earlier record. The
			// winner is then removed, leaving the rest of the group to compete for the extra
			// place.
			List<BasketTeamRecord> oGroupATeamRecords = m_oPlayingSeasonTournament.m_oWesternBasketTeamRecords.Where(team => oGroupsIndexes[0].TournamentGroup.Contains(team.m_iPlayingTeamID)).ToList();
			int iGroupAWinnerIndex = oGroupATeamRecords.FirstOrDefault(team => team.m_iVictoriesInSeason == oGroupATeamRecords.Max(t => t.m_iVictoriesInSeason)).m_iPlayingTeamID;
			oGroupATeamRecords.RemoveAll(team => team.m_iPlayingTeamID == iGroupAWinnerIndex);
			// The slot layout is [group A winner, best non-winner, group B winner, group C
			// winner], and the quarterfinal pairs are slots 0 v 1 and 2 v 3. For example, {12, 7,
			// 3, 20} gives the games 12 v 7 and 3 v 20, so the extra qualifier always meets group
			// A's winner.
			iWinnersWesternWinnersIndexes[0] = iGroupAWinnerIndex;
			List<BasketTeamRecord> oGroupBTeamRecords = m_oPlayingSeasonTournament.m_oWesternBasketTeamRecords.Where(team => oGroupsIndexes[1].TournamentGroup.Contains(team.m_iPlayingTeamID)).ToList();
			int iGroupBWinnerIndex = oGroupBTeamRecords.FirstOrDefault(team => team.m_iVictoriesInSeason == oGroupBTeamRecords.Max(t => t.m_iVictoriesInSeason)).m_iPlayingTeamID;
			oGroupBTeamRecords.RemoveAll(team => team.m_iPlayingTeamID == iGroupBWinnerIndex);
			iWinnersWesternWinnersIndexes[2] = iGroupBWinnerIndex;
			List<BasketTeamRecord> oGroupCTeamRecords = m_oPlayingSeasonTournament.m_oWesternBasketTeamRecords.Where(team => oGroupsIndexes[2].TournamentGroup.Contains(team.m_iPlayingTeamID)).ToList();
			int iGroupCWinnerIndex = oGroupCTeamRecords.FirstOrDefault(team => team.m_iVictoriesInSeason == oGroupCTeamRecords.Max(t => t.m_iVictoriesInSeason)).m_iPlayingTeamID;
			oGroupCTeamRecords.RemoveAll(team => team.m_iPlayingTeamID == iGroupCWinnerIndex);
			iWinnersWesternWinnersIndexes[3] = iGroupCWinnerIndex;
			// Pools the non-winners of all three groups and takes the first record with the most
			// victories, giving one extra qualifier per conference.
			List<BasketTeamRecord> oRemainingWesternTeamRecords = oGroupATeamRecords.Concat(oGroupBTeamRecords).Concat(oGroupCTeamRecords).ToList();
			int iExtraWesternWinner = oRemainingWesternTeamRecords.FirstOrDefault(team => team.m_iVictoriesInSeason == oRemainingWesternTeamRecords.Max(t => t.m_iVictoriesInSeason)).m_iPlayingTeamID;
			iWinnersWesternWinnersIndexes[1] = iExtraWesternWinner;
			// Applies the same selection to eastern groups 3 to 5, filling the eastern array in
			// the same slot order.
			List<BasketTeamRecord> oGroupDTeamRecords = m_oPlayingSeasonTournament.m_oEasternBasketTeamRecords.Where(team => oGroupsIndexes[3].TournamentGroup.Contains(team.m_iPlayingTeamID)).ToList();
			int iGroupDWinnerIndex = oGroupDTeamRecords.FirstOrDefault(team => team.m_iVictoriesInSeason == oGroupDTeamRecords.Max(t => t.m_iVictoriesInSeason)).m_iPlayingTeamID;
			oGroupDTeamRecords.RemoveAll(team => team.m_iPlayingTeamID == iGroupDWinnerIndex);
			iWinnersEasternWinnersIndexes[0] = iGroupDWinnerIndex;
			List<BasketTeamRecord> oGroupETeamRecords = m_oPlayingSeasonTournament.m_oEasternBasketTeamRecords.Where(team => oGroupsIndexes[4].TournamentGroup.Contains(team.m_iPlayingTeamID)).ToList();
			int iGroupEWinnerIndex = oGroupETeamRecords.FirstOrDefault(team => team.m_iVictoriesInSeason == oGroupETeamRecords.Max(t => t.m_iVictoriesInSeason)).m_iPlayingTeamID;
			oGroupETeamRecords.RemoveAll(team => team.m_iPlayingTeamID == iGroupEWinnerIndex);
			iWinnersEasternWinnersIndexes[2] = iGroupEWinnerIndex;
			List<BasketTeamRecord> oGroupFTeamRecords = m_oPlayingSeasonTournament.m_oEasternBasketTeamRecords.Where(team => oGroupsIndexes[5].TournamentGroup.Contains(team.m_iPlayingTeamID)).ToList();
			int iGroupFWinnerIndex = oGroupFTeamRecords.FirstOrDefault(team => team.m_iVictoriesInSeason == oGroupFTeamRecords.Max(t => t.m_iVictoriesInSeason)).m_iPlayingTeamID;
			oGroupFTeamRecords.RemoveAll(team => team.m_iPlayingTeamID == iGroupFWinnerIndex);
			iWinnersEasternWinnersIndexes[3] = iGroupFWinnerIndex;
			List<BasketTeamRecord> oRemainingEasternTeamRecords = oGroupDTeamRecords.Concat(oGroupETeamRecords).Concat(oGroupFTeamRecords).ToList();
			int iExtraEasternWinner = oRemainingEasternTeamRecords.FirstOrDefault(team => team.m_iVictoriesInSeason == oRemainingEasternTeamRecords.Max(t => t.m_iVictoriesInSeason)).m_iPlayingTeamID;
			iWinnersEasternWinnersIndexes[1] = iExtraEasternWinner;

			// Both arrays are stored in the save data in this slot order. The quarterfinal and
			// semifinal code pair slots 0/1 and 2/3 by position, so the order must not change.
			m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsWest = iWinnersWesternWinnersIndexes;
			m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsEast = iWinnersEasternWinnersIndexes;

			// A player outside both arrays is out of the cup. The flag is undone and the CPU
			// strategy plays the bracket from the quarterfinals, with no player match to pass.
			if (!iWinnersWesternWinnersIndexes.Contains(iPlayerTeam) && !iWinnersEasternWinnersIndexes.Contains(iPlayerTeam))
			{
				m_oPlayingSeasonTournament.m_bHasClassifiedToInSeasonQuarters = false;
				m_oInSeasonCPUStrategy.CreateInSeasonCPUTournament(eSeasonMatchType.INSEASON_QUARTERS, null);
				return;
			}
			else
				m_oPlayingSeasonTournament.m_oPendingSeasonNotificationTypes.Add(eSeasonNotificationType.InSeasonQuarterfinalsGreeting);

			ModifyAndAddQuarterFinalGame(iWinnersWesternWinnersIndexes, iWinnersEasternWinnersIndexes);
		}

		/// <summary>
		/// Turns the player's next unplayed game against the quarterfinal opponent into the
		/// quarterfinal and moves it to be the very next match. It also records all four
		/// quarterfinal pairings of both conferences.
		/// </summary>
		void ModifyAndAddQuarterFinalGame(int[] iInSeasonQuarterFinalsWest, int[] iInSeasonQuarterFinalsEast)
		{
			// The player's bracket is found by membership, while the other bracket is chosen by
			// conference. An eastern player therefore gets the western array as the other bracket.
			int[] iInSeasonFinalsSelfBracket = iInSeasonQuarterFinalsWest.Contains(m_oPlayingSeasonTournament.m_iPlayingTeamID) ? iInSeasonQuarterFinalsWest : iInSeasonQuarterFinalsEast;
			int[] iInSeasonFinalsOtherBracket = m_oPlayingSeasonTournament.m_ePlayingConference == BasketTeam.eConference.EASTERN ? iInSeasonQuarterFinalsWest : iInSeasonQuarterFinalsEast;
			int iPlayerTeam = m_oPlayingSeasonTournament.m_iPlayingTeamID;
			int iPlayerTeamIndexInQuarterFinals = Array.IndexOf(iInSeasonFinalsSelfBracket, iPlayerTeam);
			int iOppositeTeamIndex = 0;

			// The opponent is the player's partner in the pair: slots 0 and 1 meet, as do slots 2
			// and 3. For example, a player in slot 2 faces the team in slot 3.
			if (iPlayerTeamIndexInQuarterFinals == 0)
				iOppositeTeamIndex = 1;
			else if (iPlayerTeamIndexInQuarterFinals == 1)
				iOppositeTeamIndex = 0;
			else if (iPlayerTeamIndexInQuarterFinals == 2)
				iOppositeTeamIndex = 3;
			else if (iPlayerTeamIndexInQuarterFinals == 3)
				iOppositeTeamIndex = 2;

			int iOppositeTeamID = iInSeasonFinalsSelfBracket[iOppositeTeamIndex];

			// Looks for a fixture against the opponent, from the next game onward, that has no
			// score yet. The reserve games that CheckInSeasonTournamentGames placed against every
			// conference rival are among the candidates.
			SeasonMatch oInSeasonQuarterFinal = m_oPlayingSeasonTournament.m_oSeasonMatches.FirstOrDefault(match => (match.m_iTeamAId == iOppositeTeamID || match.m_iTeamBId == iOppositeTeamID) && match.m_iGameIndex >= m_oPlayingSeasonTournament.m_iPlayingGameIndex + 1 && match.m_iTeamAScore == 0 && match.m_iTeamBScore == 0);
			if (oInSeasonQuarterFinal.m_iTeamAScore > 0 || oInSeasonQuarterFinal.m_iTeamBScore > 0)
				DebugManager.logError("SE ESTA USANDO UN GAME YA CREADO PARA CONVERTIRLO EN CUARTOS ", eLogFlags.TALREFEN);

			// The fixture's team slots are rewritten so the player is always team A, whichever
			// side they held before.
			oInSeasonQuarterFinal.m_iTeamAId = m_oPlayingSeasonTournament.m_iPlayingTeamID;
			oInSeasonQuarterFinal.m_iTeamBId = iOppositeTeamID;
			oInSeasonQuarterFinal.m_eSeasonGamesType = eSeasonGamesType.InSeasonQuarterfinalsGame;
			oInSeasonQuarterFinal.m_bIsQuarterFinalsGame = true;
			oInSeasonQuarterFinal.m_bIsInSeasonGame = true;

			// The match is removed here and reinserted below at m_iPlayingGameIndex + 1, which
			// makes it the next game played.
			m_oPlayingSeasonTournament.m_oSeasonMatches.Remove(oInSeasonQuarterFinal);
			// The player's game takes its pair's slot: 0 for slots 0/1 and 1 for slots 2/3. The
			// other pair of the same bracket, and both pairs of the other conference, get fresh
			// match objects that are not in the schedule.
			if (iPlayerTeamIndexInQuarterFinals == 0 || iPlayerTeamIndexInQuarterFinals == 1)
			{
				m_oPlayingSeasonTournament.QuarterSeasonBracketGames(true)[0] = oInSeasonQuarterFinal;
				m_oPlayingSeasonTournament.QuarterSeasonBracketGames(true)[1] = new SeasonMatch().SetTeams(iInSeasonFinalsSelfBracket[2], iInSeasonFinalsSelfBracket[3]);
			}
			else
			{
				m_oPlayingSeasonTournament.QuarterSeasonBracketGames(true)[1] = oInSeasonQuarterFinal;
				m_oPlayingSeasonTournament.QuarterSeasonBracketGames(true)[0] = new SeasonMatch().SetTeams(iInSeasonFinalsSelfBracket[0], iInSeasonFinalsSelfBracket[1]);
			}

			m_oPlayingSeasonTournament.QuarterSeasonBracketGames(false)[0] = new SeasonMatch().SetTeams(iInSeasonFinalsOtherBracket[0], iInSeasonFinalsOtherBracket[1]);
			m_oPlayingSeasonTournament.QuarterSeasonBracketGames(false)[1] = new SeasonMatch().SetTeams(iInSeasonFinalsOtherBracket[2], iInSeasonFinalsOtherBracket[3]);

			int iQuarterfinalIndex = m_oPlayingSeasonTournament.m_iPlayingGameIndex + 1;
			m_oPlayingSeasonTournament.m_oSeasonMatches.Insert(iQuarterfinalIndex, oInSeasonQuarterFinal);

			// Every m_iGameIndex is renumbered to match list position after the move. The fixture
			// searches here compare m_iGameIndex against m_iPlayingGameIndex, so the numbers must
			// stay in step.
			for (int i = 0; i < m_oPlayingSeasonTournament.m_oSeasonMatches.Count; i++)
			{
				m_oPlayingSeasonTournament.m_oSeasonMatches[i].m_iGameIndex = i;
			}
		}

		/// <summary>
		/// Adds the win to the player's record and, for a knockout game, moves the bracket on. A
		/// group game falls through all three branches and only counts the win.
		/// </summary>
		private void RegisterInSeasonVictory(SeasonMatch oSeasonMatch)
		{
			m_oSeasonManager.PlayingSeasonTournament.GetSelfTeamRecord().m_iVictoriesInSeason += 1;

			if (oSeasonMatch.m_bIsQuarterFinalsGame)
			{
				m_oPlayingSeasonTournament.m_oPendingSeasonNotificationTypes.Add(eSeasonNotificationType.InSeasonSemiFinalsGreeting);
				ModifyAndAddSemiFinalGame(true, oSeasonMatch);
			}
			else if (oSeasonMatch.m_bIsSemiFinalGame)
			{
				m_oPlayingSeasonTournament.m_oPendingSeasonNotificationTypes.Add(eSeasonNotificationType.InSeasonFinalsGreeting);
				ModifyAndAddInSeasonFinals(true, oSeasonMatch);
			}
			else if (oSeasonMatch.m_bIsFinalGame)
			{
				// The final ends the cup. The played match is kept as the final, the player is
				// recorded as the winner, and nothing further is scheduled.
				m_oPlayingSeasonTournament.FinalsSeasonGame = oSeasonMatch;
				m_oPlayingSeasonTournament.m_oPendingSeasonNotificationTypes.Add(eSeasonNotificationType.InSeasonFinalsWon);
				m_oPlayingSeasonTournament.InSeasonFinalsWinner = m_oPlayingSeasonTournament.m_iPlayingTeamID;

				DebugManager.log("Season finals won", eLogFlags.TALREFEN);
			}
		}

		/// <summary>
		/// Mirrors RegisterInSeasonVictory. A quarterfinal or semifinal loss still runs the
		/// next-round code with bHaveIWon false, so the rest of the bracket is simulated or handed
		/// to the CPU strategy.
		/// </summary>
		private void RegisterInSeasonDefeat(SeasonMatch oSeasonMatch)
		{
			m_oSeasonManager.PlayingSeasonTournament.GetSelfTeamRecord().m_iLosesInSeason += 1;

			if (oSeasonMatch.m_bIsQuarterFinalsGame)
			{
				m_oPlayingSeasonTournament.m_oPendingSeasonNotificationTypes.Add(eSeasonNotificationType.InSeasonQuartersLost);
				ModifyAndAddSemiFinalGame(false, oSeasonMatch);
			}
			else if (oSeasonMatch.m_bIsSemiFinalGame)
			{
				m_oPlayingSeasonTournament.m_oPendingSeasonNotificationTypes.Add(eSeasonNotificationType.InSeasonSemisFinalsLost);
				ModifyAndAddInSeasonFinals(false, oSeasonMatch);
			}
			else if (oSeasonMatch.m_bIsFinalGame)
			{
				m_oPlayingSeasonTournament.FinalsSeasonGame = oSeasonMatch;
				m_oPlayingSeasonTournament.m_oPendingSeasonNotificationTypes.Add(eSeasonNotificationType.InSeasonFinalsLost);
				int iPlayerTeam = m_oPlayingSeasonTournament.m_iPlayingTeamID;
				// The winner is whichever side is not the player. MarkMatchAsCompleted has already
				// written the actual team IDs into this match.
				m_oPlayingSeasonTournament.InSeasonFinalsWinner = oSeasonMatch.m_iTeamAId != iPlayerTeam ? oSeasonMatch.m_iTeamAId : oSeasonMatch.m_iTeamBId;

				DebugManager.log("Season finals lost", eLogFlags.TALREFEN);
			}
		}

		/// <summary>
		/// Draws the six groups by taking, for each group, a per-division quota of shuffled teams
		/// from each conference's division lists. For example, if a division's quotas for the three
		/// groups were 2, 2 and 1, its five teams would be split 2/2/1, with each team used once.
		/// </summary>
		void CreateInSeasonGroups()
		{
			// The division lists are copied into new lists. The shuffles and RemoveRange calls
			// below therefore consume the copies and leave the team manager's lists untouched.
			Dictionary<eDivision, List<BasketTeam>> oWesternTeamsByDivision = SceneSingleton<BasketTeamManager>.Instance.GetWesternTeamsByDivision.ToDictionary(entry => entry.Key, entry => new List<BasketTeam>(entry.Value));
			Dictionary<eDivision, List<BasketTeam>> oEasternTeamsByDivision = SceneSingleton<BasketTeamManager>.Instance.GetEasternTeamsByDivision.ToDictionary(entry => entry.Key, entry => new List<BasketTeam>(entry.Value));
			// iDrawSystem is indexed [division position][group]. iLoop counts divisions in
			// dictionary order and is reset to 0 after each group, so each pass walks the
			// divisions in the same order.
			int[][] iDrawSystem = m_oSeasonManager.InSeasonGroupDrawSystem();
			int[][] iFinalDraw = new int[][] { new int[5], new int[5], new int[5] };
			int iLoop = 0;
			for (int i = 0; i < 3; i++)
			{
				List<int> tTeamsForCurrentBracket = new List<int>();
				foreach (var teamsPerDivision in oWesternTeamsByDivision)
				{
					// Each division is reshuffled before each take, and the taken teams are
					// removed, so no team lands in two groups. RemoveRange throws if a quota
					// exceeds what is left.
					RandomUtils.shuffle(teamsPerDivision.Value);
					tTeamsForCurrentBracket.AddRange(teamsPerDivision.Value.Select(team => team.m_iTeamUniqueId).Take(iDrawSystem[iLoop][i]).ToList());
					teamsPerDivision.Value.RemoveRange(0, iDrawSystem[iLoop][i]);
					iLoop += 1;
				}

				// Remembers the player's group for CheckInSeasonTournamentGames. Only the
				// conference that contains the player sets it.
				if (tTeamsForCurrentBracket.Contains(m_oPlayingSeasonTournament.m_iPlayingTeamID))
				{
					m_oPlayingSeasonTournament.m_iSelfInSeasonTournamentGroup = tTeamsForCurrentBracket.ToArray();
				}

				int iMatchCountForCurrentGroup = 0;
				Pair<int, int>[] tupleArray = new Pair<int, int>[10];

				for (int firstTeamIndex = 0; firstTeamIndex < tTeamsForCurrentBracket.ToArray().Length; firstTeamIndex++)
				{
					for (int secondTeamIndex = firstTeamIndex + 1; secondTeamIndex < tTeamsForCurrentBracket.ToArray().Length; secondTeamIndex++)
					{
						tupleArray[iMatchCountForCurrentGroup] = new Pair<int, int>(tTeamsForCurrentBracket[firstTeamIndex], tTeamsForCurrentBracket[secondTeamIndex]);
						iMatchCountForCurrentGroup++;
					}
				}
				iFinalDraw[i] = tTeamsForCurrentBracket.ToArray();
				iLoop = 0;
			}

			// Western groups go to save slots 0 to 2. The eastern pass below replaces the entries
			// of iFinalDraw, so these assignments must happen before it runs.
			m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_sInSeasonTournamentGroups[0].TournamentGroup = iFinalDraw[0];
			m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_sInSeasonTournamentGroups[1].TournamentGroup = iFinalDraw[1];
			m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_sInSeasonTournamentGroups[2].TournamentGroup = iFinalDraw[2];

			// Repeats the draw for the eastern conference; iLoop is already back to 0 from the
			// last western pass.
			for (int i = 0; i < 3; i++)
			{
				List<int> tTeamsForCurrentBracket = new List<int>();
				foreach (var teamsPerDivision in oEasternTeamsByDivision)
				{
					RandomUtils.shuffle(teamsPerDivision.Value);
					tTeamsForCurrentBracket.AddRange(teamsPerDivision.Value.Select(team => team.m_iTeamUniqueId).Take(iDrawSystem[iLoop][i]).ToList());
					teamsPerDivision.Value.RemoveRange(0, iDrawSystem[iLoop][i]);
					iLoop += 1;
				}

				if (tTeamsForCurrentBracket.Contains(m_oPlayingSeasonTournament.m_iPlayingTeamID))
				{
					m_oPlayingSeasonTournament.m_iSelfInSeasonTournamentGroup = tTeamsForCurrentBracket.ToArray();
				}

				Pair<int, int>[] tupleArray = new Pair<int, int>[10];
				int iMatchCountForCurrentGroup = 0;

				for (int firstTeamIndex = 0; firstTeamIndex < tTeamsForCurrentBracket.Count - 1; firstTeamIndex++)
				{
					for (int secondTeamIndex = firstTeamIndex + 1; secondTeamIndex < tTeamsForCurrentBracket.Count; secondTeamIndex++)
					{
						tupleArray[iMatchCountForCurrentGroup] = new Pair<int, int>(tTeamsForCurrentBracket[firstTeamIndex], tTeamsForCurrentBracket[secondTeamIndex]);
						iMatchCountForCurrentGroup++;
					}
				}
				iFinalDraw[i] = tTeamsForCurrentBracket.ToArray();
				iLoop = 0;
			}
			m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_sInSeasonTournamentGroups[3].TournamentGroup = iFinalDraw[0];
			m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_sInSeasonTournamentGroups[4].TournamentGroup = iFinalDraw[1];
			m_oPlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_sInSeasonTournamentGroups[5].TournamentGroup = iFinalDraw[2];
		}
		/// <summary>
		/// Tags the player's group games, then moves them and two reserve fixtures per conference
		/// rival to fixed calendar positions.
		/// </summary>
		void CheckInSeasonTournamentGames()
		{
			// The first scheduled game against each group opponent becomes that opponent's group
			// game. Opponents already tagged are skipped, so each rival gets exactly one tagged
			// game.
			List<int> iSelfGroupCheckList = m_oPlayingSeasonTournament.m_iSelfInSeasonTournamentGroup.ToList();
			iSelfGroupCheckList.Remove(m_oPlayingSeasonTournament.m_iPlayingTeamID);
			List<int> iCheckedTournamentMatches = new List<int> { m_oPlayingSeasonTournament.m_iPlayingTeamID };
			int iAddCounter = 0;
			foreach (SeasonMatch seasonMatch in m_oPlayingSeasonTournament.m_oSeasonMatches)
			{
				foreach (int enemyIndex in iSelfGroupCheckList.Where(enemyId => seasonMatch.m_iTeamAId == enemyId || seasonMatch.m_iTeamBId == enemyId).Where(enemyId => !iCheckedTournamentMatches.Contains(enemyId)))
				{
					seasonMatch.m_bIsInSeasonGame = true;
					seasonMatch.m_eSeasonGamesType = eSeasonGamesType.InSeasonTournamentGame;
					iAddCounter += 1;
					iCheckedTournamentMatches.Add(enemyIndex);
				}
			}


			// For every other team in the player's conference, two untagged games are picked. The
			// first pass fills the quarterfinal pool, and a second pass fills the semifinal pool
			// with a different game. First throws if a rival has fewer than two such games.
			List<SeasonMatch> aoPossiblesInSeasonQuarters = new List<SeasonMatch>();
			List<SeasonMatch> aoPossiblesInSeasonSemis = new List<SeasonMatch>();
			List<BasketTeam> aoTeamsBelongToPlayerConference = m_oPlayingSeasonTournament.m_ePlayingConference == BasketTeam.eConference.EASTERN ? SceneSingleton<BasketTeamManager>.Instance.GetEasternTeams(true) : SceneSingleton<BasketTeamManager>.Instance.GetWesternTeams(true);

			aoTeamsBelongToPlayerConference.Remove(SceneSingleton<BasketTeamManager>.Instance.getTeam(m_oPlayingSeasonTournament.m_iPlayingTeamID));

			for (int i = 0; i < aoTeamsBelongToPlayerConference.Count; i++)
			{
				int iTeamId = aoTeamsBelongToPlayerConference[i].m_iTeamUniqueId;
				if (iTeamId != m_oPlayingSeasonTournament.m_iPlayingTeamID)
				{
					SeasonMatch oPossibleQuarterFinal = m_oPlayingSeasonTournament.m_oSeasonMatches.First(match => (match.m_iTeamAId == iTeamId || match.m_iTeamBId == iTeamId) && !match.m_bIsInSeasonGame && !aoPossiblesInSeasonQuarters.Contains(match));
					aoPossiblesInSeasonQuarters.Add(oPossibleQuarterFinal);
				}
			}


			RandomUtils.shuffle(aoPossiblesInSeasonQuarters);
			for (int i = 0; i < aoTeamsBelongToPlayerConference.Count; i++)
			{
				int iTeamId = aoTeamsBelongToPlayerConference[i].m_iTeamUniqueId;
				if (iTeamId != m_oPlayingSeasonTournament.m_iPlayingTeamID)
				{
					SeasonMatch oPossibleQuarterFinal = m_oPlayingSeasonTournament.m_oSeasonMatches.First(match => (match.m_iTeamAId == iTeamId || match.m_iTeamBId == iTeamId) && !match.m_bIsInSeasonGame && !aoPossiblesInSeasonQuarters.Contains(match) && !aoPossiblesInSeasonSemis.Contains(match));
					aoPossiblesInSeasonSemis.Add(oPossibleQuarterFinal);
				}
			}

			RandomUtils.shuffle(aoPossiblesInSeasonSemis);

			// Tagged group games are pulled out and reinserted at 10 + (i + 1) * 3, which gives
			// positions 13, 16, 19 and 22 for i = 0 to 3, so the group games sit three apart.
			var aoInSeasonTournamentMatches = m_oPlayingSeasonTournament.m_oSeasonMatches.Where(match => match.m_bIsInSeasonGame).ToArray();

			for (int i = 0; i < aoInSeasonTournamentMatches.Length; i++)
			{
				m_oPlayingSeasonTournament.m_oSeasonMatches.Remove(aoInSeasonTournamentMatches[i]);
			}

			// Both pools are removed before any reinsertion, so the fixed positions below count
			// only the remaining games. The pools hold one entry per rival each, so indexing both
			// with i stays in range.
			for (int i = 0; i < aoPossiblesInSeasonQuarters.Count; i++)
			{
				m_oPlayingSeasonTournament.m_oSeasonMatches.Remove(aoPossiblesInSeasonQuarters[i]);
				m_oPlayingSeasonTournament.m_oSeasonMatches.Remove(aoPossiblesInSeasonSemis[i]);
			}

			for (int i = 0; i < aoInSeasonTournamentMatches.Length; i++)
			{
				m_oPlayingSeasonTournament.m_oSeasonMatches.Insert(10 + (i + 1) * 3, aoInSeasonTournamentMatches[i]);
				DebugManager.log(m_oPlayingSeasonTournament.m_oSeasonMatches.IndexOf(aoInSeasonTournamentMatches[i]).ToString(), eLogFlags.TALREFEN);
			}

			// For pair i, the quarterfinal pick is inserted at 30 + 3i, and the semifinal pick
			// then goes in at the same index, pushing the quarterfinal pick on one slot. So i = 0
			// places the semifinal pick at 30 and the quarterfinal pick at 31, and i = 1 places
			// them at 33 and 34. Insert throws if the list is shorter than the index.
			for (int i = 0; i < aoPossiblesInSeasonQuarters.Count; i++)
			{
				m_oPlayingSeasonTournament.m_oSeasonMatches.Remove(aoPossiblesInSeasonQuarters[i]);
				m_oPlayingSeasonTournament.m_oSeasonMatches.Insert((30 + i * 3), aoPossiblesInSeasonQuarters[i]);
				m_oPlayingSeasonTournament.m_oSeasonMatches.Insert((30 + i * 3), aoPossiblesInSeasonSemis[i]);
			}

			// Renumbers every game so m_iGameIndex matches its position after all the moves.
			for (int i = 0; i < m_oPlayingSeasonTournament.m_oSeasonMatches.Count; i++)
			{
				m_oPlayingSeasonTournament.m_oSeasonMatches[i].m_iGameIndex = i;
			}

			// The group phase is meant to produce four games, matching the count of 4 that
			// MarkMatchAsCompleted waits for before drawing the brackets.
			if (iAddCounter > 4)
				Debug.LogError("MORE THAN 4 GAMES WERE ADDED TO THE SEASON, VERIFY THE CREATION OF IN SEASON TOURNAMENT");
		}

		/// <summary>
		/// Closes the quarterfinal round after the player's quarterfinal. It simulates the other
		/// three quarterfinals, fills both conferences' semifinal slots and settles the simulated
		/// results into team records. It then either books the player's semifinal or hands the rest
		/// to the CPU strategy.
		/// </summary>
		private void ModifyAndAddSemiFinalGame(bool bHaveIWon, SeasonMatch oQuarterFinalMatch)
		{
			int iSelfIndex = Array.IndexOf(m_oPlayingSeasonTournament.SelfInSeasonQuarterBracket, m_oPlayingSeasonTournament.m_iPlayingTeamID);
			// Finds the partner slot in the quarterfinal pair: even slots pair with the next slot
			// and odd slots with the previous, so 2 gives 3 and 1 gives 0. On a loss, this partner
			// is the team that advanced.
			int iOtherIndex = iSelfIndex % 2 == 0 ? iSelfIndex + 1 : iSelfIndex - 1;
			List<int> iLoserTeams = new List<int>();
			List<int> iWinnerTeams = new List<int>();

			if (bHaveIWon)
			{
				// A player from the upper pair (slots 0/1) takes semifinal slot 0, and the
				// simulated winner of the lower pair takes slot 1. A player from the lower pair
				// has their game stored as game 1 and the upper pair simulated, and
				// AddSemiFinalsToCalendar then sets both semifinal slots.
				if (iSelfIndex == 0 || iSelfIndex == 1)
				{
					m_oPlayingSeasonTournament.SelfInSeasonSemisBracket[0] = m_oPlayingSeasonTournament.m_iPlayingTeamID;
					DebugManager.log("LOSER IS " + oQuarterFinalMatch.GetLoser().ToString(), eLogFlags.TALREFEN);

					SeasonMatch oWestQuarterFinalened = m_oPlayingSeasonTournament.QuarterSeasonBracketGames(true)[1].SetRandomWinner();
					m_oPlayingSeasonTournament.SelfInSeasonSemisBracket[1] = oWestQuarterFinalened.GetWinner();
					iWinnerTeams.Add(oWestQuarterFinalened.GetWinner());
					iLoserTeams.Add(oWestQuarterFinalened.GetLoser());
				}
				else
				{
					m_oPlayingSeasonTournament.SelfInSeasonSemisBracket[1] = m_oPlayingSeasonTournament.m_iPlayingTeamID;
					m_oPlayingSeasonTournament.QuarterSeasonBracketGames(true)[1] = oQuarterFinalMatch;

					SeasonMatch oWestQuarterFinalened = m_oPlayingSeasonTournament.QuarterSeasonBracketGames(true)[0].SetRandomWinner();
					iWinnerTeams.Add(oWestQuarterFinalened.GetWinner());
					iLoserTeams.Add(oWestQuarterFinalened.GetLoser());
				}

				m_oPlayingSeasonTournament.m_bHasClassifiedToInSeasonSemiFinals = true;
			}
			else
			{
				m_oPlayingSeasonTournament.m_bHasClassifiedToInSeasonSemiFinals = false;

				// On a loss, the player's partner advances in the player's place. The simulated
				// winner of the other pair fills the remaining semifinal slot, and upper-pair
				// teams stay in slot 0.
				if (iSelfIndex == 0 || iSelfIndex == 1)
				{
					SeasonMatch oWestQuarterFinalened = m_oPlayingSeasonTournament.QuarterSeasonBracketGames(true)[1].SetRandomWinner();
					m_oPlayingSeasonTournament.SelfInSeasonSemisBracket[1] = oWestQuarterFinalened.GetWinner();
					iWinnerTeams.Add(oWestQuarterFinalened.GetWinner());
					iLoserTeams.Add(oWestQuarterFinalened.GetLoser());

					m_oPlayingSeasonTournament.SelfInSeasonSemisBracket[0] = m_oPlayingSeasonTournament.SelfInSeasonQuarterBracket[iOtherIndex];
				}
				else
				{
					SeasonMatch oWestQuarterFinalened = m_oPlayingSeasonTournament.QuarterSeasonBracketGames(true)[0].SetRandomWinner();
					iWinnerTeams.Add(oWestQuarterFinalened.GetWinner());
					iLoserTeams.Add(oWestQuarterFinalened.GetLoser());

					m_oPlayingSeasonTournament.SelfInSeasonSemisBracket[1] = m_oPlayingSeasonTournament.SelfInSeasonQuarterBracket[iOtherIndex];
					m_oPlayingSeasonTournament.SelfInSeasonSemisBracket[0] = oWestQuarterFinalened.GetWinner();
				}
			}

			// Both quarterfinals of the other conference are simulated. Their winners form that
			// conference's semifinal, stored as a new match that is not in the schedule.
			SeasonMatch oOtherWinner0 = m_oPlayingSeasonTournament.QuarterSeasonBracketGames(false)[0].SetRandomWinner();
			m_oPlayingSeasonTournament.OtherInSeasonSemisBracket[0] = oOtherWinner0.GetWinner();

			SeasonMatch oOtherWinner1 = m_oPlayingSeasonTournament.QuarterSeasonBracketGames(false)[1].SetRandomWinner();
			m_oPlayingSeasonTournament.OtherInSeasonSemisBracket[1] = oOtherWinner1.GetWinner();

			m_oPlayingSeasonTournament.SemiFinalsSeasonGame(false)[0] = new SeasonMatch().SetTeams(oOtherWinner0.GetWinner(), oOtherWinner1.GetWinner());

			// Only simulated games go to CalculateOwedGames; the player's own quarterfinal is left
			// out of these lists.
			iWinnerTeams.Add(m_oPlayingSeasonTournament.QuarterSeasonBracketGames(false)[0].GetWinner());
			iWinnerTeams.Add(m_oPlayingSeasonTournament.QuarterSeasonBracketGames(false)[1].GetWinner());

			iLoserTeams.Add(m_oPlayingSeasonTournament.QuarterSeasonBracketGames(false)[0].GetLoser());
			iLoserTeams.Add(m_oPlayingSeasonTournament.QuarterSeasonBracketGames(false)[1].GetLoser());

			CalculateOwedGames(iWinnerTeams, iLoserTeams);

			if (bHaveIWon)
				AddSemiFinalsToCalendar(iSelfIndex);
			else
				m_oInSeasonCPUStrategy.CreateInSeasonCPUTournament(eSeasonMatchType.INSEASON_SEMIS, oQuarterFinalMatch);
		}

		/// <summary>
		/// Turns an unplayed game against the player's semifinal opponent into the semifinal and
		/// makes it the next game. The guard makes the call do nothing unless the quarterfinal was
		/// won.
		/// </summary>
		private void AddSemiFinalsToCalendar(int iSelfIndex)
		{
			if (!m_oPlayingSeasonTournament.m_bHasClassifiedToInSeasonSemiFinals) return;

			//Fix del Calendario
			int iEnemyId = iSelfIndex == 0 || iSelfIndex == 1 ? m_oPlayingSeasonTournament.QuarterSeasonBracketGames(true)[1].GetWinner() : m_oPlayingSeasonTournament.QuarterSeasonBracketGames(true)[0].GetWinner();

			// The search requires an m_iGameIndex greater than m_iPlayingGameIndex + 1 and no
			// score. The chosen fixture's quarterfinal flag is cleared below, so a game from
			// either reserve pool can serve.
			SeasonMatch oSemiFinal = m_oPlayingSeasonTournament.m_oSeasonMatches.FirstOrDefault(match => (match.m_iTeamAId == iEnemyId || match.m_iTeamBId == iEnemyId) && match.m_iGameIndex > m_oPlayingSeasonTournament.m_iPlayingGameIndex + 1 && match.m_iTeamBScore == 0 && match.m_iTeamAScore == 0);
			if (oSemiFinal.m_iTeamAScore > 0 || oSemiFinal.m_iTeamBScore > 0)
				DebugManager.logError("SE ESTA USANDO UN GAME YA CREADO PARA CONVERTIRLO EN SEMIS ", eLogFlags.TALREFEN);
			oSemiFinal.m_iTeamAId = m_oPlayingSeasonTournament.m_iPlayingTeamID;
			oSemiFinal.m_iTeamBId = iEnemyId;
			oSemiFinal.m_eSeasonGamesType = eSeasonGamesType.InSeasonSemifinalsGame;
			oSemiFinal.m_bIsQuarterFinalsGame = false;
			oSemiFinal.m_bIsSemiFinalGame = true;
			oSemiFinal.m_bIsInSeasonGame = true;
			m_oPlayingSeasonTournament.m_oSeasonMatches.Remove(oSemiFinal);
			int iSemifinalIndex = m_oPlayingSeasonTournament.m_iPlayingGameIndex + 1;
			m_oPlayingSeasonTournament.m_oSeasonMatches.Insert(iSemifinalIndex, oSemiFinal);

			for (int i = 0; i < m_oPlayingSeasonTournament.m_oSeasonMatches.Count; i++)
			{
				m_oPlayingSeasonTournament.m_oSeasonMatches[i].m_iGameIndex = i;
			}

			// Rewrites the semifinal slots from the player's quarterfinal position: the upper pair
			// gives [player, opponent] and the lower pair gives [opponent, player].
			m_oPlayingSeasonTournament.SemiFinalsSeasonGame(true)[0] = oSemiFinal;
			m_oPlayingSeasonTournament.SelfInSeasonSemisBracket[iSelfIndex == 0 || iSelfIndex == 1 ? 0 : 1] = m_oPlayingSeasonTournament.m_iPlayingTeamID;
			m_oPlayingSeasonTournament.SelfInSeasonSemisBracket[iSelfIndex == 0 || iSelfIndex == 1 ? 1 : 0] = iEnemyId;
		}

		/// <summary>
		/// Applies simulated results to team records. The player's team is not expected in either
		/// list, since its games are counted through MarkMatchAsCompleted, so its presence is
		/// logged as an error.
		/// </summary>
		private void CalculateOwedGames(List<int> aoWinnerTeams, List<int> aoLoserTeams)
		{
			if (aoWinnerTeams.Contains(m_oPlayingSeasonTournament.m_iPlayingTeamID) || aoLoserTeams.Contains(m_oPlayingSeasonTournament.m_iPlayingTeamID))
				DebugManager.logError("SE ESTAN EVALUANDO PARTIDAS DE IN SEASON ESTANDO EL JUGADOR DENTRO", eLogFlags.TALREFEN);
			foreach (int iWinnerTeamID in aoWinnerTeams)
			{
				FixGlobalComputeGames(m_oPlayingSeasonTournament.GetTeamRecord(iWinnerTeamID), true);
			}

			foreach (int iLoserTeamID in aoLoserTeams)
			{
				FixGlobalComputeGames(m_oPlayingSeasonTournament.GetTeamRecord(iLoserTeamID), false);
			}
		}

		/// <summary>
		/// Records one simulated result and compares it with what the team's strength row predicted
		/// at its current position. A mismatch adjusts the tournament-wide owed counters.
		/// </summary>
		private void FixGlobalComputeGames(BasketTeamRecord oTeamRecord, bool bVictory)
		{
			bool[] auiStrenghtDraw = iStrenghtDraw[oTeamRecord.m_iTeamStrenght];

			oTeamRecord.m_iSimulationTimes += 1;

			bool bExpected = false;

			// Inverted records read the row from the end. For example, with a ten-entry row and
			// m_iStrenghtLoop at 3, index 10 - 1 - 3 = 6 is read.
			if (!oTeamRecord.m_bIsInverted) bExpected = auiStrenghtDraw[oTeamRecord.m_iStrenghtLoop];
			else
			{
				int iIndex = auiStrenghtDraw.Length - 1 - oTeamRecord.m_iStrenghtLoop;
				bExpected = auiStrenghtDraw[iIndex];
			}

			// The position advances on every call and wraps from 10 back to 0, so positions 0 to 9
			// cycle.
			oTeamRecord.m_iStrenghtLoop += 1;

			if (oTeamRecord.m_iStrenghtLoop > 9) oTeamRecord.m_iStrenghtLoop = 0;

			if (bVictory)
			{
				oTeamRecord.m_iVictories += 1;
				oTeamRecord.m_iStreak += 1;
				oTeamRecord.m_iVictoriesInSeason += 1;
			}
			else
			{
				oTeamRecord.m_iStreak = 0;
				oTeamRecord.m_iLoses += 1;
				oTeamRecord.m_iLosesInSeason += 1;
			}

			// The win rate is a floored percentage of the record's running totals: 7 wins and 3
			// losses give 70, and 2 wins and 1 loss give 66. The denominator is at least 1,
			// because one of the totals was just incremented.
			float fWinRate = ((float)oTeamRecord.m_iVictories / (oTeamRecord.m_iLoses + oTeamRecord.m_iVictories)) * 100;
			oTeamRecord.m_fWinRate = (int)Math.Floor(fWinRate);
			// An unexpected win adds an owed defeat, and a lost game that was expected to be won
			// adds an owed victory. These counters sit on the playing tournament rather than the
			// team record, so all simulated teams share them.
			if (bVictory)
			{
				if (!bExpected) m_oSeasonManager.PlayingSeasonTournament.m_iOwedDefeats += 1;
			}
			else if (bExpected) m_oSeasonManager.PlayingSeasonTournament.m_iOwedVictories += 1;
		}

		/// <summary>
		/// Closes the semifinal round. It stores the player's semifinal, simulates the other
		/// conference's semifinal from OtherInSeasonSemisBracket, fills in the finalists and
		/// settles the simulated result.
		/// </summary>
		private void ModifyAndAddInSeasonFinals(bool bHaveIWon, SeasonMatch oMatch)
		{
			List<int> iLoserTeams = new List<int>();
			List<int> iWinnerTeams = new List<int>();

			m_oPlayingSeasonTournament.m_bHasClassifiedToInSeasonFinals = bHaveIWon;
			m_oPlayingSeasonTournament.SemiFinalsSeasonGame(true)[0] = oMatch;
			m_oPlayingSeasonTournament.SemiFinalsSeasonGame(false)[0] = new SeasonMatch().SetTeams(m_oPlayingSeasonTournament.OtherInSeasonSemisBracket[0], m_oPlayingSeasonTournament.OtherInSeasonSemisBracket[1]).SetRandomWinner();

			// InSeasonFinals keeps the western finalist at 0 and the eastern finalist at 1. The
			// player's conference slot gets the player after a win, or the team that beat them
			// after a loss.
			if (bHaveIWon)
				m_oPlayingSeasonTournament.InSeasonFinals[m_oPlayingSeasonTournament.m_ePlayingConference == BasketTeam.eConference.EASTERN ? 1 : 0] = m_oPlayingSeasonTournament.m_iPlayingTeamID;
			else
				m_oPlayingSeasonTournament.InSeasonFinals[m_oPlayingSeasonTournament.m_ePlayingConference == BasketTeam.eConference.EASTERN ? 1 : 0] = oMatch.GetWinner();

			m_oPlayingSeasonTournament.InSeasonFinals[m_oPlayingSeasonTournament.m_ePlayingConference == BasketTeam.eConference.EASTERN ? 0 : 1] = m_oPlayingSeasonTournament.SemiFinalsSeasonGame(false)[0].GetWinner();
			iWinnerTeams.Add(m_oPlayingSeasonTournament.SemiFinalsSeasonGame(false)[0].GetWinner());
			iLoserTeams.Add(m_oPlayingSeasonTournament.SemiFinalsSeasonGame(false)[0].GetLoser());
			// Only the simulated semifinal is passed on; the player's semifinal was already
			// counted through MarkMatchAsCompleted.
			CalculateOwedGames(iWinnerTeams, iLoserTeams);
			AddInSeasonFinals();
		}

		/// <summary>
		/// If the player is not in the final, it is simulated at once and its winner stored. If the
		/// player is in it, a new final match is created rather than reusing a fixture, so the
		/// schedule grows by one game.
		/// </summary>
		private void AddInSeasonFinals()
		{
			if (!m_oPlayingSeasonTournament.m_bHasClassifiedToInSeasonFinals)
			{
				m_oPlayingSeasonTournament.FinalsSeasonGame = new SeasonMatch().SetTeams(m_oPlayingSeasonTournament.InSeasonFinals[0], m_oPlayingSeasonTournament.InSeasonFinals[1]).SetRandomWinner();
				m_oPlayingSeasonTournament.InSeasonFinalsWinner = m_oPlayingSeasonTournament.FinalsSeasonGame.GetWinner();
			}
			else
			{
				SeasonMatch oInSeasonFinal = new SeasonMatch
				{
					m_iTeamAId = m_oPlayingSeasonTournament.m_iPlayingTeamID,
					m_iTeamBId = m_oPlayingSeasonTournament.InSeasonFinals[m_oPlayingSeasonTournament.m_ePlayingConference == BasketTeam.eConference.EASTERN ? 0 : 1],
					m_bIsFinalGame = true,
					m_bIsInSeasonGame = true,
					m_eSeasonGamesType = eSeasonGamesType.InSeasonFinalsGame

				};

				m_oPlayingSeasonTournament.FinalsSeasonGame = oInSeasonFinal;
				// The final is inserted as the game after the one just played. Every m_iGameIndex
				// is then renumbered by position, using a counter captured by the lambda.
				int iIndex = m_oPlayingSeasonTournament.m_iPlayingGameIndex + 1;
				m_oPlayingSeasonTournament.m_oSeasonMatches.Insert(iIndex, oInSeasonFinal);
				int iLoop = 0;
				m_oPlayingSeasonTournament.m_oSeasonMatches.ForEach(mach => { mach.m_iGameIndex = iLoop; iLoop++; });
			}
		}
	}
}
