/*
 * Builds a 30-team league scene and drives its season and playoffs managers the way the game's
 * menus and end-of-match screen do. League wires the phase assets into SeasonManager,
 * PlayOffsManager and TournamentFactory by reflection under an inactive root, switches it on, runs
 * a frame and loads the save and the teams. Its helpers then create slots, play or simulate the
 * player's next game through a MatchState from result, and check standings and seeds. SeasonTests
 * walk the regular season, the in-season cup, the play-in, playoff series and the bracket mode,
 * reloading the file where persistence matters. Random results follow the seed given to League, so
 * a run repeats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using bounce;
using UnityEngine;
using Xunit;
using static bounce.Tests.Scene;

namespace bounce.Tests
{
    /// <summary>
    /// The season scene as the menus hand it in: 30 teams in two conferences of three five-team
    /// divisions ("Team 01".."Team 15" west, "Team 16".."Team 30" east, ids -1..-30), the phase
    /// assets wired into the managers, the save under a fresh BOUNCE_DATA folder, and the loads
    /// InitializeBasic makes. The player's team is "Team 01" (-1), of the west.
    /// </summary>
    sealed class League : IDisposable
    {
        /// <summary>
        /// Team i goes to s_aeDivisions[(i - 1) / 5]: teams 1-5 Northwest, 6-10 Pacific, 11-15
        /// Southwest (the west), 16-20 Atlantic and so on.
        /// </summary>
        public static readonly eDivision[] s_aeDivisions = { eDivision.Northwest, eDivision.Pacific, eDivision.Southwest, eDivision.Atlantic, eDivision.Central, eDivision.Southeast };

        /// <summary>
        /// Field initializers run before the constructor body, so BOUNCE_DATA already names the new
        /// folder when the SaveManager first loads.
        /// </summary>
        private readonly DataFolder m_oFolder = new DataFolder();

        public readonly SeasonManager m_oSeason;
        public readonly PlayOffsManager m_oPlayOffs;
        public readonly BasketTeamManager m_oTeams;
        /// <summary>
        /// Kept so a test can press the simulate button by calling SimulateAllPlayOffsRounds
        /// directly.
        /// </summary>
        public readonly TournamentPlayOffs m_oTournamentPlayOffs;

        // ================================================================ //
        // SCENE
        // ================================================================ //

        public League(int _iSeed = 1)
        {
            // Everything below is added under this inactive root, so every setAll lands before any
            // Awake runs.
            GameObject oRoot = Scene.root("league");
            // Seeds Unity's generator; simulate and the CPU's results repeat for the same seed.
            UnityEngine.Random.InitState(_iSeed);
            Scene.add<SaveManager>(Scene.child(oRoot, "SaveManager"));
            Scene.add<AchievementsManager>(Scene.child(oRoot, "AchievementsManager"));
            // Team i gets id -i and name "Team " with two digits: i = 7 gives -7, "Team 07",
            // WESTERN, Pacific. The empty team has id 0 and no division.
            m_oTeams = Scene.add<BasketTeamManager>(Scene.child(oRoot, "BasketTeamManager"), o => setAll(o,
                ("m_aoBundledTeams", Enumerable.Range(1, 30).Select(i => container(-i, "Team " + i.ToString("00"), i <= 15 ? BasketTeam.eConference.WESTERN : BasketTeam.eConference.EASTERN, s_aeDivisions[(i - 1) / 5])).ToList()),
                ("m_oWesternDivisions", s_aeDivisions.Take(3).ToList()),
                ("m_oEasternDivisions", s_aeDivisions.Skip(3).ToList()),
                ("m_aoEmptyBasketTeam", container(0, "", BasketTeam.eConference.WESTERN, eDivision.NONE))));

            // One InSeasonCPU instance is shared by the cup asset and the regular phase.
            InSeasonCPU oCPU = ScriptableObject.CreateInstance<InSeasonCPU>();
            InSeasonTournament oInSeason = asset<InSeasonTournament>(("m_oInSeasonCPUStrategy", oCPU));
            SeasonRegularPhase oRegular = asset<SeasonRegularPhase>(("m_oInSeasonTournamentStrategy", oInSeason), ("m_oInSeasonCPUStrategy", oCPU));
            // Has no fields of its own to set, but the same instance goes to the play-in, the
            // factory and the SeasonManager.
            SeasonPlayOffs oSeasonPlayOffs = ScriptableObject.CreateInstance<SeasonPlayOffs>();
            SeasonPlayIn oPlayIn = asset<SeasonPlayIn>(("m_oSeasonPlayOffs", oSeasonPlayOffs));
            m_oTournamentPlayOffs = ScriptableObject.CreateInstance<TournamentPlayOffs>();
            // The factory receives the very same asset instances that the managers receive below.
            TournamentFactory oFactory = asset<TournamentFactory>(("m_oTournamentPlayOffs", m_oTournamentPlayOffs), ("m_oSeasonTournamentStrategy", oRegular),
                ("m_oInSeasonTournamentStrategy", oInSeason), ("m_oSeasonPlayOffs", oSeasonPlayOffs), ("m_oSeasonPlayIn", oPlayIn));

            // The field names must match the declared fields exactly; Scene.field throws
            // MissingFieldException for any name it cannot find.
            m_oSeason = Scene.add<SeasonManager>(Scene.child(oRoot, "SeasonManager"), o => setAll(o, ("m_oNotificationManager", ScriptableObject.CreateInstance<SeasonNotificationManager>()),
                ("m_oSeasonTournamentStrategy", oRegular), ("m_oInSeasonTournamentStrategy", oInSeason), ("m_oSeasonPlayOffs", oSeasonPlayOffs),
                ("m_oSeasonPlayIn", oPlayIn), ("m_oTournamentFactory", oFactory)));
            // "mOTournamentFactory" is used as spelled, since reflection looks the field up by
            // that exact name.
            m_oPlayOffs = Scene.add<PlayOffsManager>(Scene.child(oRoot, "PlayOffsManager"), o => setAll(o, ("mOTournamentFactory", oFactory), ("m_oTournamentPlayOffs", m_oTournamentPlayOffs)));

            // Awake now runs on every child, with its fields already set.
            oRoot.SetActive(true);
            // The order is one frame of the engine loop, then the save load, then the teams load;
            // reload repeats only the save part.
            EngineLoop.Run(1);
            reload();
            m_oTeams.load();
        }

        public void Dispose()
        {
            // Restores BOUNCE_DATA and deletes the folder; the tests hold a League with using var
            // so this runs even when an assertion fails.
            m_oFolder.Dispose();
        }

        /// <summary>The save read back from its file, as the next start of the game does.</summary>
        public SaveData reload()
        {
            // Reads the file again; tests take the reloaded slot from the returned data and
            // re-select the slot before playing on.
            SceneSingleton<SaveManager>.Instance.Load();
            return SaveManager.saveData;
        }

        static BasketTeamContainer container(int _iId, string _sName, BasketTeam.eConference _eConference, eDivision _eDivision)
        {
            // A team with no members: m_oData is set but its member array is empty.
            BasketTeamContainer o = ScriptableObject.CreateInstance<BasketTeamContainer>();
            o.m_oTeam = new BasketTeam
            {
                m_iTeamUniqueId = _iId, m_sName = _sName, m_eConference = _eConference, m_eDivision = _eDivision,
                m_oData = new BasketTeam.BasketTeamData { m_aoMembers = new BasketTeam.TeamMember[0] }
            };
            return o;
        }

        /// <summary>
        /// A ScriptableObject with the given serialized fields set by reflection, as a project
        /// asset would carry them.
        /// </summary>
        static T asset<T>(params (string, object)[] _aoFields) where T : ScriptableObject
        {
            T o = ScriptableObject.CreateInstance<T>();
            setAll(o, _aoFields);
            return o;
        }

        // ================================================================ //
        // SEASON
        // ================================================================ //

        public SeasonTournament tournament => m_oSeason.PlayingSeasonTournament;

        /// <summary>
        /// The match at the slot's playing index, which each completed match moves forward.
        /// </summary>
        public SeasonMatch nextMatch => tournament.m_oSeasonMatches[tournament.m_iPlayingGameIndex];

        /// <summary>
        /// Side A first, then side B; tests compare this order as given.
        /// </summary>
        public static int[] teams(SeasonMatch _oMatch) => new[] { _oMatch.m_iTeamAId, _oMatch.m_iTeamBId };

        /// <summary>
        /// Assumes the player (-1) plays in the match; when neither side is -1 it returns side A.
        /// </summary>
        public static int rival(SeasonMatch _oMatch) => _oMatch.m_iTeamAId == -1 ? _oMatch.m_iTeamBId : _oMatch.m_iTeamAId;

        /// <summary>
        /// Team ids in the order of the conference's record array, read as the standings: index 0
        /// is first place.
        /// </summary>
        public int[] standings(BasketTeam.eConference _eConference) => (_eConference == BasketTeam.eConference.WESTERN ? tournament.m_oWesternBasketTeamRecords : tournament.m_oEasternBasketTeamRecords).Select(r => r.m_iPlayingTeamID).ToArray();

        /// <summary>A new season in slot 0 for the player's team, as the slot and team menus make it.</summary>
        public SeasonTournament newSeason()
        {
            // The slot must be selected before it is created; CreateNewTournamentSlot then builds
            // it for team -1.
            m_oSeason.SetSelectedSeasonTournamentSlot(0);
            m_oSeason.CreateNewTournamentSlot(-1);
            return tournament;
        }

        /// <summary>The player's next match, ended as the match ends it (EndMatchUI), won or lost.</summary>
        public void play(bool _bWin)
        {
            // The player (-1) is named as the deciding team, so its side scores 100 when _bWin is
            // true.
            m_oSeason.MarkSeasonMatchAsCompleted(result(nextMatch.m_iTeamAId, nextMatch.m_iTeamBId, -1, _bWin));
        }

        /// <summary>The player's next match simulated as the season screen does it: counted as simulated, then a random result.</summary>
        public void simulate()
        {
            // Taken before the match is completed, because completing it moves the playing index
            // on.
            SeasonMatch oMatch = nextMatch;
            // Random.Range with int bounds excludes the upper one, so this yields 0 or 1: a win
            // half the time, following the League's seed.
            MatchState oState = result(oMatch.m_iTeamAId, oMatch.m_iTeamBId, -1, UnityEngine.Random.Range(0, 2) == 0);
            // Counted before the result is applied; the first test expects the counter to be 1
            // after one simulated game.
            tournament.m_oSimulationData.AddSimulatedGame(oMatch);
            m_oSeason.MarkSeasonMatchAsCompleted(oState);
        }

        /// <summary>A finished match of the two teams; the given team wins 100-90 or loses 90-100.</summary>
        public MatchState result(int _iTeam0, int _iTeam1, int _iTeam, bool _bWin)
        {
            var oState = new MatchState(false) { m_aoTeam0 = m_oTeams.getTeam(_iTeam0), m_aoTeam1 = m_oTeams.getTeam(_iTeam1) };
            // Example: teams -5 and -1 with _iTeam = -1 and _bWin = true: (-5 == -1) is false,
            // false == true is false, so team 0 loses 90-100 and -1 wins. If _iTeam is on neither
            // side, team 0 wins exactly when _bWin is false.
            bool bTeam0Wins = (_iTeam0 == _iTeam) == _bWin;
            oState.m_aiScore[0] = bTeam0Wins ? 100 : 90;
            oState.m_aiScore[1] = bTeam0Wins ? 90 : 100;
            return oState;
        }

        /// <summary>Every team has played as many games as the player: no one left out or counted twice.</summary>
        public void assertAllPlayedAsManyAsThePlayer()
        {
            // The player's games so far, taken from its own record.
            int iPlayed = tournament.GetSelfTeamRecord().m_iVictories + tournament.GetSelfTeamRecord().m_iLoses;
            // Every record of both conferences must show that same count, so a team skipped or
            // counted twice on any game day fails here.
            Assert.All(tournament.m_oWesternBasketTeamRecords.Concat(tournament.m_oEasternBasketTeamRecords), r => Assert.Equal(iPlayed, r.m_iVictories + r.m_iLoses));
        }

        /// <summary>
        /// The standings set so the player ends at the given place of the west, each team three
        /// wins from the next, then the last regular game won.
        /// </summary>
        public void endRegularSeasonAt(int _iRank)
        {
            // The player's record is taken out and reinserted at index _iRank - 1, so rank 6 puts
            // it at index 5.
            BasketTeamRecord oSelf = tournament.GetSelfTeamRecord();
            List<BasketTeamRecord> aoWest = tournament.m_oWesternBasketTeamRecords.Where(r => r != oSelf).ToList();
            aoWest.Insert(_iRank - 1, oSelf);
            // Indexes 0 to 14 get 60, 57, ..., 18 wins in both conferences; with rank 6 the player
            // has 45. Losses are left as they are.
            for (int i = 0; i < 15; i++)
            {
                // The list holds the tournament's own record objects, so setting wins here changes
                // the tournament.
                aoWest[i].m_iVictories = 60 - 3 * i;
                tournament.m_oEasternBasketTeamRecords[i].m_iVictories = 60 - 3 * i;
            }
            // Index 81 is the last of the 82 regular games (0 to 81), so the next result ends the
            // regular season.
            tournament.m_iPlayingGameIndex = 81;
            // On this last game day every team gains at most one win. A gap of three keeps the
            // order: at rank 6 the player has 46, the team above 48 or 49, the team below 42 or
            // 43.
            play(true);
        }

        /// <summary>
        /// A conference's finished play-in: 7 meets 8 and 9 meets 10; the 7-8 winner is seed 7, the
        /// 9-10 winner meets the 7-8 loser for seed 8 (slot 1); the six direct seeds stay; eight
        /// different teams.
        /// </summary>
        public void assertPlayInSeeds(BasketTeam.eConference _eConference, int[] _aiStandings)
        {
            // The first play-in day; by the assertions below, index 1 holds the 7-8 game and index
            // 0 the 9-10 game.
            SeasonMatch[] aoFirst = tournament.PlayInBracket(false, 1, true, _eConference);
            SeasonMatch oSecond = tournament.PlayInBracket(false, 2, true, _eConference)[0];
            // The conference's eight seed slots.
            int[] aiSeeds = _eConference == BasketTeam.eConference.EASTERN ? tournament.m_sPlayInTournament.m_iClassifiedEastTeam : tournament.m_sPlayInTournament.m_iClassifiedWestTeam;
            Assert.Equal(new[] { _aiStandings[6], _aiStandings[7] }, teams(aoFirst[1]));
            Assert.Equal(new[] { _aiStandings[8], _aiStandings[9] }, teams(aoFirst[0]));
            // Compared after sorting, since which side each team takes is not fixed.
            Assert.Equal(new[] { aoFirst[0].GetWinner(), aoFirst[1].GetLoser() }.OrderBy(i => i), teams(oSecond).OrderBy(i => i));
            Assert.Equal(aoFirst[1].GetWinner(), aiSeeds[7]);
            Assert.Equal(oSecond.GetWinner(), aiSeeds[1]);
            // Slots 1 and 7 are skipped; the rest hold ranks 1, 4, 5, 3, 6, 2 (indexes 0, 3, 4, 2,
            // 5, 1), so the bracket reads 1, 8, 4, 5, 3, 6, 2, 7.
            Assert.Equal(new[] { 0, 3, 4, 2, 5, 1 }.Select(i => _aiStandings[i]), aiSeeds.Where((t, i) => i != 1 && i != 7));
            // No team holds two seeds.
            Assert.Equal(8, aiSeeds.Distinct().Count());
        }

        // ================================================================ //
        // PLAYOFFS MODE
        // ================================================================ //

        public PlayOffsTournament playOffs => m_oPlayOffs.PlayingPlayOffsTournament;

        /// <summary>
        /// A playoffs slot as its menus make it: slot 0 picked, the bracket and best of seven
        /// accepted, the teams of each conference and the human teams chosen, then the slot created.
        /// </summary>
        public PlayOffsTournament newPlayOffs(ePlayOffsType _eType, int[] _aiWest, int[] _aiEast, params int[] _aiHumans)
        {
            m_oPlayOffs.SetSelectedPlayOffsTournamentSlot(0);
            m_oPlayOffs.SetupPlayOffsTypeSlot(_eType);
            // Best of seven, the series length the playoffs tests expect.
            playOffs.GetPlayOffsSettings = new MatchSettingsSaveData { m_oBestOf = 7 };
            playOffs.WesternPlayingTeamIds = _aiWest;
            playOffs.EasternPlayingTeamIds = _aiEast;
            // Ids -16 to -30 are eastern and -1 to -15 western, so -16 goes east and -15 west.
            playOffs.EasternHumanTeams = _aiHumans.Where(i => i < -15).ToArray();
            playOffs.WesternHumanTeams = _aiHumans.Where(i => i >= -15).ToArray();
            // Created last, after the type, settings, teams and humans are set on the slot.
            m_oPlayOffs.CreateNewPlayOffsSlot();
            return playOffs;
        }

        /// <summary>The next human match-up played, as the match ends it (EndMatchUI), won or lost by its human side.</summary>
        public PlayOffsMatchUp playPlayOffs(bool _bWin)
        {
            PlayOffsMatchUp o = playOffs.GetNextHumanMatchUp();
            // In each side's pair, First flags a human side and Second is its team id; this takes
            // the flagged side's id, or side B's when side A is not flagged.
            int iHuman = o.m_oPlayerAdata.First ? o.m_oPlayerAdata.Second : o.m_oPlayerBdata.Second;
            // Side A's team is team 0, and the human is the deciding team, so _bWin is the human's
            // result.
            m_oPlayOffs.MarkPlayOffsMatchAsCompleted(result(o.m_oPlayerAdata.Second, o.m_oPlayerBdata.Second, iHuman, _bWin));
            // Returned so the test can look at the series it just played.
            return o;
        }
    }

    /// <summary>
    /// Each test builds its own League, with its own data folder, and disposes of it; the assembly
    /// runs tests one at a time, since the engine and the save are shared static state.
    /// </summary>
    public class SeasonTests
    {
        [Fact]
        public void NewSeasonBuildsItsCalendarRecordsResultsAndKeepsItsSlot()
        {
            // using var disposes of the League at the end of the method, even after a failed
            // assertion.
            using var oLeague = new League();
            SeasonTournament oSeason = oLeague.newSeason();
            // The slot is the very object held in the save data, so saving writes this instance.
            Assert.Same(SaveManager.saveData.m_aoSeasonTournaments[0], oSeason);
            Assert.Equal(82, oSeason.m_oSeasonMatches.Count);
            // Exclusive or: exactly one side of every match is the player.
            Assert.All(oSeason.m_oSeasonMatches, m => Assert.True(m.m_iTeamAId == -1 ^ m.m_iTeamBId == -1));
            // Game indexes run 0 to 81 in calendar order.
            Assert.Equal(Enumerable.Range(0, 82), oSeason.m_oSeasonMatches.Select(m => m.m_iGameIndex));
            // Four games against each division rival, three or four against the rest of the
            // conference, two against each team of the other one.
            var dGames = oSeason.m_oSeasonMatches.GroupBy(League.rival).ToDictionary(g => g.Key, g => g.Count());
            // Ids -2 to -5 are the player's Northwest division mates.
            Assert.All(Enumerable.Range(2, 4), i => Assert.Equal(4, dGames[-i]));
            // Ten other western teams: six with 4 games and four with 3 games is 36. Adding 16
            // division games and 30 against the east gives the 82.
            Assert.Equal(new[] { 3, 3, 3, 3, 4, 4, 4, 4, 4, 4 }, Enumerable.Range(6, 10).Select(i => dGames[-i]).OrderBy(i => i));
            // Ids -16 to -30, the whole east, twice each.
            Assert.All(Enumerable.Range(16, 15), i => Assert.Equal(2, dGames[-i]));

            // Read before playing, because playing moves nextMatch on.
            int iOpponent = League.rival(oLeague.nextMatch);
            oLeague.play(true);
            Assert.Equal(1, oSeason.m_iPlayingGameIndex);
            Assert.True(oSeason.m_oSeasonMatches[0].m_bIsVictory);
            Assert.Equal((1, 0), (oSeason.GetSelfTeamRecord().m_iVictories, oSeason.GetSelfTeamRecord().m_iLoses));
            // The opponent's record shows the loss on its side.
            Assert.Equal((0, 1), (oSeason.GetTeamRecord(iOpponent).m_iVictories, oSeason.GetTeamRecord(iOpponent).m_iLoses));
            // Every other team played one simulated game.
            Assert.All(oSeason.m_oWesternBasketTeamRecords.Concat(oSeason.m_oEasternBasketTeamRecords), r => Assert.Equal(1, r.m_iVictories + r.m_iLoses));

            // Read back from the file, not from memory.
            SeasonTournament oLoaded = oLeague.reload().m_aoSeasonTournaments[0];
            Assert.Equal((-1, eSeasonTournamentState.RegularSeason, 1), (oLoaded.m_iPlayingTeamID, oLoaded.m_eSeasonTournamentState, oLoaded.m_iPlayingGameIndex));
            Assert.Equal(1, oLoaded.GetSelfTeamRecord().m_iVictories);
            // The calendar's pairings come back in the same order.
            Assert.Equal(oSeason.m_oSeasonMatches.Select(m => (m.m_iTeamAId, m.m_iTeamBId)), oLoaded.m_oSeasonMatches.Select(m => (m.m_iTeamAId, m.m_iTeamBId)));

            // The loaded slot plays on, by hand or simulated.
            oLeague.m_oSeason.SetSelectedSeasonTournamentSlot(0);
            // A loss on the reloaded slot brings the player to 1-1.
            oLeague.play(false);
            Assert.Equal((1, 1), (oLeague.tournament.GetSelfTeamRecord().m_iVictories, oLeague.tournament.GetSelfTeamRecord().m_iLoses));
            oLeague.simulate();
            // Three games played in all; only the simulated one is counted as a simulation.
            Assert.Equal((3, 1), (oLeague.tournament.m_iPlayingGameIndex, oLeague.tournament.m_oSimulationData.m_iRegularPhaseSimulations));

            // After the delete, the file holds an empty NonStarted slot at index 0 and still three
            // slots.
            oLeague.m_oSeason.DeleteSeasonSlot(0);
            oLoaded = oLeague.reload().m_aoSeasonTournaments[0];
            Assert.Equal(eSeasonTournamentState.NonStarted, oLoaded.m_eSeasonTournamentState);
            Assert.Empty(oLoaded.m_oSeasonMatches);
            Assert.Equal(3, SaveManager.saveData.m_aoSeasonTournaments.Count);
        }

        [Fact]
        public void InSeasonCupDrawsGroupsAndInsertsTheKnockoutGamesAsThePlayerGoesOn()
        {
            using var oLeague = new League();
            SeasonTournament oSeason = oLeague.newSeason();
            // The cup's data for this slot: groups, brackets and the CPU round.
            InSeasonTournamentSaveData oCup = oSeason.m_oPlayingSeasonTournamentSaveData;

            // Six groups of five, three per conference, each division giving 2, 2 and 1 teams.
            int[][] aaiGroups = oCup.m_sInSeasonTournamentGroups.Select(g => g.TournamentGroup).ToArray();
            // Every one of the 30 teams appears in exactly one group.
            Assert.Equal(Enumerable.Range(1, 30).Select(i => -i).OrderBy(i => i), aaiGroups.SelectMany(g => g).OrderBy(i => i));
            // The first three groups are western teams only.
            Assert.All(aaiGroups.Take(3).SelectMany(g => g), i => Assert.True(i >= -15));
            // (-i - 1) / 5 is the division index: id -7 gives 6 / 5 = 1, Pacific. Every group
            // holds one team of one division and two of each of the other two.
            Assert.All(aaiGroups, g => Assert.Equal(new[] { 1, 2, 2 }, g.GroupBy(i => (-i - 1) / 5).Select(d => d.Count()).OrderBy(c => c)));
            int[] aiGroup = aaiGroups.Single(g => g.Contains(-1));
            // The season keeps the player's own group.
            Assert.Equal(aiGroup, oSeason.m_iSelfInSeasonTournamentGroup);
            // One game against each groupmate, spread over the calendar.
            SeasonMatch[] aoGroupGames = oSeason.m_oSeasonMatches.Where(m => m.m_eSeasonGamesType == eSeasonGamesType.InSeasonTournamentGame).ToArray();
            // Game days 13, 16, 19 and 22: one game every third day.
            Assert.Equal(new[] { 13, 16, 19, 22 }, aoGroupGames.Select(m => m.m_iGameIndex));
            // One game against each groupmate, none against the player itself.
            Assert.Equal(aiGroup.Where(i => i != -1).OrderBy(i => i), aoGroupGames.Select(League.rival).OrderBy(i => i));

            // Four group wins make the player its group's winner: the quarterfinal comes next.
            while (oSeason.m_iPlayingGameIndex <= 22) oLeague.play(true);
            // Set after the fourth group game, at index 22.
            Assert.True(oSeason.m_bHasClassifiedToInSeasonQuarters);
            // One cup win per groupmate: four in a five-team group.
            Assert.Equal(aiGroup.Length - 1, oSeason.GetSelfTeamRecord().m_iVictoriesInSeason);
            // Group winners take quarterfinal seeds 0, 2 and 3, the best runner-up seed 1; 0 meets 1, 2 meets 3.
            int iSeed = new[] { 0, 2, 3 }[Array.IndexOf(aaiGroups, aiGroup)];
            // The player's group index picks its seed: group 0 gives 0, group 1 gives 2, group 2
            // gives 3.
            Assert.Equal(-1, oCup.m_iInSeasonQuarterFinalsWest[iSeed]);
            Assert.All(oCup.m_iInSeasonQuarterFinalsEast, i => Assert.True(i < -15));
            Assert.True(oLeague.nextMatch.m_bIsQuarterFinalsGame);
            // Seeds meet in pairs 0-1 and 2-3; for example, group 1 gives seed 2, whose rival sits
            // in slot 3.
            int iRival = oCup.m_iInSeasonQuarterFinalsWest[new[] { 1, 0, 3, 2 }[iSeed]];
            Assert.Equal((-1, iRival), (oLeague.nextMatch.m_iTeamAId, oLeague.nextMatch.m_iTeamBId));
            // The quarterfinal takes a calendar place; the calendar still has 82 games.
            Assert.Equal(82, oSeason.m_oSeasonMatches.Count);

            oLeague.play(true);
            Assert.True(oLeague.nextMatch.m_bIsSemiFinalGame);
            // Seeds 0 and 1 play quarterfinal match 0, so the other western winner comes from
            // match 1 and the player takes the first semifinal place; seeds 2 and 3 are the other
            // way round.
            int iOtherWinner = oCup.m_iInSeasonQuarterFinalsWestMatches[iSeed < 2 ? 1 : 0].GetWinner();
            Assert.Equal(iSeed < 2 ? new[] { -1, iOtherWinner } : new[] { iOtherWinner, -1 }, oCup.m_iInSeasonSemiFinalsWest);
            Assert.Equal((-1, iOtherWinner), (oLeague.nextMatch.m_iTeamAId, oLeague.nextMatch.m_iTeamBId));
            // The other conference's quarterfinals were played by the CPU.
            Assert.Equal(oCup.m_iInSeasonQuarterFinalsEastMatches.Select(m => m.GetWinner()), oCup.m_iInSeasonSemiFinalsEast);
            // The CPU's cup and league games keep every team level with the player.
            oLeague.assertAllPlayedAsManyAsThePlayer();

            oLeague.play(true);
            Assert.True(oLeague.nextMatch.m_bIsFinalGame);
            Assert.Equal(new[] { -1, oCup.m_iInSeasonSemiFinalEastMatches[0].GetWinner() }, oCup.m_iInSeasonFinal);
            // The final is added as an 83rd match.
            Assert.Equal(83, oSeason.m_oSeasonMatches.Count);
            oLeague.assertAllPlayedAsManyAsThePlayer();

            // The final crowns the player and leaves the calendar, uncounted in the standings.
            int iVictories = oSeason.GetSelfTeamRecord().m_iVictories, iIndex = oSeason.m_iPlayingGameIndex;
            oLeague.play(true);
            Assert.Equal(-1, oCup.m_iInSeasonFinalsWinner);
            Assert.Contains(eSeasonNotificationType.InSeasonFinalsWon, oSeason.m_oPendingSeasonNotificationTypes);
            // Once played, the final leaves the calendar: 82 games again, the index unchanged and
            // no win added.
            Assert.Equal((82, iIndex, iVictories), (oSeason.m_oSeasonMatches.Count, oSeason.m_iPlayingGameIndex, oSeason.GetSelfTeamRecord().m_iVictories));
            // The game indexes are still 0 to 81 with no gap.
            Assert.Equal(Enumerable.Range(0, 82), oSeason.m_oSeasonMatches.Select(m => m.m_iGameIndex));
            oLeague.assertAllPlayedAsManyAsThePlayer();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void InSeasonCupIsPlayedByTheCpuOnceThePlayerIsOut(bool _bWinsGroup)
        {
            using var oLeague = new League();
            SeasonTournament oSeason = oLeague.newSeason();
            InSeasonTournamentSaveData oCup = oSeason.m_oPlayingSeasonTournamentSaveData;

            while (oSeason.m_iPlayingGameIndex <= 22) oLeague.play(_bWinsGroup);
            // With all group games won or all lost, the quarterfinal place follows the result.
            Assert.Equal(_bWinsGroup, oSeason.m_bHasClassifiedToInSeasonQuarters);
            if (_bWinsGroup)
            {
                // A lost quarterfinal: the CPU plays the rest from the semifinals.
                int iRival = League.rival(oLeague.nextMatch);
                oLeague.play(false);
                Assert.False(oSeason.m_bHasClassifiedToInSeasonSemiFinals);
                // Round 2: the quarterfinals have been played by the CPU.
                Assert.Equal(2, oCup.m_iInSeasonCPURound);
                Assert.Equal(oCup.m_iInSeasonQuarterFinalsWestMatches.Select(m => m.GetWinner()), oCup.m_iInSeasonSemiFinalsWest);
                // The team that beat the player is among the semifinalists.
                Assert.Contains(iRival, oCup.m_iInSeasonSemiFinalsWest);
            }
            else
            {
                // Out in the groups: the CPU plays the quarterfinals on a later game day.
                Assert.DoesNotContain(-1, oCup.m_iInSeasonQuarterFinalsWest);
                // Round 1: the quarterfinals are drawn but not yet played.
                Assert.Equal(1, oCup.m_iInSeasonCPURound);
                // At this point there is exactly one game day marked for the CPU.
                SeasonMatch oQuarters = oSeason.m_oSeasonMatches.Single(m => m.m_eSeasonGamesType == eSeasonGamesType.InSeasonCPU);
                while (oSeason.m_iPlayingGameIndex <= oQuarters.m_iGameIndex) oLeague.play(true);
                Assert.Equal(oCup.m_iInSeasonQuarterFinalsWestMatches.Select(m => m.GetWinner()), oCup.m_iInSeasonSemiFinalsWest);
                Assert.Equal(oCup.m_iInSeasonQuarterFinalsEastMatches.Select(m => m.GetWinner()), oCup.m_iInSeasonSemiFinalsEast);
                // Once that day has passed, the CPU round is 2.
                Assert.Equal(2, oCup.m_iInSeasonCPURound);
            }
            // 0 means no cup winner yet.
            Assert.Equal(0, oCup.m_iInSeasonFinalsWinner);
            oLeague.assertAllPlayedAsManyAsThePlayer();

            // The semifinals and the final are played on the next game day marked for the CPU.
            SeasonMatch oSemis = oSeason.m_oSeasonMatches.Last(m => m.m_eSeasonGamesType == eSeasonGamesType.InSeasonCPU);
            // That day is still ahead of the player.
            Assert.True(oSemis.m_iGameIndex >= oSeason.m_iPlayingGameIndex);
            while (oSeason.m_iPlayingGameIndex <= oSemis.m_iGameIndex) oLeague.play(true);
            // The west's semifinal winner is first in the final, the east's second.
            Assert.Equal(new[] { oCup.m_iInSeasonSemiFinalsWestMatches[0].GetWinner(), oCup.m_iInSeasonSemiFinalEastMatches[0].GetWinner() }, oCup.m_iInSeasonFinal);
            Assert.Contains(oCup.m_iInSeasonFinalsWinner, oCup.m_iInSeasonFinal);
            oLeague.assertAllPlayedAsManyAsThePlayer();
        }

        [Fact]
        public void RegularSeasonLeaderGoesToThePlayoffsAndWinsTheChampionship()
        {
            using var oLeague = new League();
            // The loop below plays until the state leaves RegularSeason.
            SeasonTournament oSeason = oLeague.newSeason();
            while (oSeason.m_eSeasonTournamentState == eSeasonTournamentState.RegularSeason) oLeague.play(true);

            // 82 wins: first of the west, straight to the playoffs against the eighth seed.
            Assert.Equal((82, 0), (oSeason.GetSelfTeamRecord().m_iVictories, oSeason.GetSelfTeamRecord().m_iLoses));
            Assert.Equal((eSeasonTournamentState.PlayOffs, eSeasonSubState.SeasonDirectPlayOffs), (oSeason.m_eSeasonTournamentState, oSeason.m_eSeasonTournamentSubState));
            // The player's record is at index 0 of the western records, which are kept in
            // standings order.
            Assert.Same(oSeason.GetSelfTeamRecord(), oSeason.m_oWesternBasketTeamRecords[0]);
            // The save counts seasons finished first in the west.
            Assert.Equal(1, SaveManager.saveData.m_iWestSeasonsRegularFirstRank);
            Assert.Contains(eSeasonNotificationType.PlayoffsClassification, oSeason.m_oPendingSeasonNotificationTypes);
            SeasonPlayOffsTournamentSaveData oBracket = oSeason.mOPlayingSeasonPlayOffTournamentSaveData;
            Assert.Equal(-1, oBracket.m_iClassifiedWestTeamInOrder[0]);
            // Seed slot 2 is the fourth place (index 3), following the 1, 8, 4, 5 layout.
            Assert.Equal(oSeason.m_oWesternBasketTeamRecords[3].m_iPlayingTeamID, oBracket.m_iClassifiedWestTeamInOrder[2]);
            // The first opponent is in slot 1, the eighth seed.
            Assert.Equal(oBracket.m_iClassifiedWestTeamInOrder[1], League.rival(oLeague.nextMatch));
            // 82 + 7: a full best-of-seven series is added up front.
            Assert.Equal(89, oSeason.m_oSeasonMatches.Count);
            // Index 82 is the first playoff game.
            Assert.Equal(82, oSeason.m_iPlayingGameIndex);
            Assert.All(oSeason.m_oSeasonMatches.Skip(82), m => Assert.Equal(eSeasonGamesType.PlayoffsGame, m.m_eSeasonGamesType));

            // Four wins end each series; the next one is scheduled against its winner.
            for (int iRound = 1; iRound <= 4; iRound++)
            {
                // GetPlayOffsState holds the round being played, 1 to 4.
                Assert.Equal(iRound, oSeason.GetPlayOffsState);
                int iRival = League.rival(oLeague.nextMatch);
                // Four straight wins end the series.
                for (int i = 0; i < 4; i++) oLeague.play(true);
                if (iRound < 4)
                {
                    // For example, after round 1 the index is 86 and the count 93: none of the
                    // swept series' games are left, and seven new ones are ahead.
                    Assert.Equal(oSeason.m_iPlayingGameIndex + 7, oSeason.m_oSeasonMatches.Count);
                    Assert.NotEqual(iRival, League.rival(oLeague.nextMatch));
                }
            }
            // The final puts the east's third-round winner on side A and the player on side B.
            Assert.Equal(new[] { oBracket.m_oEasternThridRound.GetWinner(), -1 }, new[] { oBracket.m_oSeasonFinals.m_iPlayerAID, oBracket.m_oSeasonFinals.m_iPlayerBID });
            Assert.Equal(eSeasonGamesType.PlayoffsFinalsGame, oSeason.m_oSeasonMatches.Last().m_eSeasonGamesType);

            // The champion: the season ends, the title and the 4-0 final are recorded.
            Assert.True(oSeason.m_bHasWonTheSeason);
            Assert.Equal(eSeasonTournamentState.Ended, oSeason.m_eSeasonTournamentState);
            Assert.Contains(eSeasonNotificationType.PlayoffsVictory, oSeason.m_oPendingSeasonNotificationTypes);
            // No games are left after the playing index.
            Assert.Equal(oSeason.m_iPlayingGameIndex, oSeason.m_oSeasonMatches.Count);
            // Both counters count this title: the season won and a best-of-seven playoffs won.
            Assert.Equal((1, 1), (SaveManager.saveData.m_iSeasonsWon, SaveManager.saveData.m_iBestOf7PlayOffsWon));
            SeasonTournament oLoaded = oLeague.reload().m_aoSeasonTournaments[0];
            // The ended state and the title come back from the file.
            Assert.Equal((eSeasonTournamentState.Ended, true), (oLoaded.m_eSeasonTournamentState, oLoaded.m_bHasWonTheSeason));
        }

        [Fact]
        public void LostFinalEndsTheSeasonInSecondPlace()
        {
            using var oLeague = new League();
            SeasonTournament oSeason = oLeague.newSeason();
            // First place, with the first playoff game next.
            oLeague.endRegularSeasonAt(1);
            // Twelve wins are three sweeps, the rounds before the final.
            for (int i = 0; i < 12; i++) oLeague.play(true);
            Assert.Equal(eSeasonGamesType.PlayoffsFinalsGame, oLeague.nextMatch.m_eSeasonGamesType);

            for (int i = 0; i < 4; i++) oLeague.play(false);
            Assert.Equal(eSeasonTournamentState.Ended, oSeason.m_eSeasonTournamentState);
            Assert.Contains(eSeasonNotificationType.PlayoffsSecondPlace, oSeason.m_oPendingSeasonNotificationTypes);
            // Losing the final counts as second place, not as a playoffs exit.
            Assert.DoesNotContain(eSeasonNotificationType.SeasonLostInPlayOffs, oSeason.m_oPendingSeasonNotificationTypes);
        }

        /// <summary>
        /// Rank 6 goes straight to the playoffs, 10 to the play-in, 11 is out.
        /// </summary>
        [Theory]
        [InlineData(6)]
        [InlineData(10)]
        [InlineData(11)]
        public void FinalStandingSendsThePlayerToThePlayoffsThePlayInOrOut(int _iRank)
        {
            using var oLeague = new League();
            SeasonTournament oSeason = oLeague.newSeason();
            oLeague.endRegularSeasonAt(_iRank);

            // The standings after the last regular game.
            int[] aiWest = oLeague.standings(BasketTeam.eConference.WESTERN);
            // The player is in the requested place, so the three-win gaps held.
            Assert.Equal(-1, aiWest[_iRank - 1]);
            SeasonPlayOffsTournamentSaveData oBracket = oSeason.mOPlayingSeasonPlayOffTournamentSaveData;
            if (_iRank <= 6)
            {
                // Seeds are laid out 1, 8, 4, 5, 3, 6, 2, 7: the sixth meets the third.
                Assert.Equal((eSeasonTournamentState.PlayOffs, eSeasonSubState.SeasonDirectPlayOffs), (oSeason.m_eSeasonTournamentState, oSeason.m_eSeasonTournamentSubState));
                // The slots over the standings; at rank 6 the player is in slot 5 and meets slot
                // 4, the third place.
                Assert.Equal(new[] { aiWest[0], aiWest[3], aiWest[4], aiWest[2], aiWest[5], aiWest[1] }, oBracket.m_iClassifiedWestTeamInOrder.Where((t, i) => i != 1 && i != 7));
                // aiWest[2] is the third place.
                Assert.Equal(aiWest[2], League.rival(oLeague.nextMatch));
                Assert.Equal(82 + 7, oSeason.m_oSeasonMatches.Count);
                Assert.Equal(eSeasonNotificationType.PlayoffsClassification, oSeason.m_oPendingSeasonNotificationTypes.Last());
            }
            else if (_iRank <= 10)
            {
                // Ninth and tenth meet in the player's first game.
                Assert.Equal((eSeasonTournamentState.PlayIn, eSeasonSubState.RegularSeasonPlayInClassified), (oSeason.m_eSeasonTournamentState, oSeason.m_eSeasonTournamentSubState));
                // The play-in remembers the rank the player entered it with.
                Assert.Equal(_iRank, oSeason.m_sPlayInTournament.m_iPlayInStartPosition);
                // Ranks 9 and 10 play first; at rank 10 that includes the player.
                Assert.Equal(new[] { aiWest[8], aiWest[9] }, League.teams(oLeague.nextMatch));
                // Only one game is added: the player's first play-in game.
                Assert.Equal(83, oSeason.m_oSeasonMatches.Count);
                Assert.Equal(eSeasonNotificationType.PlayInTournamentClassification, oSeason.m_oPendingSeasonNotificationTypes.Last());
            }
            else
            {
                // Out: the play-in and the playoffs are played by the CPU and the season ends.
                Assert.Equal((eSeasonTournamentState.Ended, eSeasonSubState.SeasonLost), (oSeason.m_eSeasonTournamentState, oSeason.m_eSeasonTournamentSubState));
                Assert.Contains(eSeasonNotificationType.SeasonEndNoPlayoffsOrPlayIns, oSeason.m_oPendingSeasonNotificationTypes);
                // No game is added for the player.
                Assert.Equal(82, oSeason.m_oSeasonMatches.Count);
                // The whole bracket has been played by the CPU.
                Assert.True(oBracket.m_oSeasonFinals.IsMatchOver());
                Assert.DoesNotContain(-1, oBracket.m_iClassifiedWestTeamInOrder);
                Assert.Contains(oBracket.m_iClassifiedWestTeamInOrder[7], new[] { aiWest[6], aiWest[7] });
                // Seed 8 comes from the play-in teams, ranks 7 to 10.
                Assert.Contains(oBracket.m_iClassifiedWestTeamInOrder[1], aiWest.Skip(6).Take(4));
            }
        }

        /// <summary>
        /// Each case is a rank, the player's results in order, and the seed slot expected (-1 if
        /// out). For example, (8, "LW", 1) loses the 7-8 game, wins the second game and takes slot
        /// 1; (10, "WW", 1) wins both; (9, "WL", -1) is out.
        /// </summary>
        [Theory]
        [InlineData(7, "W", 7)]
        [InlineData(8, "LW", 1)]
        [InlineData(7, "LL", -1)]
        [InlineData(9, "L", -1)]
        [InlineData(10, "WW", 1)]
        [InlineData(9, "WL", -1)]
        public void PlayInGamesDecideTheLastTwoSeeds(int _iRank, string _sResults, int _iSeedSlot)
        {
            using var oLeague = new League();
            SeasonTournament oSeason = oLeague.newSeason();
            oLeague.endRegularSeasonAt(_iRank);
            // Both conferences' standings, taken once the regular season is over.
            int[] aiWest = oLeague.standings(BasketTeam.eConference.WESTERN), aiEast = oLeague.standings(BasketTeam.eConference.EASTERN);

            foreach (char c in _sResults)
            {
                // The play-in is still going before each of the player's games.
                Assert.Equal(eSeasonTournamentState.PlayIn, oSeason.m_eSeasonTournamentState);
                Assert.Contains(-1, League.teams(oLeague.nextMatch));
                // 'W' is a win; any other letter is a loss.
                oLeague.play(c == 'W');
            }

            oLeague.assertPlayInSeeds(BasketTeam.eConference.WESTERN, aiWest);
            // The east's play-in, played by the CPU, must follow the same rules.
            oLeague.assertPlayInSeeds(BasketTeam.eConference.EASTERN, aiEast);
            int[] aiSeeds = oSeason.mOPlayingSeasonPlayOffTournamentSaveData.m_iClassifiedWestTeamInOrder;
            if (_iSeedSlot > 0)
            {
                // Through: the first playoff series starts against the seed of the same pair.
                Assert.Equal((eSeasonTournamentState.PlayOffs, eSeasonSubState.SeasonPlayOffsFromPlayIn), (oSeason.m_eSeasonTournamentState, oSeason.m_eSeasonTournamentSubState));
                // The player holds the seed slot the case expects.
                Assert.Equal(-1, aiSeeds[_iSeedSlot]);
                // Slots meet in pairs: slot 7 meets slot 6 (rank 2), slot 1 meets slot 0 (rank 1).
                Assert.Equal(aiSeeds[_iSeedSlot - 1], League.rival(oLeague.nextMatch));
                // A best-of-seven series is laid out ahead of the player.
                Assert.Equal(oSeason.m_iPlayingGameIndex + 7, oSeason.m_oSeasonMatches.Count);
            }
            else
            {
                // Out: the playoffs are played by the CPU and the season ends.
                Assert.Equal(eSeasonTournamentState.Ended, oSeason.m_eSeasonTournamentState);
                // The notice for a team beaten in the play-in.
                Assert.Contains(eSeasonNotificationType.AlmostMadeItPlayIn, oSeason.m_oPendingSeasonNotificationTypes);
                // Every seed is a CPU team.
                Assert.DoesNotContain(-1, aiSeeds);
                Assert.True(oSeason.mOPlayingSeasonPlayOffTournamentSaveData.m_oSeasonFinals.IsMatchOver());
                // No games are left after the playing index.
                Assert.Equal(oSeason.m_iPlayingGameIndex, oSeason.m_oSeasonMatches.Count);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PlayoffSeriesEndsAtTheFourthWinOfEitherSide(bool _bWinsSeventhGame)
        {
            using var oLeague = new League();
            SeasonTournament oSeason = oLeague.newSeason();
            oLeague.endRegularSeasonAt(1);
            SeasonPlayOffsTournamentSaveData oBracket = oSeason.mOPlayingSeasonPlayOffTournamentSaveData;
            // The western series that holds seed slots 0 and 1, where the first-placed player
            // plays.
            SeasonPlayOffsTournamentSaveData.SeasonPlayOffsKnockOut oSeries = oBracket.m_aoWesternFirstRound[0];
            // The first playoff game's index.
            int iFirstGame = oSeason.m_iPlayingGameIndex;

            // 3-3: the series goes on to a seventh game.
            for (int i = 0; i < 6; i++) oLeague.play(i % 2 == 0);
            Assert.False(oSeries.IsMatchOver());
            // Win, loss, win, loss, win, loss: 3-3. First in each score pair is the series wins,
            // and the player is side A.
            Assert.Equal((3, 3), (oSeries.m_iTeamAScores.First, oSeries.m_iTeamBScores.First));
            // Still round 1, with the player's 3 wins and 3 losses.
            Assert.Equal((1, 3, 3), (oSeason.GetPlayOffsState, oSeason.GetPlayOffsVictories, oSeason.GetPlayOffsLoses));
            Assert.Equal(iFirstGame + 6, oSeason.m_iPlayingGameIndex);

            oLeague.play(_bWinsSeventhGame);
            Assert.True(oSeries.IsMatchOver());
            // On a loss the winner is side B, the eighth seed.
            Assert.Equal(_bWinsSeventhGame ? -1 : oSeries.m_iPlayerBID, oSeries.GetWinner());
            // Every series of the round is played to its end with it.
            Assert.All(oBracket.m_aoWesternFirstRound.Concat(oBracket.m_aoEasternFirstRound), s => Assert.True(s.IsMatchOver()));
            if (_bWinsSeventhGame)
            {
                // The next round starts from the winners, the counts back at zero.
                Assert.Equal((2, 0, 0), (oSeason.GetPlayOffsState, oSeason.GetPlayOffsVictories, oSeason.GetPlayOffsLoses));
                // First-round winners fill the second round in order: the winners of series 0 and
                // 1 make second-round series 0, and so on.
                Assert.Equal(oBracket.m_aoWesternFirstRound.Select(s => s.GetWinner()), oBracket.m_aoWesternSecondRound.SelectMany(s => new[] { s.m_iPlayerAID, s.m_iPlayerBID }));
                // The player meets the winner of first-round series 1.
                Assert.Equal(oBracket.m_aoWesternFirstRound[1].GetWinner(), League.rival(oLeague.nextMatch));
                Assert.Equal(eSeasonTournamentState.PlayOffs, oSeason.m_eSeasonTournamentState);
                Assert.Contains(eSeasonNotificationType.PlayOffsSecondRoundClassification, oSeason.m_oPendingSeasonNotificationTypes);
            }
            else
            {
                // Out: the rest of the bracket is played by the CPU and the season ends.
                Assert.Equal(eSeasonTournamentState.Ended, oSeason.m_eSeasonTournamentState);
                Assert.Contains(eSeasonNotificationType.SeasonLostInPlayOffs, oSeason.m_oPendingSeasonNotificationTypes);
                Assert.True(oBracket.m_oSeasonFinals.IsMatchOver());
                // The final puts the east's third-round winner on side A and the west's on side B.
                Assert.Equal(new[] { oBracket.m_oEasternThridRound.GetWinner(), oBracket.m_oWesternThridRound.GetWinner() }, new[] { oBracket.m_oSeasonFinals.m_iPlayerAID, oBracket.m_oSeasonFinals.m_iPlayerBID });
                Assert.False(oSeason.m_bHasWonTheSeason);
            }
        }

        [Fact]
        public void PlayOffsModeAdvancesTheHumanTeamToItsTitle()
        {
            using var oLeague = new League();
            // Four teams per conference, and -1 the only human side.
            PlayOffsTournament oPlayOffs = oLeague.newPlayOffs(ePlayOffsType.PlayOffs8, new[] { -1, -2, -3, -4 }, new[] { -16, -17, -18, -19 }, -1);
            Assert.Same(SaveManager.saveData.m_aoPlayOffsTournaments[0], oPlayOffs);
            // Playing, at round 0, with a highest round value of 2.
            Assert.Equal((ePlayOffsTournamentState.Playing, 0, 2), (oPlayOffs.m_ePlayOffsState, oPlayOffs.m_iPlayOffsRoundState, oPlayOffs.GetMaxRoundValue));
            PlayOffsTournamentSaveData oData = oPlayOffs.m_PlayOffsTournamentSaveData;
            // The indexer [conference, round] gives the teams of that round.
            Assert.Equal(new[] { -4, -3, -2, -1 }, oData[BasketTeam.eConference.WESTERN, 0].OrderBy(i => i));
            // Two series per conference in round 0.
            Assert.Equal(4, oPlayOffs.GetMatchUps(0).Count);
            PlayOffsMatchUp oHuman = oPlayOffs.GetNextHumanMatchUp();
            Assert.Single(oPlayOffs.GetMatchUps(0), m => m.IsHumanMatchUp());
            Assert.Contains(-1, new[] { oHuman.m_oPlayerAdata.Second, oHuman.m_oPlayerBdata.Second });

            // Each result counts in the series and moves the CPU series on by a game.
            oLeague.playPlayOffs(true);
            // The human's side now has one series win.
            Assert.Equal(1, (oHuman.m_oPlayerAdata.Second == -1 ? oHuman.m_iTeamAScores : oHuman.m_iTeamBScores).First);
            // Each CPU series has had one game played.
            Assert.All(oPlayOffs.GetMatchUps(0).Where(m => !m.IsHumanMatchUp()), m => Assert.Equal(1, m.m_iTeamAScores.First + m.m_iTeamBScores.First));

            // Four wins: the human goes on, and the round's other series are played out first.
            for (int i = 0; i < 3; i++) oLeague.playPlayOffs(true);
            Assert.Equal(-1, oHuman.m_iWinner);
            // Round 1, the conference finals.
            Assert.Equal(1, oPlayOffs.m_iPlayOffsRoundState);
            Assert.All(oPlayOffs.GetMatchUps(0), m => Assert.True(m.m_bIsMatchOver));
            // One series per conference in round 1.
            Assert.Equal(2, oPlayOffs.GetMatchUps(1).Count);

            for (int i = 0; i < 4; i++) oLeague.playPlayOffs(true);
            // The human's four wins in the conference final reach the final.
            Assert.True(oPlayOffs.m_bFinals);
            Assert.Equal(ePlayOffsTournamentState.Finals, oPlayOffs.m_ePlayOffsState);
            PlayOffsMatchUp oFinal = oData.GetFinals();
            // The east's round-1 winner on side A, the human on side B.
            Assert.Equal((oData.GetEasternPlayOffsMatches[1].oBracketMatches[0].m_iWinner, -1), (oFinal.m_oPlayerAdata.Second, oFinal.m_oPlayerBdata.Second));

            // The final names the winner and ends the playoffs; a 4-0 without simulations earns both awards.
            for (int i = 0; i < 4; i++) oLeague.playPlayOffs(true);
            Assert.True(oPlayOffs.m_bHasPlayOffsEnded);
            Assert.Equal(-1, oData.m_iPlayerWinner);
            // Only the title notice, with no other.
            Assert.Equal(new[] { ePlayOffsNotificationType.PlayOffsWon }, oPlayOffs.m_oPlayOffsNotificationType);
            // Both counters count this title.
            Assert.Equal((1, 1), (SaveManager.saveData.m_iPlayOffsWon, SaveManager.saveData.m_iBestOf7PlayOffsWon));

            PlayOffsTournament oLoaded = oLeague.reload().m_aoPlayOffsTournaments[0];
            Assert.Equal((true, -1, ePlayOffsType.PlayOffs8), (oLoaded.m_bHasPlayOffsEnded, oLoaded.m_PlayOffsTournamentSaveData.m_iPlayerWinner, oLoaded.m_ePlayOffsType));
            // Every first-round series comes back from the file as over.
            Assert.All(oLoaded.m_PlayOffsTournamentSaveData.GetWesternPlayOffsMatches[0].oBracketMatches, m => Assert.True(m.m_bIsMatchOver));

            oLeague.m_oPlayOffs.DeletePlayOffsSlot(0);
            // After the delete, the file holds a NotStarted slot.
            Assert.Equal(ePlayOffsTournamentState.NotStarted, oLeague.reload().m_aoPlayOffsTournaments[0].m_ePlayOffsState);
        }

        /// <summary>
        /// PlayOffs16 takes 8 teams per conference over 3 rounds, PlayOffs32 takes 15 over 4.
        /// </summary>
        [Theory]
        [InlineData(ePlayOffsType.PlayOffs16, 8, 3)]
        [InlineData(ePlayOffsType.PlayOffs32, 15, 4)]
        public void SimulatingPlaysEveryRoundOfTheBracketToTheFinal(ePlayOffsType _eType, int _iTeams, int _iRounds)
        {
            using var oLeague = new League();
            // West -1 to -n, east -16 onwards: with 15 teams the east is -16 to -30.
            int[] aiWest = Enumerable.Range(1, _iTeams).Select(i => -i).ToArray(), aiEast = Enumerable.Range(16, _iTeams).Select(i => -i).ToArray();
            // Both conferences have a human side: -1 and -16.
            PlayOffsTournament oPlayOffs = oLeague.newPlayOffs(_eType, aiWest, aiEast, -1, -16);
            PlayOffsTournamentSaveData oData = oPlayOffs.m_PlayOffsTournamentSaveData;
            Assert.Equal(_iRounds, oPlayOffs.GetMaxRoundValue);
            // Integer halves: 8 teams give 4 series per conference (8 in all); 15 give 7 per
            // conference (14 in all), so one team per conference has no first-round series.
            Assert.Equal(_iTeams / 2 * 2, oPlayOffs.GetMatchUps(0).Count);

            // The screen's simulate button plays a game of every open series, the humans' too.
            oLeague.m_oTournamentPlayOffs.SimulateAllPlayOffsRounds(null);
            // One game of every series, the human ones included.
            Assert.All(oPlayOffs.GetMatchUps(0), m => Assert.Equal(1, m.m_iTeamAScores.First + m.m_iTeamBScores.First));
            // Pressed on, it plays every round to the end of the final.
            for (int i = 0; i < 7 * (_iRounds + 1) && !oPlayOffs.m_bHasPlayOffsEnded; i++) oLeague.m_oTournamentPlayOffs.SimulateAllPlayOffsRounds(null);
            Assert.True(oPlayOffs.m_bHasPlayOffsEnded);
            // The round state ends at the number of rounds.
            Assert.Equal(_iRounds, oPlayOffs.m_iPlayOffsRoundState);
            for (int iRound = 0; iRound < _iRounds; iRound++)
            {
                // Only the match-ups marked with that round are checked.
                Assert.All(oPlayOffs.GetMatchUps(iRound).Where(m => m.m_iRound == iRound), m => Assert.True(m.m_bIsMatchOver));
            }
            foreach (BasketTeam.eConference eConference in new[] { BasketTeam.eConference.WESTERN, BasketTeam.eConference.EASTERN })
            {
                // Each conference has a champion by the time the playoffs end.
                Assert.True(oData.TryGet16x16Finals(eConference, out _, out int iChampion));
                // The finalists at [EASTERN, 0, true]: the east's champion at index 0, the west's
                // at index 1.
                Assert.Equal(iChampion, oData[BasketTeam.eConference.EASTERN, 0, true][eConference == BasketTeam.eConference.EASTERN ? 0 : 1]);
            }
            PlayOffsMatchUp oFinal = oData.GetFinals();
            Assert.True(oFinal.m_bIsMatchOver);
            // The final's winner reached four wins.
            Assert.Equal(4, System.Math.Max(oFinal.m_iTeamAScores.First, oFinal.m_iTeamBScores.First));
            // The bracket's winner is the final's winner.
            Assert.Equal(oFinal.m_iWinner, oData.m_iPlayerWinner);
            // Simulated: no award for the humans' side.
            Assert.Equal(0, SaveManager.saveData.m_iPlayOffsWon);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BracketRoundEndsWhenItsLastSeriesEnds(bool _bHumanWins)
        {
            using var oLeague = new League();
            // Eight teams per conference, with -1 the only human side.
            PlayOffsTournament oPlayOffs = oLeague.newPlayOffs(ePlayOffsType.PlayOffs16, Enumerable.Range(1, 8).Select(i => -i).ToArray(), Enumerable.Range(16, 8).Select(i => -i).ToArray(), -1);
            PlayOffsTournamentSaveData oData = oPlayOffs.m_PlayOffsTournamentSaveData;

            // Three games cannot decide a best of seven, so round 0 goes on.
            for (int i = 0; i < 3; i++) oLeague.playPlayOffs(_bHumanWins);
            Assert.Equal(0, oPlayOffs.m_iPlayOffsRoundState);
            // No second-round series yet.
            Assert.Empty(oData.GetWesternPlayOffsMatches[1].oBracketMatches);

            // The fourth game ends the human's series at 4-0 or 0-4.
            PlayOffsMatchUp oHuman = oLeague.playPlayOffs(_bHumanWins);
            Assert.True(oHuman.m_bIsMatchOver);
            // The winners of slots 2i and 2i+1 meet in slot i of the next round.
            int[] aiFirst = oData[BasketTeam.eConference.WESTERN, 0], aiSecond = oData[BasketTeam.eConference.WESTERN, 1];
            foreach (PlayOffsMatchUp m in oData.GetWesternPlayOffsMatches[0].oBracketMatches)
            {
                Assert.True(m.m_bIsMatchOver);
                // Slot mapping: side A's team at index 4 of aiFirst gives 4 / 2 = 2, so its winner
                // is in aiSecond[2].
                Assert.Equal(m.m_iWinner, aiSecond[Array.IndexOf(aiFirst, m.m_oPlayerAdata.Second) / 2]);
            }
            if (_bHumanWins)
            {
                // The next round waits for the human's series.
                Assert.Equal(1, oPlayOffs.m_iPlayOffsRoundState);
                // The second-round series take the round's teams in order, side A then side B.
                Assert.Equal(aiSecond, oData.GetWesternPlayOffsMatches[1].oBracketMatches.SelectMany(m => new[] { m.m_oPlayerAdata.Second, m.m_oPlayerBdata.Second }));
                // One series with a human side is left.
                Assert.Single(oPlayOffs.GetNextHumanMatchUps());
                Assert.False(oPlayOffs.m_bHasPlayOffsEnded);
            }
            else
            {
                // No human left: the CPU plays the rest through the final.
                Assert.True(oPlayOffs.m_bHasPlayOffsEnded);
                // A CPU team has won.
                Assert.NotEqual(-1, oData.m_iPlayerWinner);
                // Only the defeat notice.
                Assert.Equal(new[] { ePlayOffsNotificationType.PlayOffsLost }, oPlayOffs.m_oPlayOffsNotificationType);
            }
        }
    }
}
