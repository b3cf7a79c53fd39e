/*
 * Tests for achievements, match awards, unlockables, progress prizes and the museum menu. Each
 * test builds a small scene under a root GameObject, switches it on and steps the engine loop
 * frame by frame. world() wires the save, the teams, progress and the two state machines that show
 * notices and rewards. start() then switches everything on and loads the save and the teams.
 * Calling start(build()) a second time rebuilds the same content and reloads it from the save,
 * which is how the tests check behaviour after a restart. SaveManager.saveData and the platform's
 * unlocked set are shared static state, read and asserted across all these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using bounce;
using RTLTMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace bounce.Tests
{
    public class AchievementsTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each fact, so each test gets its own folder,
        /// which Dispose gets rid of.
        /// </summary>
        readonly DataFolder m_oFolder = new DataFolder();

        public AchievementsTests()
        {
            // The platform's unlocked set belongs to PlatformManager.Current rather than to this
            // scene. It is emptied here so that the exact 1 to 5 check later sees only this test's
            // unlocks.
            platformUnlocks().Clear();
        }

        public void Dispose()
        {
            // EngineLoop is reached through static calls, so it is reset after every fact before
            // the folder goes.
            EngineLoop.Reset();
            m_oFolder.Dispose();
        }

        // ================================================================ //
        // JOBS
        // ================================================================ //

        [Fact]
        public void MatchSeasonAndPlayoffResultsCompleteAchievementsThatAreSavedPassedOnAndShown()
        {
            // Requirements are the counts the progress must reach: three passes, two winning
            // teams, one first place in the east, two sweeps and one posterize.
            World w = start(world(new List<Achievement> {
                new Achievement { m_id = 1, m_achievementType = AchievementType.DROPPING_DIMES, m_requirement = 3 },
                new Achievement { m_id = 2, m_achievementType = AchievementType.LEAGUE_LOVE, m_requirement = 2 },
                new Achievement { m_id = 3, m_achievementType = AchievementType.BEAST_OF_THE_EAST, m_requirement = 1 },
                new Achievement { m_id = 4, m_achievementType = AchievementType.CLEAN_SWEEP, m_requirement = 2 },
                new Achievement { m_id = 5, m_achievementType = AchievementType.POSTERIZE, m_requirement = 1 } },
                new List<Unlockable>()));
            AchievementsManager oManager = w.m_oAchievements;

            // Two passes, two wins with the same team (it counts once), a sweep and two jump shots.
            oManager.scored(2, false);
            oManager.scored(3, false);
            oManager.pass();
            oManager.pass();
            oManager.matchWon(-1);
            oManager.matchWon(-1);
            oManager.playOffsBestOf7();
            Assert.Empty(SaveManager.saveData.m_aiAchievementsCompleted);
            // The progress values follow the list order. They are two of three passes, one
            // distinct winning team (the second win by -1 adds nothing), no east first, one of two
            // sweeps, and posterize still at 0 after two scores flagged false.
            Assert.Equal(new[] { 2, 1, 0, 1, 0 }, oManager.m_achievements.Select(o => o.getProgress()));

            oManager.pass();
            oManager.matchWon(-2);
            oManager.regularSeasonEastFirstPosition(BasketTeam.eConference.EASTERN);
            oManager.playOffsBestOf7();
            // This call, flagged true, completes POSTERIZE, where the two earlier calls flagged
            // false left it untouched.
            oManager.scored(2, true);
            // Ids are recorded in completion order: the third pass completes 1, the win by a
            // second team -2 completes 2, the eastern first place completes 3, the second sweep
            // completes 4 and the flagged score completes 5. The platform set is sorted before
            // comparing, since a set has no order.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, SaveManager.saveData.m_aiAchievementsCompleted);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, platformUnlocks().OrderBy(i => i));

            // Each notice shows in turn.
            Assert.Equal(oManager.m_achievements.Select(o => o.getName()), shown(w.m_oNotice, 300));

            // The save on disk holds them with the totals.
            SceneSingleton<SaveManager>.Instance.Load();
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, SaveManager.saveData.m_aiAchievementsCompleted);
            // Three passes in all, and two best-of-7 playoffs won.
            Assert.Equal((3, 2), (SaveManager.saveData.m_iPasses, SaveManager.saveData.m_iBestOf7PlayOffsWon));
        }

        [Fact]
        public void AwardsGoToTheBestScoredStatsOnePerPlayerAndOnePerStat()
        {
            // Only the award, gameplay, team and player components are built; no save or team
            // manager is needed to work out awards.
            GameObject oRoot = Scene.root("match");
            Scene.add<RewiredManager>(Scene.child(oRoot, "input"));
            // Each award's score is the stat value times m_fScorePerUnit, so one pass scores 2 and
            // one dunk scores 3.
            Scene.add<AwardsManager>(Scene.child(oRoot, "awards"), o => o.m_aoAwards = new List<Award> {
                new Award { m_iIndex = 0, m_eStat = eAwardStat.SCORE, m_fScorePerUnit = 1 },
                new Award { m_iIndex = 1, m_eStat = eAwardStat.PASS, m_fScorePerUnit = 2 },
                new Award { m_iIndex = 2, m_eStat = eAwardStat.DUNK, m_fScorePerUnit = 3 } });
            GameplayManager oGameplay = Scene.add<GameplayManager>(Scene.child(oRoot, "gameplay"));
            TeamEntity oTeam1 = Scene.add<TeamEntity>(Scene.child(oRoot, "team1"));
            // a and b play for team 1 and c for team 2, so the award rules are seen across teams
            // too.
            PlayerEntity oA = player(oTeam1, "a"), oB = player(oTeam1, "b");
            PlayerEntity oC = player(Scene.add<TeamEntity>(Scene.child(oRoot, "team2")), "c");
            oRoot.SetActive(true);
            GameplayManager.initializeTeamsAndPlayers(oGameplay.m_aoTeams, oGameplay.m_aoPlayers);
            // Each player gets a distinct human id (0, 1, 2), as a human-driven player would.
            control(oA, 0);
            control(oB, 1);
            control(oC, 2);

            // As the match adds them. Scored: points a 10, b 12; passes a 6, c 8; dunks a 6, b 9;
            // jumps have no award. b takes the points, so a gets the dunks b is better at.
            oA.getMatchStats().addValue(eAwardStat.SCORE, 10);
            oA.getMatchStats().addValue(eAwardStat.PASS, 3);
            oA.getMatchStats().addValue(eAwardStat.DUNK, 2);
            oB.getMatchStats().addValue(eAwardStat.SCORE, 12);
            oB.getMatchStats().addValue(eAwardStat.DUNK, 3);
            oC.getMatchStats().addValue(eAwardStat.PASS, 4);
            oC.getMatchStats().addValue(eAwardStat.JUMP, 20);

            // Trace: points score a 10 and b 12, so b wins them. Passes score a 6 and c 8, so c
            // wins them. For dunks, b's 9 beats a's 6, but b already holds an award, so a takes
            // them. c's 20 jumps have no award.
            List<Pair<PlayerEntity, PlayerMatchStat>> aoAwards = SceneSingleton<AwardsManager>.Instance.calculateAwards();
            // The pairs carry the raw stat values (12 points, 4 passes, 2 dunks), not the scored
            // ones (12, 8, 6).
            Assert.Equal(new[] { (oB, eAwardStat.SCORE, 12f), (oC, eAwardStat.PASS, 4f), (oA, eAwardStat.DUNK, 2f) },
                aoAwards.Select(o => (o.First, o.Second.m_eStat, o.Second.m_fValue)));
        }

        [Fact]
        public void WinsProgressAndAchievementsGiveUnlockablesThatAreSavedGatedAndNewUntilSeen()
        {
            // The content is built through a function so that a fresh scene with the same lists
            // can be made for the restart below.
            Func<World> build = () => world(
                new List<Achievement> { new Achievement { m_id = 1, m_achievementType = AchievementType.DROPPING_DIMES, m_requirement = 2 } },
                new List<Unlockable> {
                    unlockable("logo_01", eUnlockType.TEAM_WIN, eUnlockedItem.LOGO, o => { o.m_iTeamId = -1; o.m_iNumWin = 2; }),
                    unlockable("ball_dimes", eUnlockType.ACHIEVEMENT, eUnlockedItem.BALL, o => o.m_iAchievementId = 1),
                    unlockable("ball_jumps", eUnlockType.EVENT, eUnlockedItem.BALL, o => o.m_sPrizeId = "jumps_3") },
                new List<ProgressStat> { new ProgressStat { m_sStatId = "JUMP_BALLS_WON" } },
                new List<ProgressPrize> { new ProgressPrize { m_sPrizeId = "jumps_3", m_sStatId = "JUMP_BALLS_WON", m_iStatCount = 3 } });
            // team(-1) gives logos with ids "" and "logo_01". The TEAM_WIN unlockable for team -1
            // needs 2 wins, and the EVENT ball needs the jumps_3 prize at 3 jump balls won.
            World w = start(build());
            BasketTeam oTeam = SceneSingleton<BasketTeamManager>.Instance.getTeam(-1);

            // A first won match with two jump balls and a pass reaches nothing.
            w.m_oProgress.addStat(ProgressStatEnum.JUMP_BALLS_WON, 2);
            w.m_oAchievements.pass();
            // After one win, two jump balls and one pass, every goal is still short by one. Only
            // the logo that has no unlock id counts as unlocked.
            Assert.Empty(endMatch(-1));
            Assert.Single(oTeam.getUnlockedLogos());
            Assert.False("ball_dimes".checkUnlock());

            // One more jump ball makes 3, one more pass makes 2 and the second win makes 2, so all
            // three goals are met in this match.
            w.m_oProgress.addStat(ProgressStatEnum.JUMP_BALLS_WON, 1);
            w.m_oAchievements.pass();
            string[] asGiven = { "logo_01", "ball_dimes", "ball_jumps" };
            // The order follows endMatch: the win unlockable first, then the achievement one, then
            // the progress prize.
            Assert.Equal(asGiven, endMatch(-1).Select(o => o.m_sID));
            Assert.Equal(2, oTeam.getUnlockedLogos().Count);
            Assert.True("ball_dimes".checkUnlock() && "ball_jumps".checkUnlock());
            // All three given unlockables are queued as not yet seen, in the order they were
            // given.
            Assert.Equal(asGiven, SaveManager.saveData.m_aoUnlocksToBeSeen);

            // After a restart the save gives them back.
            w = start(build());
            // Passing true to getUnlockables lists only the unlocked balls here, both brought back
            // from the save.
            Assert.Equal(new[] { "ball_dimes", "ball_jumps" }, w.m_oUnlockables.getUnlockables(eUnlockedItem.BALL, true).Select(o => o.m_sID));
            Assert.Equal(asGiven, SaveManager.saveData.m_aoUnlocksToBeSeen);
            // The first slot of wins by team keeps the two wins across the restart.
            Assert.Equal(2, SaveManager.saveData.m_aoWinsByTeam[0]);
        }

        [Fact]
        public void TheMuseumListsUnlockablesByCategoryAndPageAndMarksTheSeenOnes()
        {
            // Four RANDOM unlockables: one mascot and three balls, so with pages of two the balls
            // fill two pages.
            World w = world(new List<Achievement>(), new List<Unlockable> {
                unlockable("mascot_01", eUnlockType.RANDOM, eUnlockedItem.MASCOT),
                unlockable("ball_01", eUnlockType.RANDOM, eUnlockedItem.BALL),
                unlockable("ball_02", eUnlockType.RANDOM, eUnlockedItem.BALL),
                unlockable("ball_03", eUnlockType.RANDOM, eUnlockedItem.BALL) });
            Scene.add<AudioManager>(Scene.child(w.m_oRoot, "audio"));
            Scene.add<AvatarManager>(Scene.child(w.m_oRoot, "avatars"));
            Scene.add<RewiredManager>(Scene.child(w.m_oRoot, "input"));
            Scene.add<EventSystem>(Scene.child(w.m_oRoot, "event system"));
            GameObject oMenu = Scene.child(w.m_oRoot, "menu");
            Scene.gameStateManager(oMenu);
            State oIdle = Scene.state(oMenu, "idle"), oMuseum = Scene.state(oMenu, "museum");

            // Its canvas: a grid of 2 x 1 buttons (a page) cloned from a template, the category
            // tabs and the page marker.
            GameObject oCanvas = Scene.child(w.m_oRoot, "museum canvas");
            // The canvas starts off. ActivateObject on the museum state switches it on when that
            // state is entered.
            oCanvas.SetActive(false);
            Scene.add<ActivateObject>(oMuseum.gameObject, o => o.m_oObject = oCanvas);
            MenuCanvas oMenuCanvas = Scene.add<MenuCanvas>(oCanvas, o => o.m_playSounds = false);
            // Two columns here and m_iRows set to 1 below make a page of 2 x 1 buttons.
            GridLayoutGroup oGrid = Scene.add<GridLayoutGroup>(Scene.child(oCanvas, "grid"), o => o.constraintCount = 2);
            MuseumButton oTemplate = Scene.add<MuseumButton>(Scene.child(oGrid.gameObject, "button"), Scene.fill);
            Scene.add<Button>(oTemplate.gameObject);
            List<MuseumCategoryButton> aoCategories = new[] { eUnlockedItem.MASCOT, eUnlockedItem.BALL }.Select(e =>
                Scene.add<MuseumCategoryButton>(Scene.child(oCanvas, e.ToString()), o => { o.m_oCategory = e; Scene.fill(o); })).ToList();
            GameObject oAvatar = Scene.child(oCanvas, "avatar");
            // The avatar object starts off and is only passed in as the SuperAvatar to use.
            oAvatar.SetActive(false);
            Scene.add<MuseumBehavior>(oMuseum.gameObject, o => {
                Scene.set(o, "m_aoCategories", aoCategories);
                Scene.set(o, "m_menuCanvas", oMenuCanvas);
                Scene.set(o, "m_source", oTemplate);
                Scene.set(o, "m_oGrid", oGrid);
                Scene.set(o, "m_iRows", 1);
                Scene.set(o, "m_oAvatar", Scene.add<SuperAvatar>(oAvatar));
                Scene.set(o, "m_oPageMarker", Scene.add<PageMarker>(Scene.child(oCanvas, "pages"), Scene.fill));
                Scene.fill(o);
            });
            start(w);
            // The save is filled after start(). loadUnlocks then makes the manager read the two
            // unlocked balls, with ball_02 still unseen.
            SaveManager.saveData.m_aoUnlockedUnlockables.AddRange(new[] { "ball_01", "ball_02" });
            SaveManager.saveData.m_aoUnlocksToBeSeen.Add("ball_02");
            w.m_oUnlockables.loadUnlocks();
            // Input is reset and one pad is attached for player 0; press() drives the menu through
            // it.
            Rewired.ReInput.reset();
            Rewired.Joystick oPad = Rewired.ReInput.players.GetPlayer(0).controllers.attachJoystick();

            oMuseum.changeToMe();
            // Three frames let the state change finish and the canvas open on its first category.
            EngineLoop.Run(3);
            // It opens on the mascots; only the balls hold an unseen one.
            Assert.Equal(new[] { false, true }, aoCategories.Select(o => o.m_oToBeSeenUnSelected.activeSelf));
            // "0 / 1" means no mascot is unlocked out of one. "2 / 4" means two unlockables are
            // unlocked out of all four.
            Assert.Equal("0 / 1", text(oMuseum, "m_oCurrentValue"));
            Assert.Equal("2 / 4", text(oMuseum, "m_oTotalValue"));

            // Paging right moves to the ball category. There, two of three balls are unlocked,
            // spread over two pages.
            press(oPad, "UIPageRight");
            MuseumButton[] aoButtons = oGrid.GetComponentsInChildren<MuseumButton>();
            Assert.Equal("2 / 3", text(oMuseum, "m_oCurrentValue"));
            Assert.Equal("1/2", pageText(oCanvas));
            List<Unlockable> aoBalls = w.m_oUnlockables.getUnlockables(eUnlockedItem.BALL);
            Assert.Equal(aoBalls.Take(2).Select(o => o.getName()), aoButtons.Select(o => o.m_oText.text));
            // Only the second button, ball_02, carries the unseen mark, and neither button is
            // locked, since both balls are unlocked.
            Assert.Equal(new[] { false, true }, aoButtons.Select(o => o.m_oToBeSeenImage.gameObject.activeSelf));
            Assert.Equal(new[] { false, false }, aoButtons.Select(o => o.m_oImageLock.gameObject.activeSelf));

            // Right to the second ball, then on to the next page, which marks it seen.
            press(oPad, "UIRight");
            press(oPad, "UIRight");
            Assert.Equal("2/2", pageText(oCanvas));
            // Page 2 holds only ball_03, shown locked; the second button is hidden because no
            // fourth ball exists.
            Assert.Equal((aoBalls[2].getName(), true), (aoButtons[0].m_oText.text, aoButtons[0].m_oImageLock.gameObject.activeSelf));
            Assert.False(aoButtons[1].gameObject.activeSelf);
            // Selecting ball_02 took the unseen mark off the ball category.
            Assert.False(aoCategories[1].m_oToBeSeenUnSelected.activeSelf);

            // Leaving the museum writes the seen ones back to the save.
            Assert.Equal(new[] { "ball_02" }, SaveManager.saveData.m_aoUnlocksToBeSeen);
            oIdle.changeToMe();
            EngineLoop.Run(2);
            Assert.Empty(SaveManager.saveData.m_aoUnlocksToBeSeen);
        }

        // ================================================================ //
        // RULES
        // ================================================================ //

        [Fact]
        public void AnAchievementCompletesOnlyOnceEvenPastItsGoalOrAfterARestart()
        {
            // NOT_IN_MY_HOUSE needs two blocks, and BLOWOUT completes on one check.
            Func<World> build = () => world(
                new List<Achievement> {
                    new Achievement { m_id = 1, m_achievementType = AchievementType.NOT_IN_MY_HOUSE, m_requirement = 2 },
                    new Achievement { m_id = 2, m_achievementType = AchievementType.BLOWOUT, m_requirement = 1 } },
                new List<Unlockable> {
                    unlockable("ball_blocks", eUnlockType.ACHIEVEMENT, eUnlockedItem.BALL, o => o.m_iAchievementId = 1),
                    unlockable("ball_blowout", eUnlockType.ACHIEVEMENT, eUnlockedItem.BALL, o => o.m_iAchievementId = 2) });
            World w = start(build());

            // A single-step achievement completes on its first event, the other at its goal.
            for (int i = 0; i < 4; i++)
            {
                // In the first pass BLOWOUT completes, and in the second the second block
                // completes NOT_IN_MY_HOUSE. Passes three and four must add nothing.
                w.m_oAchievements.block();
                w.m_oAchievements.checkAchievements(AchievementType.BLOWOUT);
            }
            Assert.Equal(new[] { 2, 1 }, SaveManager.saveData.m_aiAchievementsCompleted);
            // Each completion queues its achievement unlockable once, in completion order, so
            // blowout comes first.
            Assert.Equal(new[] { "ball_blowout", "ball_blocks" }, SaveManager.saveData.m_aoUnlockedAchievements);
            // The notices show in completion order: achievement 2, then achievement 1.
            Assert.Equal(new[] { w.m_oAchievements.m_achievements[1].getName(), w.m_oAchievements.m_achievements[0].getName() }, shown(w.m_oNotice, 200));

            w = start(build());
            // After the restart both are already completed in the save. More events neither add
            // ids nor show a notice.
            w.m_oAchievements.block();
            w.m_oAchievements.checkAchievements(AchievementType.BLOWOUT);
            Assert.Equal(new[] { 2, 1 }, SaveManager.saveData.m_aiAchievementsCompleted);
            Assert.Equal(new[] { "ball_blowout", "ball_blocks" }, SaveManager.saveData.m_aoUnlockedAchievements);
            Assert.Empty(shown(w.m_oNotice, 100));
        }

        [Fact]
        public void ProgressPrizesAreWonAtTheirThresholdsAndGiveTheirUnlockablesOnce()
        {
            // Two prizes are on JUMP_BALLS_WON, at 2 and at 4. first_1 waits on SCORED_1ST_POINT,
            // which this test never adds to, so ball_first is never given.
            Func<World> build = () => world(new List<Achievement>(),
                new List<Unlockable> {
                    unlockable("ball_2", eUnlockType.EVENT, eUnlockedItem.BALL, o => o.m_sPrizeId = "jumps_2"),
                    unlockable("ball_4", eUnlockType.EVENT, eUnlockedItem.BALL, o => o.m_sPrizeId = "jumps_4"),
                    unlockable("ball_first", eUnlockType.EVENT, eUnlockedItem.BALL, o => o.m_sPrizeId = "first_1") },
                new List<ProgressStat> { new ProgressStat { m_sStatId = "JUMP_BALLS_WON" }, new ProgressStat { m_sStatId = "SCORED_1ST_POINT" } },
                new List<ProgressPrize> {
                    new ProgressPrize { m_sPrizeId = "jumps_2", m_sStatId = "JUMP_BALLS_WON", m_iStatCount = 2 },
                    new ProgressPrize { m_sPrizeId = "jumps_4", m_sStatId = "JUMP_BALLS_WON", m_iStatCount = 4 },
                    new ProgressPrize { m_sPrizeId = "first_1", m_sStatId = "SCORED_1ST_POINT", m_iStatCount = 1 } });
            World w = start(build());
            // give is materialised with ToList, so each call takes the unlockables exactly once,
            // when the assertion runs.
            Func<IEnumerable<string>> give = () => w.m_oUnlockables.giveProgressUnlockables().Select(o => o.m_sID).ToList();

            w.m_oProgress.addStat(ProgressStatEnum.JUMP_BALLS_WON, 1);
            Assert.Empty(SaveManager.saveData.m_asProgressPrizesWon);
            Assert.Empty(give());
            // The second jump ball reaches 2, and jumps_2 is saved as won as soon as the stat is
            // added.
            w.m_oProgress.addStat(ProgressStatEnum.JUMP_BALLS_WON, 1);
            Assert.Equal(new[] { "jumps_2" }, SaveManager.saveData.m_asProgressPrizesWon);
            Assert.Equal(new[] { "ball_2" }, give());
            // A second give yields nothing, because a won prize gives its unlockable only once.
            Assert.Empty(give());

            // After a restart the count goes on from the save, and past the next threshold.
            w = start(build());
            Assert.Equal(2, w.m_oProgress.m_dStats["JUMP_BALLS_WON"].m_iCount);
            Assert.Empty(give());
            // 2 from the save plus 3 makes 5, which passes 4. Only jumps_4 is new, so only ball_4
            // comes out.
            w.m_oProgress.addStat(ProgressStatEnum.JUMP_BALLS_WON, 3);
            Assert.Equal(new[] { "jumps_2", "jumps_4" }, SaveManager.saveData.m_asProgressPrizesWon);
            Assert.Equal(new[] { "ball_4" }, give());
            Assert.Equal(new[] { "ball_2", "ball_4" }, SaveManager.saveData.m_aoUnlockedUnlockables);
        }

        [Fact]
        public void ARandomUnlockableNeverRepeatsAnUnlockedOne()
        {
            // Three enabled RANDOM shoes and one disabled one, which must never be drawn.
            Func<World> build = () => world(new List<Achievement>(), new List<Unlockable> {
                unlockable("random_1", eUnlockType.RANDOM, eUnlockedItem.SHOES),
                unlockable("random_2", eUnlockType.RANDOM, eUnlockedItem.SHOES),
                unlockable("random_3", eUnlockType.RANDOM, eUnlockedItem.SHOES),
                unlockable("random_off", eUnlockType.RANDOM, eUnlockedItem.SHOES, o => o.m_bEnabled = false) });
            World w = start(build());

            // Three draws give each enabled shoe once, in any order; the fourth draw has nothing
            // left and returns null.
            List<string> asGiven = Enumerable.Range(0, 3).Select(i => w.m_oUnlockables.calculateRandomUnlockable().m_sID).ToList();
            Assert.Equal(new[] { "random_1", "random_2", "random_3" }, asGiven.OrderBy(s => s));
            Assert.Null(w.m_oUnlockables.calculateRandomUnlockable());

            w = start(build());
            // The three draws were saved, so after a restart nothing is left to draw, and the
            // saved order is the order of the draws.
            Assert.Null(w.m_oUnlockables.calculateRandomUnlockable());
            Assert.Equal(asGiven, SaveManager.saveData.m_aoUnlockedUnlockables);
        }

        [Fact]
        public void AchievementUnlockablesEarnedInTheMenusAreGivenThenShownOneAfterAnother()
        {
            // Neither achievement sets m_requirement, so one check completes each.
            World w = world(
                new List<Achievement> {
                    new Achievement { m_id = 1, m_achievementType = AchievementType.BRAND_NEW },
                    new Achievement { m_id = 2, m_achievementType = AchievementType.FEELING_FRESH } },
                new List<Unlockable> {
                    unlockable("shoes_new", eUnlockType.ACHIEVEMENT, eUnlockedItem.SHOES, o => o.m_iAchievementId = 1),
                    unlockable("goggles_fresh", eUnlockType.ACHIEVEMENT, eUnlockedItem.GOGGLES, o => o.m_iAchievementId = 2) });
            Scene.add<MenuNavigation>(Scene.child(w.m_oRoot, "navigation"));
            GameObject oMenu = Scene.child(w.m_oRoot, "menu");
            GameStateManager oStates = Scene.gameStateManager(oMenu);
            Scene.state(oMenu, "avatar editor");
            State oMain = Scene.state(oMenu, "main"), oRewards = Scene.state(oMenu, "rewards");
            // CheckUnlockables runs when the main state is entered, with the rewards state as
            // where it sends the player.
            CheckUnlockables oCheck = Scene.add<CheckUnlockables>(oMain.gameObject, o => { o.m_oCheck = oRewards; Scene.fill(o); });
            start(w);

            // The avatar editor and its preview complete these.
            w.m_oAchievements.checkAchievements(AchievementType.BRAND_NEW);
            w.m_oAchievements.checkAchievements(AchievementType.FEELING_FRESH);
            // Completing the achievements only queues their unlockables; nothing is given yet.
            Assert.Equal(new[] { "shoes_new", "goggles_fresh" }, SaveManager.saveData.m_aoUnlockedAchievements);
            Assert.False("shoes_new".checkUnlock());

            // Entering the main state with unlockables queued moves on to rewards. There the queue
            // is emptied and both items are given.
            oMain.changeToMe();
            EngineLoop.Run(2);
            Assert.Same(oRewards, oStates.getActiveChildState());
            Assert.Empty(SaveManager.saveData.m_aoUnlockedAchievements);
            Assert.True("shoes_new".checkUnlock() && "goggles_fresh".checkUnlock());
            // The reward names show one after another in giving order, each taking the half-second
            // intro and then one second in the show state.
            Assert.Equal(w.m_oUnlockables.getUnlockables(eUnlockedItem.SHOES).Concat(w.m_oUnlockables.getUnlockables(eUnlockedItem.GOGGLES)).Select(o => o.getName()),
                shown(w.m_oRewardName, 200));
            Assert.True(w.m_oUnlockables.isFinished());

            // Back in the menu, the star tells of the unseen ones.
            oMain.changeToMe();
            EngineLoop.Run(2);
            Assert.Same(oMain, oStates.getActiveChildState());
            Assert.True((Scene.get<GameObject>(oCheck, "m_oStartNotification")).activeSelf);
        }

        // ================================================================ //
        // SCENE
        // ================================================================ //

        /// <summary>The save, the teams, progress, achievements and unlockables, with their notices.</summary>
        sealed class World
        {
            /// <summary>
            /// The root that every test object hangs under; start() switches it on.
            /// </summary>
            public GameObject m_oRoot;
            public ProgressManager m_oProgress;
            public AchievementsManager m_oAchievements;
            public UnlockablesManager m_oUnlockables;
            /// <summary>
            /// The notice's text object, taken from AchievementsManager after Scene.fill and
            /// watched by shown().
            /// </summary>
            public RTLTextMeshPro m_oNotice;
            /// <summary>
            /// The reward name's text object, taken from UnlockablesManager.
            /// </summary>
            public RTLTextMeshPro m_oRewardName;
        }

        static World world(List<Achievement> _aoAchievements, List<Unlockable> _aoUnlockables,
            List<ProgressStat> _aoStats = null, List<ProgressPrize> _aoPrizes = null)
        {
            var w = new World { m_oRoot = Scene.root("game") };
            Scene.add<SaveManager>(Scene.child(w.m_oRoot, "save"));
            // Scene.fill runs on the CheatManager; the other parts only need it to be present.
            Scene.add<CheatManager>(Scene.child(w.m_oRoot, "cheats"), Scene.fill);
            // Two bundled teams: -1 in the west and -2 in the east, so a first place can be
            // checked against BasketTeam.eConference.EASTERN.
            Scene.add<BasketTeamManager>(Scene.child(w.m_oRoot, "teams"), o => Scene.set(o, "m_aoBundledTeams", new List<BasketTeamContainer> {
                team(-1, BasketTeam.eConference.WESTERN, eDivision.Pacific), team(-2, BasketTeam.eConference.EASTERN, eDivision.Atlantic) }));
            w.m_oProgress = Scene.add<ProgressManager>(Scene.child(w.m_oRoot, "progress"), o => {
                o.m_aoStats = _aoStats ?? new List<ProgressStat>();
                o.m_aoPrizes = _aoPrizes ?? new List<ProgressPrize>();
            });

            // A completed achievement's notice shows for a second.
            w.m_oAchievements = machine<AchievementsManager>(w.m_oRoot, "achievements", o => o.m_achievements = _aoAchievements);
            State oIdle = Scene.state(w.m_oAchievements.gameObject, "idle"), oShow = Scene.state(w.m_oAchievements.gameObject, "show");
            // After one second, show goes back to idle, so each notice stays up for that long.
            Scene.add<TransitionTimed>(oShow.gameObject, o => { o.m_fTime = 1f; o.m_oTargetState = oIdle; });
            Scene.set(w.m_oAchievements, "m_oIdle", oIdle);
            Scene.set(w.m_oAchievements, "m_oShow", oShow);
            Scene.fill(w.m_oAchievements);
            // Read only after Scene.fill, which runs on the manager first.
            w.m_oNotice = Scene.get<RTLTextMeshPro>(w.m_oAchievements, "m_oText");

            // Rewards show after a half-second intro, a second each.
            w.m_oUnlockables = machine<UnlockablesManager>(w.m_oRoot, "unlockables", o => Scene.set(o, "m_aoUnlockables", _aoUnlockables));
            GameObject oUnlockables = w.m_oUnlockables.gameObject;
            State oRewardIdle = Scene.state(oUnlockables, "idle"), oNew = Scene.state(oUnlockables, "new"), oReward = Scene.state(oUnlockables, "show");
            // The new state waits half a second and then moves to show.
            Scene.add<TransitionTimed>(oNew.gameObject, o => { o.m_fTime = 0.5f; o.m_oTargetState = oReward; });
            // showNext is called from the show state through TimedUnityEvent. Show then returns to
            // idle after one second, so each reward is shown in its own pass.
            Scene.add<TimedUnityEvent>(oReward.gameObject, o => o.m_oEvent.AddListener(w.m_oUnlockables.showNext));
            Scene.add<TransitionTimed>(oReward.gameObject, o => { o.m_fTime = 1f; o.m_oTargetState = oRewardIdle; });
            Scene.set(w.m_oUnlockables, "m_oIdle", oRewardIdle);
            Scene.set(w.m_oUnlockables, "m_oNew", oNew);
            Scene.set(w.m_oUnlockables, "m_oShow", oReward);
            Scene.fill(w.m_oUnlockables);
            w.m_oRewardName = Scene.get<RTLTextMeshPro>(w.m_oUnlockables, "m_oTextBottom");
            return w;
        }

        /// <summary>Switches the scene on, then loads the save and the teams as InitializeBasic does.</summary>
        static World start(World w)
        {
            // Order matters here: the root is switched on first, then the save is loaded, then the
            // teams, then one frame is run.
            w.m_oRoot.SetActive(true);
            SceneSingleton<SaveManager>.Instance.Load();
            SceneSingleton<BasketTeamManager>.Instance.load();
            EngineLoop.Run(1);
            return w;
        }

        static T machine<T>(GameObject _oParent, string _sName, Action<T> _oSetup) where T : StateMachine
        {
            // The StateMachine component is added under its own named child of _oParent.
            T oMachine = Scene.add(Scene.child(_oParent, _sName), _oSetup);
            // The machine is set as the AutoUpdateMachine's target, which is what the timed
            // transitions wired in world() depend on as frames run.
            Scene.add<AutoUpdateMachine>(oMachine.gameObject, o => o.m_oTarget = new FENVERIXComponentStateMachine { m_oComponent = oMachine });
            return oMachine;
        }

        static BasketTeamContainer team(int _iId, BasketTeam.eConference _eConference, eDivision _eDivision)
        {
            var oContainer = ScriptableObject.CreateInstance<BasketTeamContainer>();
            // The name appends the negated id, so -1 gives "Team 01". The second logo's unlock id
            // is "logo_01" for -1, which matches the TEAM_WIN unlockable in the unlockables test.
            oContainer.m_oTeam = new BasketTeam {
                m_iTeamUniqueId = _iId, m_sName = "Team 0" + -_iId, m_eConference = _eConference, m_eDivision = _eDivision,
                m_oData = new BasketTeam.BasketTeamData { m_aoMembers = new BasketTeam.TeamMember[0] },
                m_aoLogos = { new BasketTeam.TeamLogo(), new BasketTeam.TeamLogo { m_sUnlockID = "logo_0" + -_iId } } };
            return oContainer;
        }

        static Unlockable unlockable(string _sID, eUnlockType _eType, eUnlockedItem _eItem, Action<Unlockable> _oSetup = null)
        {
            // Every unlockable starts enabled; a test turns one off through _oSetup.
            var o = new Unlockable { m_bEnabled = true, m_sID = _sID, m_eUnlockType = _eType, m_eItem = _eItem };
            // m_sName is set to the ID itself through Scene.set.
            Scene.set(o, "m_sName", _sID);
            _oSetup?.Invoke(o);
            return o;
        }

        static PlayerEntity player(TeamEntity _oTeam, string _sName)
        {
            // Only its match stats are used: its own states are not run.
            GameObject o = Scene.child(_oTeam.gameObject, _sName);
            // Switched off before the component is added, so it stays inactive even after the root
            // is switched on.
            o.SetActive(false);
            return Scene.add<PlayerEntity>(o);
        }

        /// <summary>The human _iPlayerId drives the player, as TeamEntity hands them out.</summary>
        static void control(PlayerEntity _oPlayer, int _iPlayerId)
        {
            // The true flag includes inactive objects, which is needed because the player's own
            // object is off.
            TeamEntity oTeam = _oPlayer.GetComponentInParent<TeamEntity>(true);
            oTeam.m_aoPlayerInputData.Add(new TeamEntity.PlayerInputData { m_iPlayerId = _iPlayerId, m_oPlayer = _oPlayer });
            _oPlayer.m_oMyTeam = oTeam;
            _oPlayer.m_iPlayerId = _iPlayerId;
        }

        /// <summary>What EndMatchUI gives, in its order, at the end of a match won by a human team.</summary>
        static List<Unlockable> endMatch(int _iTeamId)
        {
            // The calls follow EndMatchUI's order: match played, the team-win unlockables, then
            // the achievement win.
            UnlockablesManager oUnlockables = StateMachineSingleton<UnlockablesManager>.Instance;
            StateMachineSingleton<AchievementsManager>.Instance.matchPlayed();
            var aoGiven = new List<Unlockable>(oUnlockables.matchWon(_iTeamId));
            StateMachineSingleton<AchievementsManager>.Instance.matchWon(_iTeamId);
            // The loop ends only because giveAchievementUnlockable takes entries off
            // m_aoUnlockedAchievements.
            while (SaveManager.saveData.m_aoUnlockedAchievements.Count > 0)
            {
                Utils.addIfNotNull(aoGiven, oUnlockables.giveAchievementUnlockable(SaveManager.saveData.m_aoUnlockedAchievements[0]));
            }
            aoGiven.AddRange(oUnlockables.giveProgressUnlockables());
            // A random unlockable is drawn only when the match gave nothing else.
            if (aoGiven.Count == 0) Utils.addIfNotNull(aoGiven, oUnlockables.calculateRandomUnlockable());
            return aoGiven;
        }

        /// <summary>The texts the notice shows in turn over the frames.</summary>
        static List<string> shown(RTLTextMeshPro _oText, int _iFrames)
        {
            var asShown = new List<string>();
            for (int i = 0; i < _iFrames; i++)
            {
                EngineLoop.Frame();
                // Empty text and repeats of the last text are skipped, so each notice counts once
                // however many frames it stays up.
                if (_oText.text != "" && asShown.LastOrDefault() != _oText.text) asShown.Add(_oText.text);
            }
            return asShown;
        }

        static void press(Rewired.Joystick _oPad, string _sAction)
        {
            // The action is held for one frame, then released, then two frames are run so the menu
            // settles before the checks.
            _oPad.press(_sAction);
            EngineLoop.Run(1);
            _oPad.release(_sAction);
            EngineLoop.Run(2);
        }

        /// <summary>
        /// _o may be any component on the object that holds the MuseumBehavior.
        /// </summary>
        static string text(Component _o, string _sField) { return Scene.get<RTLTextMeshPro>(_o.GetComponent<MuseumBehavior>(), _sField).text; }

        static string pageText(GameObject _oCanvas) { return _oCanvas.GetComponentInChildren<PageMarker>(true).pageText.text; }

        static HashSet<int> platformUnlocks()
        {
            // Scene.get reads the private set of unlocked ids from the current platform, the same
            // set the constructor empties.
            return Scene.get<HashSet<int>>(PlatformManager.Current, "m_aiUnlockedChallenges");
        }
    }
}
