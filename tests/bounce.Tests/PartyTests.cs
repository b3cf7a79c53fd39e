using System;
using System.Collections.Generic;
using System.Linq;
using bounce;
using RTLTMPro;
using UnityEngine;
using Xunit;

namespace bounce.Tests
{
    public class PartyTests
    {
        // ================================================================ //
        // THE PARTY PIECES OF THE MATCH SCENE
        // ================================================================ //

        /// <summary>
        /// Gives the match scene its party pieces and puts GameCommon in party mode, as the party
        /// menu does: each modifier an element whose state, below PartyManager's machine, holds
        /// the modifier of that name, with an icon and a tutorial; the draw's canvas and the
        /// tutorial's root, hidden; one tile (createElements clones it for the others); the
        /// tutorial state UpdatePartyMode hands over to; the court's golden hoops, lids and
        /// three-point line events; the HUD's boosts, four stars and two bonus zones, hidden; and
        /// on each player the prefab's two ruleset appendices and his falls when the ball blows
        /// up in his hands (live, boom, electro).
        /// </summary>
        static PartyManager party(MatchScene _oMatch, ePartyModifier[] _aeModifiers, ePartyModifier _eLocked = ePartyModifier.None)
        {
            PartyManager oParty = _oMatch.m_oScene.GetComponentInChildren<PartyManager>(true);
            GameObject oMachine = Scene.get<State>(oParty, "m_oStateIdle").transform.parent.gameObject;
            Scene.set(oParty, "m_aoPartyElementsAll", _aeModifiers.Select(e =>
            {
                State oState = Scene.state(oMachine, e.ToString());
                oState.gameObject.AddComponent(typeof(PartyModifier).Assembly.GetType("bounce." + e));
                return new PartyElement { m_ePartyModifier = e, m_oState = oState, m_bUnlocked = e != _eLocked, m_oIcon = new Sprite(), m_oTutorial = Scene.child(oState.gameObject, "tutorial") };
            }).ToList());
            foreach (string s in new[] { "m_oCanvas", "m_oTutorialRoot" }) Scene.get<GameObject>(oParty, s).SetActive(false);
            Scene.set(oParty, "m_aoElementsUI", new List<PartyElementUI> { Scene.add<PartyElementUI>(Scene.child(oParty.gameObject, "tile"), o =>
            {
                Scene.fill(o);
                Scene.add<CountingEvent>(o.m_oSelectEvents);
            }) });

            State oTutorial = Scene.state(_oMatch.m_oGameplay.gameObject, "partyTutorial");
            Scene.add<UpdatePartyModeTutorial>(oTutorial.gameObject);
            Scene.set(_oMatch.m_dStates["startPeriod"].GetComponent<UpdatePartyMode>(), "m_oTutorial", oTutorial);
            _oMatch.m_dStates["partyTutorial"] = oTutorial;

            CourtManager oCourt = _oMatch.m_oCourt;
            GameObject o = oCourt.gameObject;
            oCourt.m_aoSetGolden = objects(o, "setGolden", 2);
            oCourt.m_aoSetNormal = objects(o, "setNormal", 2);
            oCourt.m_aoGoldenFXs = Enumerable.Range(0, 2).Select(i => new GameObjectList { m_aoObjects = objects(o, "goldenFX", 3) }).ToList();
            oCourt.m_aoLidActivate = objects(o, "lidActivate", 2, true);
            oCourt.m_aoLidDeactivate = objects(o, "lidDeactivate", 2, true);
            oCourt.m_aoLidDisable = objects(o, "lidDisable", 2);
            oCourt.m_aoLineShrinkEvent = objects(o, "lineShrink", 2, true).ToArray();
            oCourt.m_aoLineGrowEvent = objects(o, "lineGrow", 2, true).ToArray();
            Scene.set(oCourt, "m_ao3PointerAnimators", objects(o, "3pointer", 2).Select(g => g.AddComponent<Animator>()).ToList());
            var aeSizes = (CourtManager.eSize3Pointer[])Enum.GetValues(typeof(CourtManager.eSize3Pointer));
            Scene.set(oCourt, "m_ao3PointerAnims", aeSizes.SelectMany(a => aeSizes.Select(b => new CourtManager.Animation3Pointer { m_oFrom = a, m_oTo = b, m_sAnim = a + "To" + b })).ToList());

            InGameUI oHud = _oMatch.m_oScene.GetComponentInChildren<InGameUI>(true);
            o = oHud.gameObject;
            Scene.set(oHud, "m_aoBoost", objects(o, "boost", 2));
            Scene.set(oHud, "m_aoBoost_text", objects(o, "boostText", 2).Select(g => g.AddComponent<RTLTextMeshPro>()).ToList());
            Scene.set(oHud, "m_aoBoost_scale", objects(o, "boostScale", 2).Select(g => g.transform).ToList());
            List<GameObject> aoStars = objects(o, "star", 4);
            aoStars.ForEach(g => g.SetActive(false));
            Scene.set(oHud, "m_aoBoost_stars", aoStars);
            Scene.set(oHud, "m_aoBoost_starsHide", objects(o, "starHide", 4));
            Scene.set(oHud, "m_aoExtraScoreZones", objects(o, "zone", 2).Select(g => { g.SetActive(false); return Scene.add<ExtraScoreZoneUI>(g, Scene.fill); }).ToList());

            foreach (PlayerEntity oPlayer in _oMatch.m_aoPlayers)
            {
                Scene.set(oPlayer, "m_oPlayerMoveBallAIRulesetAppendix", Scene.add<AIRulesAgentAppendix>(Scene.get<PlayerMoveBallAI>(oPlayer, "m_oPlayerMoveBallAI").gameObject));
                Scene.set(oPlayer, "m_oPlayerMoveWithoutBallAIRulesetAppendix", Scene.add<AIRulesAgentAppendix>(Scene.get<PlayerFollowFormation>(oPlayer, "m_oPlayerFollowFormation").gameObject));
                oPlayer.m_oPlayerStunned.m_asFalls = new[] { "live", "boom", "electro" }.Select(s => new PlayerStunned.sFallData { m_sAnimation = s, m_fDuration = 1f, m_oTimeNToSpeedN = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f)) }).ToArray();
            }
            _oMatch.m_oCommon.activatePartyMode();
            return oParty;
        }

        /// <summary>Plain objects below _oParent; with _bCounted each counts the plays of its events.</summary>
        static List<GameObject> objects(GameObject _oParent, string _sName, int _iCount, bool _bCounted = false)
        {
            return Enumerable.Range(0, _iCount).Select(i =>
            {
                GameObject o = Scene.child(_oParent, _sName + " " + i);
                if (_bCounted) Scene.add<CountingEvent>(o);
                return o;
            }).ToList();
        }

        static int plays(GameObject _o) { return _o.GetComponent<CountingEvent>().m_iPlays; }

        static ePartyModifier[] tiles(PartyManager _oParty)
        {
            return Enumerable.Range(0, _oParty.getCount()).Select(i => _oParty.getPartyElement(i)).ToArray();
        }

        /// <summary>Switches the modifier on as the end of the draw does, and lets its state start.</summary>
        static void enable(PartyManager _oParty, ePartyModifier _eModifier)
        {
            _oParty.setPartyModifier(_eModifier);
            _oParty.setCurrentModifierEnabled(true);
            EngineLoop.Frame();
            Assert.Same(_oParty.PartyModifier, _oParty.EnabledPartyModifier);
        }

        /// <summary>Runs until the condition holds; player 0 shoots whenever he holds the ball in play.</summary>
        static bool play(MatchScene _oMatch, Func<bool> _bUntil, float _fSeconds)
        {
            return _oMatch.runUntil(() =>
            {
                PlayerEntity oOwner = _oMatch.m_oBall.PlayerOwner;
                if (oOwner != null && oOwner.m_iPlayerId == 0 && oOwner.isInMoveBall() && _oMatch.m_oGameplay.BallInPlay) _oMatch.tap("action3");
                return _bUntil();
            }, _fSeconds);
        }

        // ================================================================ //
        // A PARTY MATCH
        // ================================================================ //

        [Fact]
        public void PartyMatchDrawsAModifierEachPeriodAndItsRuleChangesTheScore()
        {
            using var oMatch = new MatchScene();
            PartyManager oParty = party(oMatch, new[] { ePartyModifier.GoldStreak, ePartyModifier.HurryUp, ePartyModifier.BoomBall }, ePartyModifier.BoomBall);
            oMatch.settings.m_iPeriodLengthInSeconds = 40;
            oMatch.start();
            SaveManager.saveData.m_aePartyModifiersBanned.Add(ePartyModifier.HurryUp);
            InGameUI oHud = oMatch.m_oScene.GetComponentInChildren<InGameUI>();
            GameObject oIcon = Scene.get<GameObject>(oHud, "m_oPartyIconCanvas");

            // After the intro the draw shows a tile for each unlocked modifier, the banned one
            // marked, and has drawn the only one allowed; nothing plays yet.
            Assert.True(oMatch.runUntil(() => oParty.isVisible(), 5f));
            Assert.True(oMatch.isIn("startPeriod"));
            Assert.Equal(new[] { ePartyModifier.GoldStreak, ePartyModifier.HurryUp }, tiles(oParty));
            Assert.True(oParty.GetPartyElementUI(1).m_oBanned.activeSelf);
            Assert.False(oParty.GetPartyElementUI(0).m_oBanned.activeSelf);
            Assert.Equal(ePartyModifier.GoldStreak, oParty.GetPartyModifier());
            Assert.Null(oParty.EnabledPartyModifier);

            // 1.5 s of shuffle, then the drawn tile is selected and shown 3 s; then the modifier
            // plays, its icon is on the HUD, and its tutorial shows until a player goes on.
            Assert.True(oMatch.runUntil(() => oMatch.isIn("partyTutorial"), 5f));
            Assert.InRange(oMatch.m_dStates["startPeriod"].m_fTimer, 4.4f, 4.6f);
            EngineLoop.Frame();
            Assert.Equal(1, plays(oParty.GetPartyElementUI(0).m_oSelectEvents));
            Assert.IsType<GoldStreak>(oParty.EnabledPartyModifier);
            Assert.True(oIcon.activeSelf);
            Assert.Same(oParty.GetPartyElement().m_oIcon, Scene.get<UnityEngine.UI.Image>(oHud, "m_oPartyIcon").sprite);
            Assert.True(Scene.get<GameObject>(oParty, "m_oTutorialRoot").activeSelf && oParty.GetPartyElement().m_oTutorial.activeSelf);
            oMatch.tap("UISubmit");
            Assert.True(oMatch.isIn("jumpBall"));
            Assert.False(oParty.isVisible() || Scene.get<GameObject>(oParty, "m_oTutorialRoot").activeSelf);

            // Gold streak: team 0's first basket scores 2, its second in a row 3, and the HUD
            // shows the streak.
            Assert.True(play(oMatch, () => oMatch.state.m_aiScore[0] > 0, 60f));
            Assert.Equal(2, oMatch.state.m_aiScore[0]);
            Assert.True(play(oMatch, () => oMatch.state.m_aiScore[0] > 2, 60f));
            Assert.Equal(new[] { 5, 0 }, oMatch.state.m_aiScore);
            Assert.Equal("+2", Scene.get<RTLTextMeshPro>(oHud, "m_oGoldenText_Left").text);

            // The period's end switches the modifier off; the next period draws again.
            Assert.True(play(oMatch, () => oMatch.isIn("periodEnded"), 90f));
            EngineLoop.Frame();
            Assert.Null(oParty.EnabledPartyModifier);
            Assert.False(oIcon.activeSelf || Scene.get<GameObject>(oHud, "m_oGolden_Left").activeSelf);
            Assert.True(oMatch.runUntil(() => oMatch.isIn("partyTutorial"), 10f));
            Assert.Equal(2, plays(oParty.GetPartyElementUI(0).m_oSelectEvents));
            Assert.Equal("", oMatch.errors);
        }

        // ================================================================ //
        // THE DRAW
        // ================================================================ //

        [Fact]
        public void DrawTakesEachUnlockedModifierNotBannedOnceBeforeAnyRepeats()
        {
            using var oMatch = new MatchScene();
            PartyManager oParty = party(oMatch, new[] { ePartyModifier.GoldStreak, ePartyModifier.HurryUp, ePartyModifier.ExtraScoreZones, ePartyModifier.BoomBall, ePartyModifier.Dynamic3PointShape }, ePartyModifier.BoomBall);
            oMatch.start();
            List<ePartyModifier> aeBanned = SaveManager.saveData.m_aePartyModifiersBanned;

            // The locked modifier and the three-point shape mode (switched off by the scene's
            // m_bDeactivateShapeMode) get no tile.
            Assert.Equal(new[] { ePartyModifier.GoldStreak, ePartyModifier.HurryUp, ePartyModifier.ExtraScoreZones }, tiles(oParty));

            // With one banned, every two draws give the two others, one each.
            aeBanned.Add(ePartyModifier.HurryUp);
            ePartyModifier draw() { oParty.calculatePartyModifier(); return oParty.GetPartyModifier(); }
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(new[] { ePartyModifier.GoldStreak, ePartyModifier.ExtraScoreZones }, new[] { draw(), draw() }.OrderBy(e => e));
            }

            // A ban between draws takes the modifier out of the bag at once: the bag is filled
            // again without it.
            ePartyModifier eFirst = draw();
            aeBanned.Add(eFirst == ePartyModifier.GoldStreak ? ePartyModifier.ExtraScoreZones : ePartyModifier.GoldStreak);
            Assert.Equal(eFirst, draw());
            Assert.Equal(eFirst, draw());

            // The party settings panel writes the bans: submit on a tile bans it and again lifts
            // the ban, but the last modifier allowed cannot be banned.
            aeBanned.Clear();
            var oPanel = Scene.add<PartySettingsPanel>(Scene.child(oMatch.m_oScene, "partySettings"));
            oPanel.enable(null);
            void press(string _sAction)
            {
                oMatch.m_oPad.press(_sAction);
                EngineLoop.Frame();
                oPanel.update();
                oMatch.m_oPad.release(_sAction);
                EngineLoop.Frame();
            }
            press("UISubmit");
            press("UIRight");
            press("UISubmit");
            Assert.Equal(new[] { ePartyModifier.GoldStreak, ePartyModifier.HurryUp }, aeBanned);
            Assert.True(oParty.GetPartyElementUI(1).m_oBanned.activeSelf);
            press("UIRight");
            press("UISubmit");
            Assert.Equal(2, aeBanned.Count);
            Assert.False(oParty.GetPartyElementUI(2).m_oBanned.activeSelf);
            press("UIRight");
            press("UISubmit");
            Assert.Equal(new[] { ePartyModifier.HurryUp }, aeBanned);
            Assert.Equal("", oMatch.errors);
        }

        // ================================================================ //
        // THE MODIFIERS' RULES
        // ================================================================ //

        [Fact]
        public void ScoringModifiersAddTheirPointsToABasket()
        {
            using var oMatch = new MatchScene();
            PartyManager oParty = party(oMatch, new[] { ePartyModifier.GoldStreak, ePartyModifier.HurryUp, ePartyModifier.BoostTheShot, ePartyModifier.ExtraScoreZones });
            oMatch.start();
            // The match holds still in the drawn modifier's tutorial; each modifier is switched
            // on in turn there.
            Assert.True(oMatch.runUntil(() => oMatch.isIn("partyTutorial"), 10f));
            PlayerEntity oPlayer = oMatch.player(0, 0), oRival = oMatch.player(1, 0);
            InGameUI oHud = oMatch.m_oScene.GetComponentInChildren<InGameUI>();

            // Gold streak: each basket of a team after its first in a row adds a point, up to 3;
            // the rival's miss leaves the streak, its basket takes it over, its miss ends it.
            enable(oParty, ePartyModifier.GoldStreak);
            var aiPoints = new List<int>();
            for (int i = 0; i < 5; i++)
            {
                oParty.scored(oPlayer);
                aiPoints.Add(oParty.calculatePoints(2, oPlayer));
            }
            Assert.Equal(new[] { 2, 3, 4, 5, 5 }, aiPoints);
            Assert.Equal(2, oParty.calculatePoints(2, oRival));
            oParty.failed(oRival);
            Assert.Equal(5, oParty.calculatePoints(2, oPlayer));
            oParty.scored(oRival);
            oParty.scored(oRival);
            Assert.Equal(new[] { 2, 3 }, new[] { oParty.calculatePoints(2, oPlayer), oParty.calculatePoints(2, oRival) });
            oParty.failed(oRival);
            Assert.Equal(2, oParty.calculatePoints(2, oRival));

            // Hurry up: a 7 s shot clock, 3 s when the same team keeps the ball; a basket scores
            // the whole seconds left at the shot, at least 1. Switched off, the 8 s clock is back.
            enable(oParty, ePartyModifier.HurryUp);
            MatchState oState = oMatch.state;
            Assert.Equal(7f, oState.m_fMaxPossessionTime);
            oState.m_fPossessionTime = 2.5f;
            oPlayer.markShotPosition();
            Assert.Equal(4, oParty.calculatePoints(3, oPlayer));
            oState.m_fPossessionTime = 7f;
            oPlayer.markShotPosition();
            Assert.Equal(1, oParty.calculatePoints(2, oPlayer));
            oState.resetPossession(false);
            Assert.Equal(4f, oState.m_fPossessionTime);

            // Boost the shot: stars appear on the court every 1 to 2 s; each one a player reaches
            // adds a point to his team's next basket, up to 3; a level wears off each second, and
            // a basket uses the boost up.
            enable(oParty, ePartyModifier.BoostTheShot);
            Assert.Equal(8f, oState.m_fMaxPossessionTime);
            foreach (PlayerEntity o in oMatch.m_aoPlayers) o.transform.position = new Vector3(0f, 0f, 30f);
            List<GameObject> aoStars = Scene.get<List<GameObject>>(oHud, "m_aoBoost_stars");
            Assert.True(oMatch.runUntil(() => aoStars.All(o => o.activeSelf), 9f));
            foreach (GameObject o in aoStars)
            {
                oPlayer.transform.position = ((Vector2)o.transform.localPosition).toVector3xz();
                EngineLoop.Frame();
            }
            oPlayer.transform.position = new Vector3(0f, 0f, 30f);
            Assert.Equal(new[] { 5, 2 }, new[] { oParty.calculatePoints(2, oPlayer), oParty.calculatePoints(2, oRival) });
            RTLTextMeshPro oBoost = Scene.get<List<RTLTextMeshPro>>(oHud, "m_aoBoost_text")[0];
            Assert.Equal("+3", oBoost.text);
            EngineLoop.Run((int)(1.1f / EngineLoop.frameTime));
            Assert.Equal(4, oParty.calculatePoints(2, oPlayer));
            Assert.Equal("+2", oBoost.text);
            oParty.scored(oPlayer);
            EngineLoop.Frame();
            Assert.Equal(2, oParty.calculatePoints(2, oPlayer));
            Assert.False(Scene.get<List<GameObject>>(oHud, "m_aoBoost")[0].activeSelf);

            // Extra score zones: a zone with a bonus of 1 to 3 appears; a shot from inside it
            // carries the bonus, which the basket adds; from outside none.
            enable(oParty, ePartyModifier.ExtraScoreZones);
            ExtraScoreZoneUI oZone = Scene.get<List<ExtraScoreZoneUI>>(oHud, "m_aoExtraScoreZones")[0];
            Assert.True(oMatch.runUntil(() => oZone.gameObject.activeSelf, 2.6f));
            int iBonus = int.Parse(Scene.get<TMPro.TMP_Text>(oZone, "m_oBonus").text);
            Assert.InRange(iBonus, 1, 3);
            oPlayer.transform.position = ((Vector2)oZone.transform.localPosition).toVector3xz();
            oPlayer.markShotPosition();
            Assert.Equal(iBonus, oPlayer.m_iBonus);
            oPlayer.transform.position += new Vector3(0f, 0f, 20f);
            oPlayer.markShotPosition();
            Assert.Equal(0, oPlayer.m_iBonus);
            Assert.Equal("", oMatch.errors);
        }

        [Fact]
        public void BallsBlowUpRimsFoldAndTheThreePointLineChanges()
        {
            using var oMatch = new MatchScene();
            PartyManager oParty = party(oMatch, new[] { ePartyModifier.Dynamic3PointSize, ePartyModifier.FoldingRim, ePartyModifier.BoomBall, ePartyModifier.LiveBall });
            T modifier<T>() where T : PartyModifier { return oMatch.m_oScene.GetComponentInChildren<T>(true); }
            Scene.set(modifier<Dynamic3PointSize>(), "m_afTimeToChange", new Vector2(0.5f, 0.5f));
            Scene.set(modifier<FoldingRim>(), "m_vMinMaxTimeUnfolded", new Vector2(0.2f, 1.5f));
            Scene.set(modifier<BoomBall>(), "m_vMinMaxTimeStart", new Vector2(1f, 1f));
            Scene.set(modifier<BoomBall>(), "m_vMinMaxTimeExplode", new Vector2(0.5f, 0.5f));
            Scene.set(modifier<LiveBall>(), "m_vMinMaxTimeStart", new Vector2(1.5f, 1.5f));
            Scene.set(modifier<LiveBall>(), "m_vWarningTime", new Vector2(0.5f, 0.5f));
            BallEntity oBall = oMatch.m_oBall;
            foreach (GameObject o in new[] { oBall.m_oBoomBallPrepare, oBall.m_oBoomBallActivate, oBall.m_oLiveBallPrepare, oBall.m_oLiveBallActivate }) Scene.add<CountingEvent>(o);
            oMatch.start();
            Assert.True(oMatch.runUntil(() => oMatch.isIn("partyTutorial"), 10f));
            CourtManager oCourt = oMatch.m_oCourt;

            // The three-point line of each half grows or shrinks on its own clock.
            enable(oParty, ePartyModifier.Dynamic3PointSize);
            Assert.True(oMatch.runUntil(() => Enumerable.Range(0, 2).All(i => plays(oCourt.m_aoLineShrinkEvent[i]) + plays(oCourt.m_aoLineGrowEvent[i]) > 0), 0.6f));
            List<Animator> aoLines = Scene.get<List<Animator>>(oCourt, "m_ao3PointerAnimators");

            // The rims fold and open each on its own clock; a dunk into a folded rim does not count.
            enable(oParty, ePartyModifier.FoldingRim);
            Assert.True(aoLines.All(o => o.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("Normal")));
            Assert.True(oCourt.m_aoLidDeactivate.All(o => plays(o) == 1));
            Assert.True(oMatch.runUntil(() => oParty.isFolded(true) != oParty.isFolded(false), 1.6f));
            bool bRightFolded = oParty.isFolded(true);
            Assert.Equal(1, plays(oCourt.m_aoLidActivate[bRightFolded ? 1 : 0]));
            PlayerEntity oDunker = oMatch.player(0, 0);
            oDunker.transform.position = new Vector3(bRightFolded ? 12f : -12f, 0f, 0f);
            oBall.dunked(oDunker);
            Assert.False(oBall.m_bScoreIn);
            oDunker.transform.position = new Vector3(bRightFolded ? -12f : 12f, 0f, 0f);
            oBall.dunked(oDunker);
            Assert.True(oBall.m_bScoreIn);

            // In play, the boom ball turns into a bomb, then blows out of the holder's hands and
            // knocks him down; so does the live ball, after its warning.
            oMatch.tap("UISubmit");
            foreach ((ePartyModifier eModifier, GameObject oPrepare, GameObject oBlow) in new[] { (ePartyModifier.BoomBall, oBall.m_oBoomBallPrepare, oBall.m_oBoomBallActivate), (ePartyModifier.LiveBall, oBall.m_oLiveBallPrepare, oBall.m_oLiveBallActivate) })
            {
                Assert.True(oMatch.runUntil(() => oBall.PlayerOwner != null && oMatch.m_oGameplay.BallInPlay, 20f));
                enable(oParty, eModifier);
                Assert.True(oMatch.runUntil(() => plays(oPrepare) > 0, 1.5f));
                Assert.Equal(0, plays(oBlow));
                PlayerEntity oHolder = null;
                Assert.True(oMatch.runUntil(() => { if (plays(oBlow) > 0) return true; oHolder = oBall.PlayerOwner; return false; }, 1f));
                Assert.NotNull(oHolder);
                Assert.Null(oBall.PlayerOwner);
                Assert.Null(oMatch.m_oGameplay.TeamPossession);
                EngineLoop.Frame();
                Assert.True(oHolder.m_oPlayerStunned.m_oState.isActiveAndEnabled);
            }
            Assert.Equal("", oMatch.errors);
        }
    }
}
