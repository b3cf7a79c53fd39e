using System.Collections.Generic;
using bounce;
using UnityEngine;
using Xunit;

namespace bounce.Tests
{
    public class MatchTests
    {
        // ================================================================ //
        // A QUICK MATCH
        // ================================================================ //

        /// <summary>Runs until the condition holds; player 0 shoots whenever he holds the ball in play and _bShoot is set.</summary>
        static bool play(MatchScene _oMatch, System.Func<bool> _bUntil, float _fSeconds, bool _bShoot = false)
        {
            return _oMatch.runUntil(() =>
            {
                PlayerEntity oOwner = _oMatch.m_oBall.PlayerOwner;
                if (_bShoot && oOwner != null && oOwner.m_iPlayerId == 0 && oOwner.isInMoveBall() && _oMatch.m_oGameplay.BallInPlay) _oMatch.tap("action3");
                return _bUntil();
            }, _fSeconds);
        }

        [Fact]
        public void QuickMatchGoesToOvertimeOnATieAndEndsNamingTheWinner()
        {
            using var oMatch = new MatchScene();
            oMatch.start();
            GameplayManager oGameplay = oMatch.m_oGameplay;

            // The intro walks the players on; the jump ball starts play: a jumper wins it and
            // passes to a team-mate.
            Assert.True(oMatch.isIn("intro"));
            Assert.True(play(oMatch, () => oMatch.isIn("jumpBall"), 5f));
            Assert.True(play(oMatch, () => oGameplay.BallInPlay, 10f));
            Assert.True(oMatch.isIn("ballInPlay"));
            TeamEntity oAttack = oGameplay.TeamPossession;
            Assert.Same(oAttack, oMatch.m_oBall.PlayerOwner.m_oMyTeam);

            // Both clocks run while the ball is in play.
            EngineLoop.Run(100);
            Assert.Equal("00:18", oMatch.state.m_sTime);
            Assert.Equal("6", oMatch.state.getPossessionTimeLeftFormatted());

            // Nobody shoots, so the shot clock runs out: the ball goes to the other team's throw-in.
            Assert.True(play(oMatch, () => oMatch.isIn("shotClockViolation"), 10f));
            Assert.Same(oAttack.getRivalTeam(), oGameplay.TeamPossession);
            Assert.Same(oAttack.getRivalTeam(), oGameplay.getThrowInThrower().m_oMyTeam);
            // The clocks stand still until the ball is in play again.
            string sTime = oMatch.state.m_sTime;
            EngineLoop.Run(50);
            Assert.True(oMatch.isIn("throwIn"));
            Assert.Equal(sTime, oMatch.state.m_sTime);

            // The periods end and advance through their intervals; still 0-0 after the fourth,
            // the match goes to overtime, which starts with a jump ball.
            Assert.True(play(oMatch, () => oMatch.isIn("periodEnded"), 60f));
            Assert.Equal(1, oMatch.state.m_iPeriod);
            Assert.True(play(oMatch, () => oMatch.isIn("firstHalfEnded"), 60f));
            Assert.True(oMatch.m_oHalfMatchUI.isActiveAndEnabled);
            Assert.True(play(oMatch, () => oMatch.state.m_iPeriod == 3 && oMatch.isIn("periodEnded"), 60f));
            Assert.True(play(oMatch, () => oMatch.isIn("secondHalfEnded"), 60f));
            Assert.Equal(4, oMatch.state.m_iPeriod);
            Assert.False(oMatch.state.m_bMatchFinished);
            Assert.True(Scene.get<GameObject>(oMatch.m_oEndMatchUI, "m_oTitleOvertime").activeSelf);
            Assert.True(play(oMatch, () => oMatch.isIn("jumpBall"), 10f));

            // In overtime player 0 shoots as soon as he holds the ball: his team scores 2.
            Assert.True(play(oMatch, () => oMatch.state.m_aiScore[0] > 0, 30f, true));
            Assert.Equal(new[] { 2, 0 }, oMatch.state.m_aiScore);
            Assert.Equal(2, oMatch.m_aoTeams[0].m_iScore);
            EngineLoop.Frame();
            Assert.True(oMatch.isIn("scored"));
            Assert.Same(oMatch.m_aoTeams[1], oGameplay.TeamPossession);

            // The period ends with team 0 ahead: the match ends, names it the winner, and
            // EndMatchUI shows the score.
            Assert.True(play(oMatch, () => oMatch.isIn("matchEnd"), 60f));
            Assert.True(oMatch.state.m_bMatchFinished);
            Assert.Equal(-1, oMatch.state.getWinner());
            Assert.True(oMatch.m_oEndMatchUI.isActiveAndEnabled);
            Assert.Equal("2", Scene.get<RTLTMPro.RTLTextMeshPro>(oMatch.m_oEndMatchUI, "m_oScoreLeft").text);
            Assert.Equal("0", Scene.get<RTLTMPro.RTLTextMeshPro>(oMatch.m_oEndMatchUI, "m_oScoreRight").text);
            Assert.True(Scene.get<GameObject>(oMatch.m_oEndMatchUI, "m_oTitleEndMatch").activeSelf);
            Assert.Equal("", oMatch.errors);
        }

        [Fact]
        public void PadJoiningDuringPlayTakesOverACpuPlayer()
        {
            using var oMatch = new MatchScene();
            oMatch.settings.m_aoPlayerInputsForTeam1 = new BasketMatchSettings.PlayerInput[0];
            Scene.add<NewPlayerJoins>(Scene.child(oMatch.m_oScene, "joins"), o => { o.m_bAllowJoins = true; Scene.fill(o); });
            oMatch.start();
            Assert.True(play(oMatch, () => oMatch.m_oGameplay.BallInPlay, 10f));
            Assert.False(oMatch.player(1, 0).isHuman());

            Rewired.Joystick oPad = Rewired.ReInput.players.GetPlayer(1).controllers.attachJoystick();
            oPad.press("UISubmit");
            EngineLoop.Run(2);
            Assert.True(oMatch.player(1, 0).isHuman());
            Assert.Equal(1, oMatch.player(1, 0).m_iPlayerId);
            Assert.Equal(1, oMatch.settings.m_aoPlayerInputsForTeam1[0].m_iPlayerId);
        }

        [Fact]
        public void BasketFromBeyondTheArcScoresThree()
        {
            using var oMatch = new MatchScene();
            // The area inside each arc is a collider of the three-point lists; the shooter's
            // cast does not touch it (the stand-in's casts touch nothing), so the shot is
            // judged from beyond the arc.
            foreach (List<Collider> aoColliders in new[] { oMatch.m_oCourt.m_ao3PointsLeft, oMatch.m_oCourt.m_ao3PointsRight })
            {
                aoColliders.Add(Scene.add<BoxCollider>(Scene.child(oMatch.m_oCourt.gameObject, "inside the arc")));
            }
            oMatch.start();

            Assert.True(play(oMatch, () => oMatch.state.m_aiScore[0] > 0, 60f, true));
            Assert.Equal(new[] { 3, 0 }, oMatch.state.m_aiScore);
            Assert.Equal(3, oMatch.m_oGameplay.GetLastPointsScore());
            Assert.Equal("", oMatch.errors);
        }

        [Fact]
        public void AbandoningEndsTheMatchAndARematchStartsItAgain()
        {
            using var oMatch = new MatchScene();
            oMatch.start();
            GameplayManager oGameplay = oMatch.m_oGameplay;
            Assert.True(play(oMatch, () => oMatch.state.m_aiScore[0] > 0, 60f, true));
            Assert.True(play(oMatch, () => oGameplay.BallInPlay, 30f));

            // The pause menu's abandon: the match ends at once, unfinished periods and all.
            oGameplay.abandonMatch();
            EngineLoop.Run(2);
            Assert.True(oMatch.isIn("matchEnd"));
            Assert.True(oGameplay.isMatchAbandoned());
            Assert.True(oMatch.state.m_bMatchFinished);
            Assert.False(oGameplay.BallInPlay);
            Assert.True(oMatch.m_oEndMatchUI.isActiveAndEnabled);
            Assert.Equal("2", Scene.get<RTLTMPro.RTLTextMeshPro>(oMatch.m_oEndMatchUI, "m_oScoreLeft").text);

            // The rematch button: the match starts again from its intro, with no score, in the
            // first period, and is played again.
            FENVERIXUtils.playEvents(oMatch.m_oEndMatchUI.m_oButtonRematch);
            EngineLoop.Run(3);
            Assert.True(oMatch.isIn("intro"));
            Assert.False(oMatch.m_oEndMatchUI.isActiveAndEnabled);
            Assert.Equal(new[] { 0, 0 }, oMatch.state.m_aiScore);
            Assert.Equal(0, oMatch.m_aoTeams[0].m_iScore);
            Assert.Equal(0, oMatch.state.m_iPeriod);
            Assert.False(oMatch.state.m_bMatchFinished || oGameplay.isMatchAbandoned());
            Assert.True(play(oMatch, () => oGameplay.BallInPlay, 15f));
            Assert.Equal("", oMatch.errors);
        }

        // ================================================================ //
        // MATCH STATE
        // ================================================================ //

        static MatchState matchState()
        {
            var o = new MatchState { m_aoTeam0 = new BasketTeam { m_iTeamUniqueId = -1 }, m_aoTeam1 = new BasketTeam { m_iTeamUniqueId = -2 } };
            o.startMatch();
            return o;
        }

        [Fact]
        public void PeriodsAdvanceUntilThereIsALeaderAfterTheFourthAndATieGoesToOvertime()
        {
            Scene.root("match state");
            TeamEntity oTeam0 = new GameObject("Team 01").AddComponent<TeamEntity>();
            TeamEntity oTeam1 = new GameObject("Team 02").AddComponent<TeamEntity>();

            // A lead after the fourth period ends the match there.
            MatchState oState = matchState();
            oState.score(0, oTeam0, 3);
            Assert.Equal(new[] { 3, 0 }, oState.m_aiScore);
            Assert.Equal(3, oTeam0.m_iScore);
            for (int i = 1; i <= 3; i++)
            {
                Assert.False(oState.advancePeriod());
                Assert.Equal(i, oState.m_iPeriod);
            }
            Assert.True(oState.advancePeriod());
            Assert.True(oState.m_bMatchFinished);
            Assert.Equal(3, oState.m_iPeriod);
            Assert.Equal(-1, oState.getWinner());

            // Tied after the fourth, and after the first overtime: another period each time,
            // until a basket breaks the tie.
            oState = matchState();
            for (int i = 1; i <= 5; i++) Assert.False(oState.advancePeriod());
            Assert.Equal(5, oState.m_iPeriod);
            oState.score(1, oTeam1, 2);
            Assert.True(oState.advancePeriod());
            Assert.Equal(5, oState.m_iPeriod);
            Assert.Equal(-2, oState.getWinner());
        }

        [Fact]
        public void ShotClockShowsTheSmallerTimeLeftUntilThePossessionEnds()
        {
            EngineLoop.Reset();
            MatchState oState = matchState();
            oState.m_fPeriodTotalTime = 20f;
            oState.m_fMaxPossessionTime = 8f;

            // Whole seconds, rounded up, from 5 s left.
            oState.m_fPossessionTime = 2.5f;
            Assert.Equal(5.5f, oState.getPossessionTimeLeft());
            Assert.Equal("6", oState.getPossessionTimeLeftFormatted());
            Assert.False(oState.isPossessionEnded());

            // The period's end comes first: its time shows, with tenths below 5 s.
            Scene.set(oState, "m_fPeriodElapsedTime", 16.5f);
            Assert.Equal(3.5f, oState.getPossessionTimeLeft());
            Assert.Equal("3.5", oState.getPossessionTimeLeftFormatted());

            // An expired shot clock ends the possession and shows no less than 0.
            oState.m_fPossessionTime = 8.2f;
            Assert.True(oState.isPossessionEnded());
            Assert.Equal("0.0", oState.getPossessionTimeLeftFormatted());
            Assert.False(oState.isPeriodTimeEnded());
            Scene.set(oState, "m_fPeriodElapsedTime", 20f);
            Assert.True(oState.isPeriodTimeEnded());
        }

        // ================================================================ //
        // SHOT PROBABILITY
        // ================================================================ //

        /// <summary>
        /// Three shot probabilities (the last one the best) and two bars, at 2 and 6 from the hoop,
        /// each with five chunks using them as 0, 1, 2, 1, 0.
        /// </summary>
        static HitsManager hits()
        {
            GameObject oRoot = Scene.root("hits");
            HitsManager oHits = Scene.add<HitsManager>(oRoot, o =>
            {
                for (int i = 0; i < 3; i++)
                {
                    o.m_aoShotProbability.Add(new HitsManager.ShotProbability { m_fProbability = i, m_fMinProbability = 10f * i, m_fMaxProbability = 10f * i + 20f });
                }
                o.m_aoChargingBars.Add(bar(2f, 0.1f, 0.3f, 0.4f, 0.6f, 0.7f));
                o.m_aoChargingBars.Add(bar(6f, 0.2f, 0.4f, 0.45f, 0.55f, 0.6f));
            });
            oRoot.SetActive(true);
            return oHits;
        }

        static HitsManager.ChargingBar bar(float _fRadius, params float[] _afStarts)
        {
            var o = new HitsManager.ChargingBar { m_fRadius = _fRadius };
            int[] aiProbabilities = { 0, 1, 2, 1, 0 };
            for (int i = 0; i < aiProbabilities.Length; i++)
            {
                float fEnd = i + 1 < aiProbabilities.Length ? _afStarts[i + 1] : 1f;
                o.m_aoChunks.Add(new HitsManager.ChargingBarChunk { m_iShotProbability = aiProbabilities[i], m_fPercentageStart = _afStarts[i], m_fPercentageEnd = fEnd });
            }
            return o;
        }

        [Fact]
        public void ShotDistanceBlendsTheChargingBarsAroundIt()
        {
            HitsManager oHits = hits();
            Assert.Equal((0, 0, 0f), oHits.getChargingBarIndices(1f));
            Assert.Equal((0, 1, 0.25f), oHits.getChargingBarIndices(3f));
            Assert.Equal((1, 1, 0f), oHits.getChargingBarIndices(7f));

            // Each chunk of the blend lies a quarter of the way from the near bar's to the far's.
            HitsManager.ChargingBar oBar = oHits.getChargingBar(0, 1, 0.25f);
            Assert.Equal(0.125f, oBar.m_aoChunks[0].m_fPercentageStart, 4);
            Assert.Equal(0.4125f, oBar.m_aoChunks[2].m_fPercentageStart, 4);
            Assert.Equal(2, oBar.m_aoChunks[2].m_iShotProbability);
            Assert.Same(oHits.m_aoChargingBars[1], oHits.getChargingBar(1, 1, 0.5f));

            // The computer's chunk weights blend the same way.
            AIDifficulty oDifficulty = new GameObject("difficulty").AddComponent<AIDifficulty>();
            foreach (float f in new[] { 0f, 1f })
            {
                var oWeights = new AIDifficulty.ChargingBarChunkProbabilities();
                for (int i = 0; i < 5; i++) oWeights.m_afChunkProbabilities.Add(new AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability(f));
                oDifficulty.m_aoChargingBarChunksProbabilities.Add(oWeights);
            }
            Assert.Equal(0.25f, HitsManager.getChunkProbabilites(oDifficulty, 0, 1, 0.25f)[2].m_fValue, 4);
            Assert.Same(oDifficulty.m_aoChargingBarChunksProbabilities[1].m_afChunkProbabilities, HitsManager.getChunkProbabilites(oDifficulty, 1, 1, 0f));
        }

        [Fact]
        public void ChargeFallsInAChunkWhosePlaceGivesTheShotProbability()
        {
            HitsManager.ChargingBar oBar = hits().m_aoChargingBars[0];

            // The middle chunk (0.4 to 0.6) is best at its middle, worst at its edges.
            Assert.Equal(2f, oBar.getProbabilityAndShootBehaviour(0.5f, out _).m_fProbability);
            Assert.Equal(40f, oBar.getShootProbabilityByUsedChunk(2f, 0.5f, out float fValue), 3);
            Assert.Equal(0f, fValue, 3);
            Assert.Equal(30f, oBar.getShootProbabilityByUsedChunk(2f, 0.55f, out fValue), 3);
            Assert.Equal(50f, fValue, 3);

            // The chunks used twice (0.3 to 0.4 and 0.6 to 0.7) are best at their inner edges.
            Assert.Equal(1f, oBar.getProbabilityAndShootBehaviour(0.65f, out _).m_fProbability);
            Assert.Equal(30f, oBar.getShootProbabilityByUsedChunk(1f, 0.6f, out fValue), 3);
            Assert.Equal(10f, oBar.getShootProbabilityByUsedChunk(1f, 0.3f, out fValue), 3);
            Assert.Equal(-100f, fValue, 3);

            // Past the last chunk's end, the last chunk counts.
            oBar.m_aoChunks[4].m_fPercentageEnd = 0.9f;
            Assert.Equal(0f, oBar.getProbabilityAndShootBehaviour(0.95f, out _).m_fProbability);

            // The computer's charge: a chunk drawn by weight, then a place in it. Weights 1, 2, 1
            // and a draw of half the total pick the second chunk.
            var oPercentages = new HitsManager.ChargingBarPercentages();
            Scene.set(oPercentages, "m_fTotalProvabilityPercent", 0.5f);
            Scene.set(oPercentages, "m_fChunkPercent", 0.5f);
            var aoWeights = new List<AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability>();
            foreach (float f in new[] { 1f, 2f, 1f }) aoWeights.Add(new AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability(f));
            Assert.Equal(0.35f, HitsManager.getRandomChargeLevel(oBar, aoWeights, oPercentages), 4);
        }

        [Fact]
        public void MissedShotsHelpTheNextShotAndCloseRivalsHinderIt()
        {
            using var oMatch = new MatchScene();
            oMatch.start();
            HitsManager oHits = oMatch.m_oHits;
            Assert.Equal(0f, oHits.getCatchUp(0));
            Assert.Equal(0.2f, oHits.getCatchUp(2), 4);
            Assert.Equal(0.5f, oHits.getCatchUp(9), 4);

            // Team 0 attacks the right hoop: one rival stands between the shooter and it, one
            // beside him, one far away.
            PlayerEntity oShooter = oMatch.player(0, 0);
            Assert.True(oMatch.m_aoTeams[0].m_bLeftOrRightSide);
            oShooter.transform.position = new Vector3(5f, 0f, 0f);
            oMatch.player(1, 0).transform.position = new Vector3(6f, 0f, 0f);
            oMatch.player(1, 1).transform.position = new Vector3(5f, 0f, -1f);
            oMatch.player(1, 2).transform.position = new Vector3(-5f, 0f, 0f);
            Assert.Equal(0.15f, oHits.getMolestersFactor(oShooter), 4);

            // A missed shot counts for the catch-up only from closer than the stats' 9 to the hoop.
            foreach ((float fX, int iCounted) in new[] { (5f, 1), (0f, 0) })
            {
                Assert.True(play(oMatch, () => oShooter.hasTheBall() && oShooter.isInMoveBall() && oMatch.m_oGameplay.BallInPlay, 60f));
                int iFailed = oMatch.m_aoTeams[0].getFailedShots();
                oShooter.transform.position = new Vector3(fX, 0f, 0f);
                oShooter.setShootProbabilityManually(-1f);
                oMatch.tap("action3");
                Assert.True(oMatch.runUntil(() => !oShooter.hasTheBall(), 3f));
                Assert.Equal(iFailed + iCounted, oMatch.m_aoTeams[0].getFailedShots());
            }
        }
    }
}
