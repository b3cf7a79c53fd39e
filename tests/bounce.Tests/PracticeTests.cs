using System;
using System.Collections.Generic;
using bounce;
using TMPro;
using UnityEngine;
using Xunit;

namespace bounce.Tests
{
    public class PracticeTests
    {
        // ================================================================ //
        // THE PRACTICE SCENE
        // ================================================================ //

        /// <summary>
        /// The match scene as the practice uses it: the game's match state plays InitializeMode and
        /// runs CheckGameplayMode, whose states update GameplayManager, PracticeManager, or, in a
        /// fake pause, only PracticeManager.updatePracticeInPause. PracticeManager holds an idle
        /// state, then the practices "rookie", "pro" and "free", each with its steps in order (see
        /// rookie() and pro()); the in-game UI has the practice's target, area and pause pop-up.
        /// The players get the prefab's pieces the match scene leaves out: the user's jumps (and
        /// his landing), his facing with the ball and his block's deflection; a dunk for the
        /// user, team-mate 1 and team 1's first player; the avatars' team control.
        /// </summary>
        sealed class Practice : IDisposable
        {
            public readonly MatchScene m_oMatch = new MatchScene();
            public readonly PracticeManager m_oManager;
            public readonly Dictionary<string, State> m_dSteps = new Dictionary<string, State>();
            public readonly PracticeProData m_oProData = new PracticeProData();
            public PracticePauseButton m_oPauseButton;
            GameObject m_oStates;
            static readonly AnimationCurve LINEAR = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

            public Practice()
            {
                // Practice's default settings play "Team 03" against "Team 22".
                BasketTeamManager oTeams = m_oMatch.m_oScene.GetComponentInChildren<BasketTeamManager>(true);
                List<BasketTeamContainer> aoTeams = Scene.get<List<BasketTeamContainer>>(oTeams, "m_aoBundledTeams");
                foreach (int i in new[] { -3, -22 })
                {
                    BasketTeamContainer o = UnityEngine.Object.Instantiate(aoTeams[0]);
                    o.m_oTeam.m_iTeamUniqueId = i;
                    aoTeams.Add(o);
                }
                // The avatar's team control, which the practice dresses in the teams' jerseys.
                foreach (PlayerEntity o in m_oMatch.m_aoPlayers) o.m_oAvatar.m_teamControls.Add("jersey");
                ui();
                foreach (int i in new[] { 0, 1, 3 }) dunk(m_oMatch.m_aoPlayers[i]);
                // The user's jumps, to block a shot or a dunk, or for a rebound: 0.6 s, highest at
                // 0.3 s; on landing he moves again.
                PlayerEntity oUser = m_oMatch.m_aoPlayers[0];
                foreach (string s in new[] { "m_oPlayerJumpBlockShot", "m_oPlayerJumpBlockDunk", "m_oPlayerRebound" })
                {
                    PlayerMechanic o = Scene.get<PlayerMechanic>(oUser, s);
                    Scene.add<TransitionOnMethod>(o.gameObject, t =>
                    {
                        t.m_oFENVERIXComponent = new FENVERIXComponentGeneric { m_oComponent = o };
                        t.m_sMethod = "isLand";
                        t.m_bResult = true;
                        t.m_oTargetState = Scene.get<PlayerMove>(oUser, "m_oPlayerMove").GetComponent<State>();
                    });
                    Scene.set(o, "m_aoAnims", new List<PlayerMechanic.AnimationData> { new PlayerMechanic.AnimationData { m_sAnimation = "jump", m_fDuration = 0.6f } });
                    Scene.set(o, "m_fDuration", 0.6f);
                    Scene.set(o, "m_fMaxHeightTime", 0.3f);
                    Scene.set(o, "m_oCurveJump", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f)));
                    Scene.set(o, "m_oCurveLateral", LINEAR);
                }
                // With the ball he faces the way he goes.
                Scene.add<OrientPlayer>(Scene.get<PlayerMoveBall>(oUser, "m_oPlayerMoveBall").gameObject);
                Scene.get<PlayerJumpBlockShot>(oUser, "m_oPlayerJumpBlockShot").m_aoBallBlock.Add(new PlayerJumpBlockShot.BallBlockData { m_iWeight = 1, m_vMinMaxAngle = new Vector2(10f, 30f) });

                m_oStates = Scene.child(m_oMatch.m_oScene, "practice");
                m_oManager = Scene.add<PracticeManager>(m_oStates);
                Transform tStart = Scene.child(m_oStates, "playerInitialPos").transform;
                tStart.position = new Vector3(-4f, 0f, 0f);
                Scene.set(m_oManager, "m_trPlayerInitialPos", tStart);
                Scene.state(m_oStates, "idle");
                var aoPractices = new List<PracticeManager.PracticeState>();
                foreach ((ePractice e, string s) in new[] { (ePractice.ROOKIE, "rookie"), (ePractice.PRO, "pro"), (ePractice.FREE, "free") })
                {
                    aoPractices.Add(new PracticeManager.PracticeState { m_ePractice = e, m_oState = Scene.state(m_oStates, s) });
                }
                Scene.set(m_oManager, "m_aoPracticeStates", aoPractices);
                rookie();
                pro();
                // The free practice shows the ball and hands it to the user.
                GameObject oFree = m_oStates.transform.Find("free").gameObject;
                Scene.add<ActivateObject>(oFree, o => o.m_oObject = m_oMatch.m_oBall.gameObject);
                Scene.add<CallSingletonMethod>(oFree, o => o.m_oSingletonCall = new FENVERIXSingletonCall { m_sSingleton = "bounce.PracticeManager", m_sMethod = "AllowShit" });

                // The match state: its own UpdateMachine gives way to the three states of
                // CheckGameplayMode.
                State oMatchState = m_oMatch.m_oMatchState;
                oMatchState.GetComponent<UpdateMachine>().enabled = false;
                State oGameplay = Scene.state(oMatchState.gameObject, "gameplay");
                Scene.add<UpdateMachine>(oGameplay.gameObject, o => o.m_oMachine = new FENVERIXComponentStateMachine { m_oComponent = m_oMatch.m_oGameplay });
                State oPractice = Scene.state(oMatchState.gameObject, "practice");
                Scene.add<UpdateMachine>(oPractice.gameObject, o => o.m_oMachine = new FENVERIXComponentStateMachine { m_oComponent = m_oManager });
                Scene.add<SetBallInPlay>(oPractice.gameObject, o => Scene.set(o, "m_bValue", true));
                State oFakePause = Scene.state(oMatchState.gameObject, "fakePause");
                Scene.add<UpdateSingletonMethod>(oFakePause.gameObject, o => o.m_oSingletonCall = new FENVERIXSingletonCall { m_sSingleton = "bounce.PracticeManager", m_sMethod = "updatePracticeInPause" });
                Scene.add<CheckGameplayMode>(oMatchState.gameObject, o =>
                {
                    Scene.set(o, "m_oStateMatch", oGameplay);
                    Scene.set(o, "m_oStatePractice", oPractice);
                    Scene.set(o, "m_oStatePracticeFakePause", oFakePause);
                });
            }

            /// <summary>A step of the practice, named, after the steps already there.</summary>
            State step(string _sPractice, string _sName, params Action<GameObject>[] _aoBehaviors)
            {
                State o = Scene.state(m_oStates.transform.Find(_sPractice).gameObject, _sName);
                m_dSteps[_sName] = o;
                foreach (Action<GameObject> oBehavior in _aoBehaviors) oBehavior(o.gameObject);
                return o;
            }

            static Action<GameObject> with<T>(params (string, object)[] _aoFields) where T : Component
            {
                return o => Scene.add<T>(o, c => { foreach ((string s, object v) in _aoFields) Scene.set(c, s, v); });
            }

            static Action<GameObject> giveBall(int _iTeam, int _iPlayer)
            {
                return with<PracticeBehaviorGiveBallTo>(("m_iTeamIndex", _iTeam), ("m_iPlayerIndex", _iPlayer));
            }

            /// <summary>Places the player at the point when the step starts, then he walks 1 along x to the point after it.</summary>
            Action<GameObject> place(int _iTeam, int _iPlayer, float _fX, string _sThen)
            {
                return o =>
                {
                    Scene.add<SetObjectAt>(o, e => { e.m_oObject = m_oMatch.m_aoPlayers[_iTeam * 3 + _iPlayer].gameObject; e.m_vPosition = new Vector3(_fX - 1f, 0f, 0f); });
                    with<PracticeBehaviorWaitPlayerMovement>(("m_iTeamIndex", _iTeam), ("m_iPlayerIndex", _iPlayer), ("m_v3PositionToReach", new Vector2(_fX, 0f)), ("m_oOnDestinationReachState", m_dSteps[_sThen]))(o);
                };
            }

            /// <summary>
            /// Move to (4, 0); team-mate 1 takes his place, the user passes to him, and controls
            /// him, to pass back; team 1's player takes his place and shoots, a fake pause waits for
            /// the jump, then the block; team 1's players pass until the user intercepts; one
            /// misses a shot, and a fake pause waits for the rebound; the user's dunk; the end.
            /// </summary>
            void rookie()
            {
                step("rookie", "move", with<PracticeMove>(("m_v2Target", new Vector2(4f, 0f))));
                State oPlaceMate = step("rookie", "placeMate");
                step("rookie", "pass", giveBall(0, 0), with<PracticePass>(("m_oPassingPlayerIndex", new Pair<int, int>(0, 0)), ("m_oRecivingPlayerIndex", new Pair<int, int>(0, 1))));
                step("rookie", "passBack", with<PracticePass>(("m_oPassingPlayerIndex", new Pair<int, int>(0, 1)), ("m_oRecivingPlayerIndex", new Pair<int, int>(0, 0))));
                place(0, 1, 8f, "pass")(oPlaceMate.gameObject);
                State oPlaceShooter = step("rookie", "placeShooter");
                step("rookie", "shoot", with<PracticeJump>(("m_fTimeToShoot", 0.5f)));
                place(1, 0, 6f, "shoot")(oPlaceShooter.gameObject);
                step("rookie", "jump", with<PracticeFakePause>(("m_fTimeToPause", 0.1f), ("m_sInputToWait", "action4"), ("m_eMachanicToChange", PracticeManager.eFakePauseToState.JUMPBLOCKSHOT)));
                State oBlock = step("rookie", "block");
                State oPlaceReceiver = step("rookie", "placeReceiver");
                with<PracticeCheckPlayerBlock>(("m_oOnPlayerBlock", oPlaceReceiver))(oBlock.gameObject);
                step("rookie", "intercept", giveBall(1, 0), with<PracticeIntercept>());
                place(1, 1, 2f, "intercept")(oPlaceReceiver.gameObject);
                PracticeShootRebound oMiss = ScriptableObject.CreateInstance<PracticeShootRebound>();
                Scene.set(oMiss, "m_oPreset", new PresetPoint.PresetValues { m_v3Target = new Vector3(3f, 3f, 0f) });
                step("rookie", "rebound", giveBall(1, 0), with<PracticeJump>(("m_fTimeToShoot", 0.2f), ("m_oShootBehaviour", oMiss)));
                step("rookie", "reboundPause", with<PracticeFakePause>(("m_fTimeToPause", 0.3f), ("m_sInputToWait", "action4"), ("m_eMachanicToChange", PracticeManager.eFakePauseToState.REBOUND), ("m_bJumpToNextOnPause", false)));
                step("rookie", "dunk", giveBall(0, 0), with<PracticeDunk>());
                step("rookie", "end");
            }

            /// <summary>
            /// Team 1's player takes his place by the left hoop and dunks, until the user has
            /// smacked three; team-mate 1 takes his place and goes to the hoop for the
            /// alley-oop, three times; the user walks back to the centre, pulled in the last of
            /// the way, to face right; the end.
            /// </summary>
            void pro()
            {
                State oPlace = step("pro", "placeDunker");
                State oSmack = step("pro", "smack", giveBall(1, 0));
                State oDunk = step("pro", "smackDunk");
                State oPlaceMate = step("pro", "placeLob");
                State oAlleyOop = step("pro", "alleyOop", giveBall(0, 0), with<PracticeAlleyOop>(("m_iTeamIndex", 0), ("m_iPlayerIndex", 1), ("m_oEndPosition", new Vector3(10f, 0f, 0f)), ("m_iDunkIndex", 0)));
                State oCheck = step("pro", "alleyOopCheck");
                State oBack = step("pro", "back", with<PracticeMove>(("m_v2Target", Vector2.zero), ("m_bLerp", true), ("m_bSetForward", true), ("m_v3Forward", Vector3.right)));
                step("pro", "proEnd");
                place(1, 0, -9.5f, "smack")(oPlace.gameObject);
                Scene.add<TransitionAutomatic>(oSmack.gameObject, o => o.m_oTargetState = oDunk);
                with<PracticeIADunk>(("m_oPracticeSmackData", m_oProData), ("m_oOnMaxDunkCompleted", oPlaceMate), ("m_bConcreteDunkIndex", true))(oDunk.gameObject);
                Scene.add<TransitionTimed>(oDunk.gameObject, o => { o.m_fTime = 2f; o.m_oTargetState = oSmack; });
                place(0, 1, 6f, "alleyOop")(oPlaceMate.gameObject);
                with<PracticeAlleyOopCheck>(("m_oPracticeProData", m_oProData), ("m_oOnComplete", oBack), ("m_oNextState", oPlaceMate))(oCheck.gameObject);
            }

            /// <summary>The practice's UI: the move target, the dunk area and the fake pause's pop-up.</summary>
            void ui()
            {
                InGameUI oUI = m_oMatch.m_oScene.GetComponentInChildren<InGameUI>(true);
                GameObject oTarget = Scene.child(oUI.gameObject, "moveTarget");
                oTarget.SetActive(false);
                Scene.set(oUI, "m_oPracticeMoveTarget", Scene.add<PracticeTarget>(oTarget, o => Scene.set(o, "m_oAnimator", Scene.add<Animator>(oTarget))));
                GameObject oArea = Scene.get<GameObject>(oUI, "m_oPracticeArea");
                oArea.AddComponent<RectTransform>();
                oArea.AddComponent<SphereCollider>();
                oArea.AddComponent<Rigidbody>();
                Scene.add<PracticeAreaCollider>(oArea, o => Scene.set(o, "m_oAnimatior", Scene.add<Animator>(oArea)));
                GameObject oPause = new GameObject("pauseButton", typeof(RectTransform));
                oPause.transform.SetParent(oUI.transform, false);
                oPause.SetActive(false);
                m_oPauseButton = Scene.add<PracticePauseButton>(oPause, o =>
                {
                    Scene.set(o, "m_oAnimator", Scene.add<Animator>(oPause));
                    Scene.set(o, "m_oText", Scene.add<TextMeshProUGUI>(Scene.child(oPause, "text")));
                });
                Scene.set(oUI, "m_oPauseButton", m_oPauseButton);
            }

            /// <summary>A dunk of the player's: jump, dunk, hang and fall, or the missed alley-oop, 0.3 s each, from 1 to 3 away from the hoop.</summary>
            static void dunk(PlayerEntity _oPlayer)
            {
                State oDunk = Scene.state(_oPlayer.m_oDunkContainer.gameObject, "dunk0");
                Scene.add<PlayerDunk>(oDunk.gameObject, o =>
                {
                    o.m_fMaxHeight = 1f;
                    o.m_fDurationJump = o.m_fDurationDunk = o.m_fDurationHang = o.m_fDurationFall = o.m_fDurationAOF = 0.3f;
                    o.m_oCurveJump = o.m_oCurveDunk = o.m_oCurveFall = o.m_oCurveFallHorizontal = o.m_oCurveAOF = o.m_oCurveHorizontalAOF = LINEAR;
                    o.m_sAnimationJump = "dunkJump";
                });
                Scene.add<PlayerDunk_Jump>(Scene.state(oDunk.gameObject, "jump").gameObject);
                Scene.add<PlayerDunk_Dunk>(Scene.state(oDunk.gameObject, "dunk").gameObject);
                Scene.add<PlayerDunk_Hang>(Scene.state(oDunk.gameObject, "hang").gameObject);
                Scene.add<PlayerDunk_Fall>(Scene.state(oDunk.gameObject, "fall").gameObject);
                Scene.add<PlayerDunk_AllieOopFail>(Scene.state(oDunk.gameObject, "alleyOopFail").gameObject);
            }

            public PlayerEntity player(int _iTeam, int _iIndex) { return m_oMatch.player(_iTeam, _iIndex); }
            public bool isIn(string _sStep) { return m_dSteps[_sStep].isActiveAndEnabled; }
            public bool runUntil(Func<bool> _bCondition, float _fSeconds = 5f) { return m_oMatch.runUntil(_bCondition, _fSeconds); }

            /// <summary>Starts the practice as its menu does: GameCommon's practice set, then the match state plays InitializeMode.</summary>
            public void start(Action<GameCommon> _oSetPractice)
            {
                _oSetPractice(m_oMatch.m_oCommon);
                m_oMatch.start();
                EngineLoop.Run(2);
            }

            /// <summary>
            /// The user's stick (the value the player's input behaviour would write), held towards
            /// the point of the court until he is within _fWithin of it.
            /// </summary>
            public bool walkTo(Vector2 _v2Target, float _fWithin = 1.4f)
            {
                PlayerEntity oPlayer = player(0, 0);
                bool bReached = runUntil(() =>
                {
                    Vector2 v2Way = _v2Target - oPlayer.posXZ();
                    float fAngle = Utils.signedAngle(Vector2.up, SceneSingleton<CameraManager>.Instance.getCamera().transform.forward.toVector2xz());
                    oPlayer.m_vMoveVector.setManually(Utils.rotateClockwise(v2Way.normalized, -fAngle));
                    return v2Way.magnitude < _fWithin;
                }, 10f);
                oPlayer.m_vMoveVector.setManually(Vector2.zero);
                return bReached;
            }

            public void Dispose()
            {
                PauseAllAnimators.CleanIgnore();
                m_oMatch.Dispose();
            }
        }

        // ================================================================ //
        // JOBS
        // ================================================================ //

        [Fact]
        public void RookiePracticeStepsAdvanceOnTheirChecksAndItsEndIsSaved()
        {
            using var oPractice = new Practice();
            MatchScene oMatch = oPractice.m_oMatch;
            oPractice.start(o => o.setPracticeRookie());
            PlayerEntity oUser = oPractice.player(0, 0);
            Assert.True(oPractice.isIn("move"));
            Assert.Equal(new Vector2(-4f, 0f), oUser.posXZ());

            // Move: the step waits until the user is within 1.5 of the target.
            Assert.True(oPractice.walkTo(new Vector2(4f, 0f), 3f));
            EngineLoop.Run(5);
            Assert.True(oPractice.isIn("move"));
            Assert.True(oPractice.walkTo(new Vector2(4f, 0f)));
            Assert.True(oPractice.runUntil(() => oPractice.isIn("placeMate"), 0.1f));

            // Pass: once the team-mate has taken his place, the user holds the ball; the step
            // ends when the team-mate has it.
            Assert.True(oPractice.runUntil(() => oPractice.isIn("pass")));
            EngineLoop.Run(5);
            Assert.Same(oUser, oMatch.m_oBall.PlayerOwner);
            Assert.True(oPractice.isIn("pass"));
            oMatch.tap("action1");
            Assert.True(oPractice.runUntil(() => oPractice.player(0, 1).isInMoveBall()));
            Assert.True(oPractice.runUntil(() => oPractice.isIn("passBack"), 0.1f));
            // The pass gave the team-mate the user's pad, for the pass back.
            Assert.True(oPractice.player(0, 1).isHuman() && !oUser.isHuman());
            oMatch.tap("action1");
            Assert.True(oPractice.runUntil(() => oPractice.isIn("placeShooter")));
            Assert.True(oUser.isHuman());

            // Shoot: team 1's player shoots half a second after taking his place; the fake pause
            // stops the game until the user jumps.
            PlayerEntity oShooter = oPractice.player(1, 0);
            Assert.True(oPractice.runUntil(() => oPractice.isIn("shoot")));
            Assert.True(oPractice.runUntil(() => oPractice.isIn("jump"), 0.6f));
            Assert.True(oPractice.runUntil(() => oPractice.m_oManager.IsInFakePause, 0.2f));
            EngineLoop.Frame();
            Vector3 vBall = oMatch.m_oBall.transform.position;
            EngineLoop.Run(10);
            Assert.Equal(vBall, oMatch.m_oBall.transform.position);
            Assert.Equal(eBallState.Shot, oMatch.m_oBall.BallState);
            Assert.True(oPractice.m_oPauseButton.gameObject.activeSelf);
            Assert.True(oPractice.isIn("block"));

            // Jump: the awaited button ends the fake pause and makes the user jump; the block
            // step ends when he blocks the shot. The stand-in's colliders touch nothing: the
            // contact with the ball is the body hit the user's colliders would report.
            oMatch.tap("action4");
            Assert.False(oPractice.m_oManager.IsInFakePause);
            State oJump = Scene.get<PlayerJumpBlockShot>(oUser, "m_oPlayerJumpBlockShot").m_oState;
            Assert.True(oPractice.runUntil(() => oJump.m_fTimer > 0.1f, 0.3f));
            Assert.True(oPractice.isIn("block"));
            oUser.bodyHit();
            Assert.True(oPractice.runUntil(() => oPractice.isIn("placeReceiver"), 0.1f));

            // Intercept: team 1's players pass to each other until the ball touches the user
            // (the hit the ball's cast would report: the stand-in's casts touch nothing).
            PlayerEntity oReceiver = oPractice.player(1, 1);
            Assert.True(oPractice.runUntil(() => oPractice.isIn("intercept")));
            Assert.True(oPractice.runUntil(() => oMatch.m_oBall.PlayerOwner == oReceiver));
            Assert.True(oPractice.runUntil(() => oMatch.m_oBall.PlayerOwner == oShooter));
            Assert.True(oPractice.runUntil(() => oMatch.m_oBall.BallState == eBallState.Pass));
            Assert.True(oPractice.isIn("intercept"));
            SignalBus.AbstractFire(new BallPlayerHitEvent());
            Assert.True(oPractice.runUntil(() => oPractice.isIn("rebound"), 0.1f));

            // Rebound: team 1's player misses on purpose; the fake pause waits for the jump:
            // neither another button nor the pause menu's lets it go.
            Assert.True(oPractice.runUntil(() => oPractice.isIn("reboundPause"), 0.3f));
            Assert.True(oPractice.runUntil(() => oPractice.m_oManager.IsInFakePause, 0.4f));
            Assert.True(oMatch.m_oBall.m_bFailing);
            oMatch.tap("action1");
            oMatch.tap("pause");
            Assert.True(oPractice.m_oManager.IsInFakePause && oPractice.isIn("reboundPause"));
            // The awaited button: the user jumps for the rebound (his jumps are counted), and
            // the step ends.
            float fJumps = oUser.getMatchStats().getStatValue(eAwardStat.JUMP);
            oMatch.tap("action4");
            Assert.True(oPractice.runUntil(() => oPractice.isIn("dunk"), 0.1f));
            Assert.Equal(fJumps + 1, oUser.getMatchStats().getStatValue(eAwardStat.JUMP));

            // Dunk: the step waits for the user to dunk, which he can from 3 of the hoop; its
            // next step is the practice's last, its end: the rookie practice is saved completed.
            Assert.True(oPractice.walkTo(new Vector2(9.6f, 0f), 0.2f));
            Assert.True(oPractice.isIn("dunk"));
            Assert.False(SaveManager.saveData.m_bPracticeCompleted);
            oMatch.tap("action3");
            Assert.True(oPractice.runUntil(() => oPractice.isIn("end"), 0.1f));
            Assert.True(oUser.isInDunk());
            SceneSingleton<SaveManager>.Instance.Load();
            Assert.True(SaveManager.saveData.m_bPracticeCompleted);
            Assert.False(SaveManager.saveData.m_bPraticeProCompleted);
            Assert.Equal("", oMatch.errors);
        }

        [Fact]
        public void ProPracticeCountsPalmedSmacksAndAlleyOopsAndItsEndIsSaved()
        {
            using var oPractice = new Practice();
            MatchScene oMatch = oPractice.m_oMatch;
            oPractice.start(o => o.setPracticePro());
            // The rookie practice was completed before; the achievement wants both.
            SaveManager.saveData.m_bPracticeCompleted = true;
            StateMachineSingleton<AchievementsManager>.Instance.m_achievements.Add(new Achievement { m_id = 1, m_achievementType = AchievementType.MADE_IT_TO_THE_LEAGUE, m_requirement = 2 });
            PlayerEntity oUser = oPractice.player(0, 0);
            PlayerEntity oDunker = oPractice.player(1, 0);
            Assert.True(oPractice.isIn("placeDunker"));

            // Smack: team 1's player dunks again every 2 s; only a palmed block of the dunk
            // counts (the body hit stands for the contact the colliders would report).
            State oJump = Scene.get<PlayerJumpBlockDunk>(oUser, "m_oPlayerJumpBlockDunk").m_oState;
            for (int i = 0; i < 4; i++)
            {
                Assert.True(oPractice.walkTo(new Vector2(-10.5f, 0f), 0.3f));
                Assert.True(oPractice.runUntil(() => oDunker.isInDunk() && oDunker.m_oCurrentDunk.m_oState.m_fTimer < 0.05f, 3f));
                oMatch.tap("action4");
                Assert.True(oPractice.runUntil(() => oJump.m_fTimer > 0.1f, 0.2f));
                if (i > 0) oMatch.tap("action3");
                oUser.bodyHit();
                EngineLoop.Run(2);
                Assert.Equal(i, oPractice.m_oProData.m_iSmackedDunks);
                Assert.True(oPractice.isIn(i < 3 ? "smackDunk" : "placeLob"));
            }
            Assert.Equal("3 / 3", Scene.get<RTLTMPro.RTLTextMeshPro>(oMatch.m_oScene.GetComponentInChildren<InGameUI>(), "m_oPracticeCounterCountsText").text);

            // Alley-oop: team-mate 1 takes his place, then goes to the hoop at the step's pace
            // of 2 to dunk; each arrival is counted, and the third goes on to the last step.
            PlayerEntity oMate = oPractice.player(0, 1);
            for (int i = 1; i <= 3; i++)
            {
                Assert.True(oPractice.runUntil(() => oPractice.isIn("alleyOop")));
                Assert.Same(oUser, oMatch.m_oBall.PlayerOwner);
                Assert.True(oPractice.runUntil(() => oMate.m_vVelocity.magnitude > 2.01f || oMate.posXZ().sqrDistance(new Vector2(10f, 0f)) < 0.1f));
                Assert.True(oMate.m_vVelocity.magnitude <= 2.01f);
                Assert.Equal(i - 1, oPractice.m_oProData.m_iAlleyOops);
                Assert.True(oPractice.runUntil(() => oPractice.m_oProData.m_iAlleyOops == i, 0.3f));
            }
            Assert.True(oPractice.isIn("back"));
            Assert.True(oMate.isInDunk());

            // The last step walks the user back to the centre: within 1.5 of it he is pulled in,
            // his stick locked, and the step ends once he is within 0.05, facing right; then the
            // pro practice is saved completed, and with it the achievement.
            Assert.False(SaveManager.saveData.m_bPraticeProCompleted);
            Assert.Empty(SaveManager.saveData.m_aiAchievementsCompleted);
            Assert.True(oPractice.walkTo(Vector2.zero));
            EngineLoop.Run(3);
            Assert.True(oPractice.isIn("back"));
            Assert.False(oUser.isMechanicAllowed(eMechanics.MOVE));
            Assert.True(oPractice.runUntil(() => oPractice.isIn("proEnd"), 2f));
            Assert.True(oUser.posXZ().magnitude < 0.05f);
            Assert.True(Vector3.Angle(Vector3.right, oUser.getForward()) < 1f);
            SceneSingleton<SaveManager>.Instance.Load();
            Assert.True(SaveManager.saveData.m_bPraticeProCompleted && SaveManager.saveData.m_bPracticeCompleted);
            Assert.Equal(new List<int> { 1 }, SaveManager.saveData.m_aiAchievementsCompleted);
            Assert.Equal("", oMatch.errors);
        }

        [Fact]
        public void FreePracticeHasNoStepsAndCompletesNothing()
        {
            using var oPractice = new Practice();
            MatchScene oMatch = oPractice.m_oMatch;
            oPractice.start(o => o.setPracticeFree());
            PlayerEntity oUser = oPractice.player(0, 0);

            // The user holds the ball, with every mechanic; the camera follows the ball, not him.
            Assert.Null(oPractice.m_oManager.getActiveChildState().getActiveChildState());
            Assert.Same(oUser, oMatch.m_oBall.PlayerOwner);
            Assert.True(oMatch.m_oBall.gameObject.activeSelf && oUser.isInMoveBall());
            Assert.IsNotType<PracticeModePositionGetter>(Scene.get<IPositionGetter>(SceneSingleton<CameraManager>.Instance.m_oGameplayCamera, "m_oActualPositionGetter"));

            // His shot scores without counting, and nothing is saved completed.
            int iScored = 0;
            using IDisposable oScored = SignalBus.Subscribe<ShootScoredEvent>(o => iScored++);
            oMatch.tap("action3");
            Assert.True(oPractice.runUntil(() => iScored == 1, 3f));
            Assert.Equal(new[] { 0, 0 }, oMatch.state.m_aiScore);
            SceneSingleton<SaveManager>.Instance.Load();
            Assert.False(SaveManager.saveData.m_bPracticeCompleted || SaveManager.saveData.m_bPraticeProCompleted);
            Assert.Equal("", oMatch.errors);
        }

        // ================================================================ //
        // RULES
        // ================================================================ //

        [Fact]
        public void OutsidePracticeTheMatchStateRunsTheMatch()
        {
            using var oPractice = new Practice();
            oPractice.start(o => o.resetPractice());
            Assert.Equal("gameplay", oPractice.m_oMatch.m_oMatchState.getActiveChildState().name);
            Assert.False(oPractice.m_oManager.isActiveAndEnabled);
            Assert.True(oPractice.m_oMatch.runUntil(() => oPractice.m_oMatch.isIn("jumpBall"), 5f));
            Assert.Equal("", oPractice.m_oMatch.errors);
        }

        [Fact]
        public void SmackStepWithNoDunkToChooseLogsItAndCountsNoBlock()
        {
            using var oPractice = new Practice();
            // The dunk is chosen from where team 1's player stands: facing away from the hoop,
            // there is none.
            Scene.set(oPractice.m_dSteps["smackDunk"].GetComponent<PracticeIADunk>(), "m_bConcreteDunkIndex", false);
            oPractice.start(o => o.setPracticePro());
            Assert.True(oPractice.runUntil(() => oPractice.isIn("smackDunk")));
            Assert.Contains("No se ha podido encontrar un dunk", oPractice.m_oMatch.errors);
            Assert.False(oPractice.player(1, 0).isInDunk());
            SignalBus.AbstractFire(new BallBlockedEvent(false, false, true, true, false, true));
            EngineLoop.Run(2);
            Assert.Equal(0, oPractice.m_oProData.m_iSmackedDunks);
            Assert.True(oPractice.isIn("smackDunk"));
        }

        [Fact]
        public void RookiePickFromTheSettingsLeavesOnCancelAndAPickGoesBackThereWithoutPractice()
        {
            using DataFolder oFolder = new DataFolder();
            try
            {
                // The boot, a first run: the rookie pick; the favourite saved meanwhile.
                Boot oBoot = new Boot();
                oBoot.start();
                oBoot.run(50);
                void tap(string _sAction) { oBoot.m_oPad.press(_sAction); oBoot.run(1); oBoot.m_oPad.release(_sAction); oBoot.run(2); }
                State state(string _sName) { return oBoot.m_oGame.transform.Find(_sName).GetComponent<State>(); }
                State oPick = state("RookiePick");
                Assert.True(oPick.isActiveAndEnabled);
                SaveManager.saveData.m_iFavoriteTeam = -1;

                // Entered from the settings, it shows them, not the welcome, and cancel goes back.
                state("Settings").changeToMe();
                oBoot.run(2);
                oPick.GetComponent<UpdateRookiePlayer>().SetComingFromSettings();
                oPick.changeToMe();
                oBoot.run(2);
                Assert.True(oBoot.m_oGame.GetComponentInChildren<UpdateRookiePlayer>().isEnabledAndRunning());
                Assert.Null(GameObject.Find("Welcome"));
                Assert.NotNull(GameObject.Find("From settings"));
                tap("UICancel");
                Assert.Equal("Settings", oBoot.activeState().name);

                // Entered again, cancel stays; a pick is saved and goes back to the settings.
                oPick.changeToMe();
                oBoot.run(2);
                tap("UICancel");
                Assert.Equal("RookiePick", oBoot.activeState().name);
                tap("UIRight");
                tap("UISubmit");
                Assert.Equal("Settings", oBoot.activeState().name);
                Assert.Equal(ePractice.NONE, SceneSingleton<GameCommon>.Instance.m_ePractice);
                SceneSingleton<SaveManager>.Instance.Load();
                Assert.Equal(-2, SaveManager.saveData.m_iFavoriteTeam);
            }
            finally
            {
                EngineLoop.Reset();
                Rewired.ReInput.reset();
                Gridly.Project.singleton = null;
                Cursor.visible = true;
            }
        }
    }
}
