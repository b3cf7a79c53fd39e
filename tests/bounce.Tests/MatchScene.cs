using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using bounce;
using UnityEngine;
using UnityEngine.UI;
using static bounce.Tests.Scene;

namespace bounce.Tests
{
    /// <summary>
    /// A match built in code as the match scene and the player prefab would hold it: the court with
    /// its hoops, the ball, the teams "team1" and "team2" with their players (each a state machine
    /// whose action states hold the Player* behaviours its fields point at), GameplayManager with
    /// its period states, the in-game screens and the managers the match code looks up. Everything
    /// is built under inactive roots; start() switches it on. The game's root machine boots as the
    /// game does (InitializeBasic), then enters its match state, which runs GameplayManager and
    /// plays InitializeMode with the settings of GameCommon.
    /// </summary>
    sealed class MatchScene : IDisposable
    {
        /// <summary>The match scene's root, and the game's root machine (GameStateManager).</summary>
        public readonly GameObject m_oScene;
        public readonly GameObject m_oGame;
        /// <summary>The game's state that runs GameplayManager (UpdateMachine) and plays InitializeMode.</summary>
        public readonly State m_oMatchState;
        public readonly GameplayManager m_oGameplay;
        public readonly GameCommon m_oCommon;
        public readonly BallEntity m_oBall;
        public readonly CourtManager m_oCourt;
        public readonly HitsManager m_oHits;
        public readonly TeamEntity[] m_aoTeams = new TeamEntity[2];
        /// <summary>The players of "team1", then those of "team2", as built.</summary>
        public readonly List<PlayerEntity> m_aoPlayers = new List<PlayerEntity>();
        /// <summary>GameplayManager's states by name: intro, startPeriod, jumpBall, ballInPlay, throwIn (with baselineThrowIn, sidelineThrowIn, shotClockViolation, scored), freeThrow, periodEnded, firstHalfEnded, secondHalfEnded, matchEnd, abandonMatch.</summary>
        public readonly Dictionary<string, State> m_dStates = new Dictionary<string, State>();
        public HalfMatchUI m_oHalfMatchUI;
        public EndMatchUI m_oEndMatchUI;
        /// <summary>The pad of player 0 (team 0's human in the default settings), attached by start().</summary>
        public Rewired.Joystick m_oPad;

        readonly DataFolder m_oFolder = new DataFolder();
        readonly TextWriter m_oOldError = Console.Error;
        readonly StringWriter m_oErrors = new StringWriter();

        /// <summary>The match settings GameCommon holds; start() gives them the teams.</summary>
        public BasketMatchSettings settings { get { return m_oCommon.m_oBasketMatchSettings; } }
        public MatchState state { get { return m_oGameplay.m_oMatchState; } }
        /// <summary>Everything logged as an error or an exception since the build.</summary>
        public string errors { get { return m_oErrors.ToString(); } }

        /// <summary>Builds the match, switched off, with _iPlayersPerTeam players a team; _iSeed seeds the engine's random numbers.</summary>
        public MatchScene(int _iPlayersPerTeam = 3, int _iSeed = 1)
        {
            Rewired.ReInput.reset();
            UnityEngine.Random.InitState(_iSeed);
            Console.SetError(m_oErrors);
            // The localization project, in English.
            Gridly.Project.singleton = ScriptableObject.CreateInstance<Gridly.Project>();
            Gridly.Project.singleton.langSupports.Add(Gridly.Project.singleton.targetLanguage = new Gridly.Internal.LangSupport { name = "enUS" });

            m_oScene = Scene.root("scene");
            m_oCommon = managers();
            m_oCourt = court();
            m_oBall = ball();
            m_oHits = hits();
            for (int i = 0; i < 2; i++) m_aoTeams[i] = team("team" + (i + 1), _iPlayersPerTeam);
            m_oGameplay = gameplay();
            ui();

            // The game's root machine, apart from the scene so that the scene's machines are not its
            // states: it reads the inputs, boots, then enters the match state.
            m_oGame = new GameObject("game");
            m_oGame.SetActive(false);
            Scene.gameStateManager(m_oGame);
            Scene.add<UpdateInputs>(m_oGame);
            State oBoot = Scene.state(m_oGame, "boot");
            Scene.add<InitializeBasic>(oBoot.gameObject);
            m_oMatchState = Scene.state(m_oGame, "match");
            Scene.add<TransitionAutomatic>(oBoot.gameObject, o => o.m_oTargetState = m_oMatchState);
            Scene.add<TransitionBetweenThemes>(m_oMatchState.gameObject, o => set(o, "m_oThemeOnEnter", eMusicThemesType.MatchTheme));
            Scene.add<UpdateMachine>(m_oMatchState.gameObject, o => o.m_oMachine = new FENVERIXComponentStateMachine { m_oComponent = m_oGameplay });
            Scene.add<InitializeMode>(m_oMatchState.gameObject);
            // A rematch restarts the match, then enters the match state again.
            State oRematch = Scene.state(m_oGame, "rematch");
            Scene.add<RestartMatch>(oRematch.gameObject);
            Scene.add<TransitionAutomatic>(oRematch.gameObject, o => o.m_oTargetState = m_oMatchState);
            Scene.add<changeState>(m_oEndMatchUI.m_oButtonRematch, o => o.m_oTargetState = oRematch);

            // Default settings: periods of 20 s, an 8 s shot clock, player 0 on team 0 and player 1
            // on team 1.
            settings.m_iPeriodLengthInSeconds = 20;
            settings.m_iMaxPossessionInSeconds = 8;
            settings.m_aoPlayerInputsForTeam0 = new[] { new BasketMatchSettings.PlayerInput { m_iPlayerId = 0 } };
            settings.m_aoPlayerInputsForTeam1 = new[] { new BasketMatchSettings.PlayerInput { m_iPlayerId = 1 } };
        }

        /// <summary>
        /// Switches the scene on, then the game: the boot state plays InitializeBasic (save,
        /// language, avatars, teams), the settings get
        /// the teams "Team 01" and "Team 02", player 0 joins with a pad, and two frames later the
        /// match state has played initializeMode: the match is in its intro.
        /// </summary>
        public void start()
        {
            m_oScene.SetActive(true);
            m_oGame.SetActive(true);
            settings.m_oTeam0 = SceneSingletonOf<BasketTeamManager>().getTeam(-1);
            settings.m_oTeam1 = SceneSingletonOf<BasketTeamManager>().getTeam(-2);
            // The menus leave player 0 joined with the pad of Rewired's first player.
            m_oPad = Rewired.ReInput.players.GetPlayer(0).controllers.attachJoystick();
            SceneSingletonOf<RewiredManager>().PlayerJoinsDebug(0);
            EngineLoop.Run(2);
        }

        /// <summary>Runs frames until the condition holds; false if it never did within the seconds.</summary>
        public bool runUntil(Func<bool> _bCondition, float _fSeconds)
        {
            for (int i = 0; i < _fSeconds / EngineLoop.frameTime; i++)
            {
                if (_bCondition()) return true;
                EngineLoop.Frame();
            }
            return _bCondition();
        }

        /// <summary>Whether GameplayManager's state of that name (see m_dStates) runs.</summary>
        public bool isIn(string _sState) { return m_dStates[_sState].isActiveAndEnabled; }

        /// <summary>Holds the pad's action for one frame, then lets it go.</summary>
        public void tap(string _sAction)
        {
            m_oPad.press(_sAction);
            EngineLoop.Frame();
            m_oPad.release(_sAction);
            EngineLoop.Frame();
        }

        /// <summary>A player by team and index in it, once initializeMode has given the teams their players.</summary>
        public PlayerEntity player(int _iTeam, int _iIndex) { return m_aoTeams[_iTeam].m_aoPlayers[_iIndex]; }

        public void Dispose()
        {
            Console.SetError(m_oOldError);
            foreach (string s in new[] { "TEAM_1_NAME", "TEAM_2_NAME", "TEAM_1_CUT_NAME", "TEAM_2_CUT_NAME" }) Localization.removeGlobaVariable(s);
            EngineLoop.Reset();
            Rewired.ReInput.reset();
            Gridly.Project.singleton = null;
            m_oFolder.Dispose();
        }

        static T SceneSingletonOf<T>() where T : MonoBehaviour { return SceneSingleton<T>.Instance; }

        // ================================================================ //
        // MANAGERS
        // ================================================================ //

        GameObject m_oManagers;

        T manager<T>(Action<T> _oSetup = null) where T : Component
        {
            return Scene.add(Scene.child(m_oManagers, typeof(T).Name), _oSetup);
        }

        GameCommon managers()
        {
            m_oManagers = Scene.child(m_oScene, "managers");
            manager<SaveManager>();
            GameCommon oCommon = manager<GameCommon>();
            manager<MenuManager>();
            manager<RewiredManager>();
            manager<AudioManager>();
            manager<CheatManager>(fill);
            manager<DebugManager>();
            manager<CombatManager>();
            manager<MenuCameraFinder>();
            manager<MenuNavigation>();
            manager<CommentatorManager>(narrator);
            manager<ThemesTransitionMixer>(o =>
            {
                // The match theme, with one clip, played on two sources.
                Type tRegister = typeof(ThemesTransitionMixer).GetNestedType("ThemeRegister", BindingFlags.NonPublic);
                object oRegister = Activator.CreateInstance(tRegister, true);
                set(oRegister, "m_aoThemes", new List<AudioClip> { new AudioClip { name = "Match theme" } });
                object oPair = Activator.CreateInstance(typeof(Pair<,>).MakeGenericType(typeof(eMusicThemesType), tRegister), eMusicThemesType.MatchTheme, oRegister);
                ((System.Collections.IList)get<object>(o, "m_oThemes")).Add(oPair);
                set(o, "m_oTargetAudioSource", new[] { Scene.add<AudioSource>(o.gameObject), Scene.add<AudioSource>(o.gameObject) });
            });
            manager<ProgressManager>(o => o.m_aoStats = Enum.GetNames(typeof(ProgressStatEnum)).Select(s => new ProgressStat { m_sStatId = s }).ToList());
            manager<AchievementsManager>();
            manager<AwardsManager>();
            manager<UnlockablesManager>();
            manager<SeasonManager>(o => set(o, "m_oTournamentFactory", ScriptableObject.CreateInstance<TournamentFactory>()));
            manager<PlayOffsManager>();
            manager<PartyManager>(o =>
            {
                fill(o);
                // The party modifiers' machine, run by its own AutoUpdateMachine; idle when no
                // modifier plays.
                GameObject oParty = Scene.child(o.gameObject, "partyMachine");
                StateMachine oMachine = Scene.add<StateMachine>(oParty);
                Scene.add<AutoUpdateMachine>(oParty, a => a.m_oTarget = new FENVERIXComponentStateMachine { m_oComponent = oMachine });
                set(o, "m_oStateIdle", Scene.state(oParty, "idle"));
            });
            manager<VFXManager>(fill);
            manager<AvatarResources>(o => set(o, "m_aAssetResources", new AvatarResource[0]));
            manager<AvatarManager>(o =>
            {
                o.m_aoBundledAvatarContainers = Enumerable.Range(1, 3).Select(i => avatar(-i)).ToList();
                set(o, "m_oSuperAvatar", Scene.add<SuperAvatar>(Scene.child(m_oManagers, "Avatar")));
            });
            manager<BasketTeamManager>(o =>
            {
                set(o, "m_aoBundledTeams", new List<BasketTeamContainer> { basketTeam(-1, "Team 01"), basketTeam(-2, "Team 02") });
                set(o, "m_aoEmptyBasketTeam", basketTeam(0, ""));
            });
            manager<AIDifficultyManager>(o =>
            {
                o.m_aoDifficultyTiers = new[] { difficulty("easy"), difficulty("hard") };
                o.m_oHumanDifficulty = difficulty("human");
                o.m_oCurrentAIDifficulty = difficulty("current");
            });
            manager<AIManager>();
            manager<CrowdManager>(o =>
            {
                fill(o);
                o.m_aoExcitementSnapshots = new[] { new UnityEngine.Audio.AudioMixerSnapshot() };
                o.m_oCrowdMixer = new UnityEngine.Audio.AudioMixer();
                o.m_oCheering = sound("Cheering");
                o.m_vExcitementVolumeRange = new Vector2(0.5f, 1f);
            });
            // The gameplay camera rig: "cameraGameplay", its shake and the 3D camera; the UI camera.
            GameObject oRig = Scene.child(m_oManagers, "cameraGameplay");
            GameObject oShake = Scene.child(oRig, "shake");
            oShake.tag = "Camera3dshake";
            GameObject oCamera = Scene.child(oShake, "camera3d");
            oCamera.tag = "Camera3d";
            Scene.add<Camera>(oCamera);
            GameObject oCameraUI = Scene.child(m_oManagers, "camera2d");
            oCameraUI.tag = "Camera2d";
            Scene.add<Camera>(oCameraUI);
            manager<CameraManager>(o => o.m_oGameplayCamera = Scene.add<GameplayCamera>(oRig, c =>
            {
                // The zones are the court's corners and the middle of its sides; each has the
                // camera point used when the ball is there, 12 up and 18 back from it.
                string[] asNames = { "TL", "TC", "TR", "BL", "BC", "BR" };
                for (int i = 0; i < asNames.Length; i++)
                {
                    Vector3 vZone = new Vector3((i % 3 - 1) * 14f, 0f, i < 3 ? 7.5f : -7.5f);
                    GameObject oZone = Scene.child(oRig, asNames[i] + "zone");
                    oZone.transform.position = vZone;
                    set(c, asNames[i] + "zone", oZone.transform);
                    GameObject oPoint = Scene.child(oRig, asNames[i] + "point");
                    oPoint.transform.position = vZone + new Vector3(0f, 12f, -18f);
                    set(c, asNames[i] + "point", Scene.add<CameraPoint>(oPoint));
                }
                fill(c);
            }));
            return oCommon;
        }

        static AvatarDataContainer avatar(int _iId)
        {
            AvatarDataContainer o = ScriptableObject.CreateInstance<AvatarDataContainer>();
            o.m_oAvatarData = new AvatarData { m_iAvatarUniqueId = _iId, m_eAvatarType = eAvatarType.BUNDLED, m_sAvatarUnlock = "", m_iNumber = -_iId, values = new ControlValue[0] };
            return o;
        }

        static BasketTeamContainer basketTeam(int _iId, string _sName)
        {
            BasketTeamContainer o = ScriptableObject.CreateInstance<BasketTeamContainer>();
            o.m_oTeam = new BasketTeam
            {
                m_iTeamUniqueId = _iId, m_sName = _sName, m_sTeam = _sName, m_sAbbreviation = _sName,
                m_aoJerseys = new List<BasketTeam.TeamJersey> { new BasketTeam.TeamJersey(new Texture2D { name = "Jersey 01" }, "Jersey 01") },
                m_oData = new BasketTeam.BasketTeamData { m_aoMembers = new[] { -1, -2, -3 }.Select(i => new BasketTeam.TeamMember { m_iAvatarUniqueId = i }).ToArray() },
            };
            o.m_oTeam.m_aoLogos.Add(new BasketTeam.TeamLogo());
            return o;
        }

        /// <summary>A difficulty with the chunk weights of the one charging bar (see hits).</summary>
        AIDifficulty difficulty(string _sName)
        {
            return Scene.add<AIDifficulty>(Scene.child(m_oManagers, "difficulty " + _sName), o =>
            {
                var oChunks = new AIDifficulty.ChargingBarChunkProbabilities();
                oChunks.m_afChunkProbabilities.Add(new AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability(1f));
                o.m_aoChargingBarChunksProbabilities.Add(oChunks);
                PartyModesDifficulty oParty = o.m_oPartyModesDifficulty;
                oParty.m_oBoomBallDifficulty = o.gameObject.AddComponent<BoomBallDifficulty>();
                oParty.m_oLiveBallDifficulty = o.gameObject.AddComponent<LiveBallDifficulty>();
                oParty.m_oElectroBallDifficulty = o.gameObject.AddComponent<ElectroBallDifficulty>();
                oParty.m_oFoldingRimDifficulty = o.gameObject.AddComponent<FoldingRimDifficulty>();
                oParty.m_oDynamic3PointDifficulty = o.gameObject.AddComponent<Dynamic3PointSizeDifficulty>();
            });
        }

        // ================================================================ //
        // COURT, BALL, SHOTS
        // ================================================================ //

        /// <summary>
        /// A 28 x 15 court centred on the origin, with the hoops 1.6 from each baseline at 3.05 high.
        /// </summary>
        CourtManager court()
        {
            GameObject oCourt = Scene.child(m_oScene, "court");
            Transform point(string _sName, float _fX, float _fY, float _fZ)
            {
                Transform t = Scene.child(oCourt, _sName).transform;
                t.position = new Vector3(_fX, _fY, _fZ);
                return t;
            }
            GameObject oVisual = Scene.child(oCourt, "visual");
            CircleCollider2D hoop(string _sName, float _fX)
            {
                GameObject o = Scene.child(oVisual, _sName);
                o.transform.position = new Vector3(_fX, 3.05f, 0f);
                return Scene.add<CircleCollider2D>(o, c => c.radius = 0.23f);
            }
            Scene.add<CourtVisual>(oVisual, o => { o.m_oHoopLeft = hoop("hoopLeft", -12.4f); o.m_oHoopRight = hoop("hoopRight", 12.4f); });
            return Scene.add<CourtManager>(oCourt, o =>
            {
                o.m_oCornerFarLeft = point("cornerFarLeft", -14f, 0f, 7.5f);
                o.m_oCornerNearLeft = point("cornerNearLeft", -14f, 0f, -7.5f);
                o.m_oCornerFarRight = point("cornerFarRight", 14f, 0f, 7.5f);
                o.m_oCornerNearRight = point("cornerNearRight", 14f, 0f, -7.5f);
                o.m_oFreeThrowLeft = point("freeThrowLeft", -8.2f, 0f, 0f);
                o.m_oFreeThrowRight = point("freeThrowRight", 8.2f, 0f, 0f);
                o.m_oBaselineThrowLeft = point("baselineThrowLeft", -14.5f, 0f, 0f);
                o.m_oBaselineThrowRight = point("baselineThrowRight", 14.5f, 0f, 0f);
                o.m_oPaintLeftTopLeft = point("paintLeftTopLeft", -14f, 0f, 2.45f);
                o.m_oPaintLeftBottomRight = point("paintLeftBottomRight", -8.2f, 0f, -2.45f);
                o.m_oPaintRightTopLeft = point("paintRightTopLeft", 8.2f, 0f, 2.45f);
                o.m_oPaintRightBottomRight = point("paintRightBottomRight", 14f, 0f, -2.45f);
                set(o, "m_oBoardLeftParent", point("boardLeft", -12.75f, 3.5f, 0f));
                set(o, "m_oBoardRightParent", point("boardRight", 12.75f, 3.5f, 0f));
                set(o, "m_oLeftSetColliders", Scene.child(oCourt, "leftColliders"));
                set(o, "m_oRightSetColliders", Scene.child(oCourt, "rightColliders"));
                // The shooting areas of each half: the three-point arc (a circle of 6.75 around the
                // hoop, cut by a box 13.4 wide), the right half facing the centre along -x.
                ShootAreasAdjustment areas(string _sName, float _fHoopX)
                {
                    GameObject oAreas = Scene.child(oCourt, _sName);
                    if (_fHoopX < 0f) oAreas.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                    Transform tArc = point(_sName + "Arc", _fHoopX, 0f, 0f);
                    return Scene.add<ShootAreasAdjustment>(oAreas, a =>
                    {
                        set(a, "m_o3PointSphere", Scene.add<SphereCollider>(tArc.gameObject, c => c.radius = 6.75f));
                        set(a, "m_o3PointBoxCollider", Scene.add<BoxCollider>(tArc.gameObject, c => c.size = new Vector3(1f, 1f, 13.4f)));
                        set(a, "m_oShootAreaLimitsRect", new Rect(0f, -7.5f, 14f, 15f));
                        set(a, "m_fAreasOffset", 0.3f);
                        set(a, "m_fMax3PointAreaDepth", 3f);
                        set(a, "m_iVerticesAroundCircleCount", 8);
                    });
                }
                set(o, "m_oLeftFieldShootAreas", areas("leftField", -12.4f));
                set(o, "m_oRightFieldShootAreas", areas("rightField", 12.4f));
                o.m_oNetLeft = point("netLeft", -12.4f, 2.7f, 0f);
                o.m_oNetRight = point("netRight", 12.4f, 2.7f, 0f);
            });
        }

        BallEntity ball()
        {
            GameObject oBall = Scene.child(m_oScene, "ball");
            BallEntity oEntity = Scene.add<BallEntity>(oBall, o =>
            {
                fill(o);
                o.m_fMass = 1f;
                o.m_fFriction = 0.05f;
                o.m_fMaxReachableHeight = 3f;
                // Shots reach the hoop one second after they leave the hands.
                o.m_oTimeToReachSuccessShot = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(30f, 1f));
                o.m_oNetMovementIntensityByVelocity = new AnimationCurve(new Keyframe(0f, 0f));
                o.m_oVelocityToNormalizedRollingDecelerationMultiplier = new AnimationCurve(new Keyframe(0f, 1f));
                set(o, "m_aoPoints", new[] { new PredictionPoint { m_fHeight = 3f, m_bGetHighestIfNotFound = true } });
                set(o, "m_aoTrails", new List<GameObject> { Scene.child(oBall, "trail") });
                o.m_aoJumpBallFill = new List<Image> { Scene.add<Image>(Scene.child(oBall, "fillLeft")), Scene.add<Image>(Scene.child(oBall, "fillRight")) };
                Scene.add<UnlockableAsset>(Scene.child(o.m_oBallsParent.gameObject, "standard"), a => a.m_sID = "");
            });
            Scene.add<UpdateBallStep>(Scene.state(oBall, "flight").gameObject);
            return oEntity;
        }

        /// <summary>
        /// One shot probability with BallGreenShoot (it always scores) and one bar for every
        /// distance: a single chunk over the whole charge.
        /// </summary>
        HitsManager hits()
        {
            return manager<HitsManager>(o =>
            {
                o.m_aoShotProbability.Add(new HitsManager.ShotProbability { m_cColor = Color.green, m_fProbability = 1f, m_fMinProbability = 100f, m_fMaxProbability = 100f, mOShootBehaviourBehaviour = ScriptableObject.CreateInstance<BallGreenShoot>() });
                var oBar = new HitsManager.ChargingBar { m_fRadius = 30f };
                oBar.m_aoChunks.Add(new HitsManager.ChargingBarChunk { m_iShotProbability = 0, m_fPercentageStart = 0f, m_fPercentageEnd = 1f });
                o.m_aoChargingBars.Add(oBar);
            });
        }

        // ================================================================ //
        // TEAMS AND PLAYERS
        // ================================================================ //

        TeamEntity team(string _sName, int _iPlayers)
        {
            GameObject oTeam = Scene.child(m_oScene, _sName);
            TeamEntity oEntity = Scene.add<TeamEntity>(oTeam, o =>
            {
                set(o, "m_oFormationGameplay", formation("gameplay"));
                set(o, "m_oFormationJumpBall", formation("jumpBall"));
                set(o, "m_oFormationBaselineThrowIn", formation("baselineThrowIn"));
            });
            for (int i = 0; i < _iPlayers; i++) m_aoPlayers.Add(player(oTeam, _sName + " player " + (i + 1)));
            return oEntity;
        }

        /// <summary>A sound unit with one clip (nothing is heard).</summary>
        static SoundUnit sound(string _sName)
        {
            SoundUnit o = ScriptableObject.CreateInstance<SoundUnit>();
            o.name = _sName;
            o.m_aoClips.Add(new AudioClip { name = _sName });
            return o;
        }

        static FormationData formation(string _sName)
        {
            FormationData o = ScriptableObject.CreateInstance<FormationData>();
            o.name = _sName;
            return o;
        }

        PlayerEntity player(GameObject _oTeam, string _sName)
        {
            GameObject oPlayer = Scene.child(_oTeam, _sName);
            PlayerEntity oEntity = Scene.add<PlayerEntity>(oPlayer);
            PlayerStats oStats = Scene.add<PlayerStats>(oPlayer);
            oEntity.m_oStats = oStats;
            oEntity.f_MaxSprintTime = 4f;
            set(oEntity, "f_RecoverFullStaminaTime", 4f);
            set(oEntity, "m_oChangeDelayed", Scene.add<ChangeStateDelayed>(oPlayer));
            oEntity.m_oUpdateAnimationVariables = Scene.add<UpdateAnimationVariables>(oPlayer);
            oEntity.m_oAIoptions = Scene.add<AIHelper>(oPlayer);
            set(oEntity, "m_oPlayerVisual", Scene.add<PlayerVisual>(oPlayer, fill));

            // The visual: the character with its animator and links, the avatar.
            GameObject oVisual = Scene.child(oPlayer, "visual");
            oEntity.m_oVisual = oVisual.transform;
            GameObject oCharacter = Scene.child(oVisual, "character");
            Animator oAnimator = Scene.add<Animator>(oCharacter);
            // The head bone, which the head indicator follows and the look-at turns.
            GameObject oHead = Scene.child(oCharacter, "DEF-spine.006");
            oHead.transform.localPosition = new Vector3(0f, 1.8f, 0f);
            Scene.add<IKLookAt>(oCharacter, o => set(o, "m_oHead", oHead.transform));
            Scene.add<PlayerVisualCharacter>(oCharacter, o =>
            {
                o.m_oAnimator = oAnimator;
                o.m_oBallLink = Scene.child(oCharacter, "ballLink").transform;
                o.m_oTrailLink = Scene.child(oCharacter, "trailLink").transform;
            });
            set(oEntity, "m_oAvatar", Scene.add<SuperAvatar>(Scene.child(oVisual, "avatar"), fill));
            set(oEntity, "m_oPlayerBallRotator", Scene.add<PlayerBallRotator>(oCharacter, fill));
            set(oEntity, "m_oPlayerRendererController", Scene.add<PlayerRendererController>(oCharacter, fill));
            set(oEntity, "m_oPlayerColliderJump", Scene.add<PlayerColliders>(Scene.child(oPlayer, "collidersJump")));
            set(oEntity, "m_oPlayerColliderIntercept", Scene.add<PlayerColliders>(Scene.child(oPlayer, "collidersIntercept")));
            set(oEntity, "m_oVisualDebugState", Scene.add<StateVisualDebug>(Scene.child(oPlayer, "visualDebug")));
            oEntity.m_oEntityUI = Scene.add<PlayerEntityUI>(Scene.child(oPlayer, "ui"), o =>
            {
                fill(o);
                set(o, "m_aoColors", new List<Color> { Color.red, Color.blue, Color.green, Color.yellow, Color.white });
            });
            oEntity.m_oEntityUI.m_oStaminaBarUI = Scene.add<StaminaBarUI>(Scene.child(oEntity.m_oEntityUI.gameObject, "stamina"), fill);
            // The jump ball's winner passes through the pass events.
            GameObject oPassEvents = Scene.child(oPlayer, "passEvents");
            Scene.add<ExecutePass>(oPassEvents);
            set(oEntity, "m_oPassEvents", oPassEvents);
            fill(oEntity, "m_oParentBackup");

            // The action states: every action of the player is a child of "actions"; the first,
            // game stopped, is the one entered when the player's machine starts.
            State oActions = Scene.state(oPlayer, "actions");
            set(oEntity, "m_oActions", oActions);
            set(oEntity, "m_oGameStopped", Scene.state(oActions.gameObject, "gameStopped"));
            State oIdle = Scene.state(oActions.gameObject, "idle");
            Scene.add<PlayerIdleBehavior>(oIdle.gameObject);
            oEntity.m_oPlayerIdle = oIdle;
            set(oEntity, "m_oPlayerThrowIn", Scene.state(oActions.gameObject, "throwIn"));
            action<PlayerMove>(oEntity, oActions, "m_oPlayerMove");
            action<PlayerMoveBall>(oEntity, oActions, "m_oPlayerMoveBall");
            action<PlayerMoveBallAI>(oEntity, oActions, "m_oPlayerMoveBallAI");
            action<PlayerJumpBall>(oEntity, oActions, "m_oPlayerJumpBall", o => set(o, "m_aoAnims", new List<PlayerMechanic.AnimationData> { anim("jumpBallLeft"), anim("jumpBallRight") }));
            action<PlayerReceiving>(oEntity, oActions, "m_oPlayerReceiving", receiving);
            action<PlayerReceiving>(oEntity, oActions, "m_oPlayerReceivingFalling", receiving);
            action<PlayerReceiving>(oEntity, oActions, "m_oPlayerReceivingFallingRebound", receiving);
            action<PlayerPass>(oEntity, oActions, "m_oPlayerPass", o => { set(o, "m_fDuration", 0.5f); set(o, "m_fPassTime", 0.2f); });
            action<PlayerShoot>(oEntity, oActions, "m_oPlayerShoot", shoot);
            State oDunk = Scene.state(oActions.gameObject, "dunk");
            Scene.add<DunkContainer>(oDunk.gameObject);
            oEntity.m_oDunkContainer = oDunk.GetComponent<DunkContainer>();
            set(oEntity, "m_oPlayerDunk", oDunk);
            action<PlayerSteal>(oEntity, oActions, "m_oPlayerSteal", o => animatorPlay(o, "m_oAnimTakeBall"));
            action<PlayerIntercept>(oEntity, oActions, "m_oPlayerIntercept");
            action<PlayerRebound>(oEntity, oActions, "m_oPlayerRebound", o =>
            {
                subStates(o, "m_oStateJumpWithoutBall", "m_oStateTakeBall", "m_oStateFallWithoutBall");
                animatorPlay(o, "m_oPass");
                set(o, "m_oOrientToTargetComponent", Scene.add<OrientToTarget>(o.gameObject));
            });
            action<PlayerJumpBlockShot>(oEntity, oActions, "m_oPlayerJumpBlockShot", o => subStates(o, "m_oStateReceive", "m_oStatePalm"));
            action<PlayerJumpBlockDunk>(oEntity, oActions, "m_oPlayerJumpBlockDunk", o => subStates(o, "m_oStateReceive", "m_oStatePalm"));
            action<PlayerStunned>(oEntity, oActions, "m_oPlayerStunned", o => animatorPlay(o, "m_oAnimator"));
            action<PlayerFollowFormation>(oEntity, oActions, "m_oPlayerFollowFormation");
            action<ReceivingThrowInBehaviour>(oEntity, oActions, "m_oPlayerThrowInReceiving");
            action<DefendingThrowInBehaviour>(oEntity, oActions, "m_oPlayerThrowInDefending");
            action<ThrowInPassingBehaviour>(oEntity, oActions, "m_oPlayerThrowInPassing", o => { set(o, "m_fMaxStateTime", 1f); set(o, "m_fMinTargetLockTime", 0.3f); });
            PlayerLoseMarkerWithoutBallBehaviour oLoseMarker = action<PlayerLoseMarkerWithoutBallBehaviour>(oEntity, oActions, "m_oPlayerLoseMarkerWithoutBallBehaviour");
            action<PlayerGoTo>(oEntity, oActions, "m_oPlayerGoTo", goTo);
            action<PlayerGoToBall>(oEntity, oActions, "m_oPlayerGoToBall");
            action<PlayerGoToJumpBlock>(oEntity, oActions, "m_oPlayerGoToJumpBlockShot");
            PlayerCover oCover = action<PlayerCover>(oEntity, oActions, "m_oAICover");
            State oRush = Scene.state(oCover.gameObject, "rushToSteal");
            set(oCover, "m_oAIRushToSteal", oRush);
            set(oCover, "m_oRushToSteal", Scene.add<PlayerRushToSteal>(oRush.gameObject, o => set(o, "m_oAICover", oCover.GetComponent<State>())));
            action<PlayerLosingMarker>(oEntity, oActions, "m_oPlayerLosingMarker");
            // Having lost his marker, the player waits for the pass back in formation.
            set(oLoseMarker, "m_oToWaitForPassTransition", Scene.add<TransitionTimed>(oLoseMarker.gameObject, o => o.m_oTargetState = get<PlayerFollowFormation>(oEntity, "m_oPlayerFollowFormation").GetComponent<State>()));
            return oEntity;
        }

        /// <summary>An action state named after the field, holding the behaviour the field points at.</summary>
        static T action<T>(PlayerEntity _oPlayer, State _oActions, string _sField, Action<T> _oSetup = null) where T : Behavior
        {
            State oState = Scene.state(_oActions.gameObject, _sField.Substring(3));
            T oBehavior = Scene.add(oState.gameObject, _oSetup);
            set(_oPlayer, _sField, oBehavior);
            return oBehavior;
        }

        /// <summary>Plain child states of the behaviour's state, which the mechanic switches to (named after the fields).</summary>
        static void subStates(Behavior _o, params string[] _asFields)
        {
            foreach (string s in _asFields) set(_o, s, Scene.state(_o.gameObject, s.Substring(3)));
        }

        /// <summary>An animation the mechanic plays: a PlayerAnimatorPlay event on its own object, played only when asked.</summary>
        static void animatorPlay(Behavior _o, string _sField)
        {
            set(_o, _sField, Scene.add<PlayerAnimatorPlay>(Scene.child(_o.gameObject, _sField.Substring(3)), e => e.m_bStartOrEnd = false));
        }

        static PlayerMechanic.AnimationData anim(string _sName, float _fDuration = 0.3f)
        {
            return new PlayerMechanic.AnimationData { m_sAnimation = _sName, m_fDuration = _fDuration, m_aoEvents = new List<PlayerMechanic.EventData>(), m_sBone = "" };
        }

        static void receiving(PlayerReceiving _o)
        {
            set(_o, "m_aoAnims", new List<PlayerMechanic.AnimationData> { anim("receive") });
            set(_o, "m_oOrientPlayer", Scene.add<OrientPlayer>(_o.gameObject));
        }

        static void goTo(PlayerGoTo _o)
        {
            set(_o, "m_oOrientToTarget", Scene.add<OrientToTarget>(_o.gameObject));
        }

        /// <summary>
        /// The shot: its animation, the ExecuteShot event on its own object (played after the
        /// animation's time to shoot) and the pass and land events.
        /// </summary>
        static void shoot(PlayerShoot _o)
        {
            set(_o, "m_aoAnims", new List<PlayerShoot.ShotAnim> { new PlayerShoot.ShotAnim { m_sAnim = "shoot", m_sAnimShoot = "shoot", m_vAngle = new Vector2(-180f, 180f), m_fTimeToShoot = 0.1f } });
            set(_o, "m_vMinMaxPassTime", new Vector2(0.05f, 0.2f));
            set(_o, "m_fMaximumJumpDuration", 0.5f);
            set(_o, "m_oOrientToTarget", Scene.add<OrientToTarget>(_o.gameObject));
            set(_o, "m_oShot", Scene.add<ExecuteShot>(Scene.child(_o.gameObject, "shot"), e => e.m_bStartOrEnd = false));
            animatorPlay(_o, "m_oPlayAnim");
            animatorPlay(_o, "m_oPass");
            set(_o, "m_oLandEvents", Scene.child(_o.gameObject, "land"));
        }

        // ================================================================ //
        // GAMEPLAY MANAGER AND ITS STATES
        // ================================================================ //

        State matchState(GameObject _oParent, string _sName)
        {
            State o = Scene.state(_oParent, _sName);
            m_dStates[_sName] = o;
            return o;
        }

        static void ballInPlay(State _oState, bool _bValue)
        {
            Scene.add<SetBallInPlay>(_oState.gameObject, o => set(o, "m_bValue", _bValue));
        }

        /// <summary>
        /// The period states: the intro walks the players on for 3 s; the period start prepares
        /// the period and starts it: a jump ball (thrown 2 s later), or in periods 1 to 3 a
        /// throw-in; the throw-ins (baseline, sideline, after a shot-clock violation, after a
        /// score) hand the ball in, a human thrower passing after 3 s; then the ball is in play
        /// until a score, a throw-in or the end of the period; the interval states go to the next
        /// period after 3 s; the match end shows EndMatchUI. The clocks run only in ballInPlay.
        /// </summary>
        GameplayManager gameplay()
        {
            GameObject oGameplay = Scene.child(m_oScene, "gameplay");
            GameplayManager oManager = Scene.add<GameplayManager>(oGameplay, o =>
            {
                o.m_oPeriodOver = sound("PeriodOver");
                o.m_oEndGame = sound("EndGame");
                o.m_oShotClockEnd = sound("ShotClockEnd");
                o.m_oShotClockTicTac = sound("ShotClockTicTac");
            });

            State oIntro = matchState(oGameplay, "intro");
            Scene.add<UpdateIntro>(oIntro.gameObject);
            ballInPlay(oIntro, false);
            State oStartPeriod = matchState(oGameplay, "startPeriod");
            ballInPlay(oStartPeriod, false);
            Scene.add<PreparePeriod>(oStartPeriod.gameObject);
            Scene.add<UpdatePartyMode>(oStartPeriod.gameObject);
            Scene.add<StartPeriod>(oIntro.gameObject, o => o.m_bStartOrEnd = false);
            Scene.add<TransitionTimed>(oIntro.gameObject, o => { o.m_fTime = 3f; o.m_oTargetState = oStartPeriod; });

            State oJumpBall = matchState(oGameplay, "jumpBall");
            ballInPlay(oJumpBall, false);
            UpdateJumpBall oUpdateJumpBall = Scene.add<UpdateJumpBall>(oJumpBall.gameObject, o => { o.m_fWaitTimeHumanTeam = 2f; set(o, "m_asAnim", new List<string> { "jumpBallLeft", "jumpBallRight" }); });

            State oBallInPlay = matchState(oGameplay, "ballInPlay");
            ballInPlay(oBallInPlay, true);

            State oThrowIn = matchState(oGameplay, "throwIn");
            ballInPlay(oThrowIn, false);
            UpdateThrowIn oUpdateThrowIn = Scene.add<UpdateThrowIn>(oThrowIn.gameObject, o => o.m_fWaitTimeHumanTeam = 3f);
            Scene.add<TransitionOnBehaviorEnds>(oThrowIn.gameObject, o => { o.m_oBehavior = oUpdateThrowIn; o.m_oTargetState = oBallInPlay; });
            State oBaseline = matchState(oThrowIn.gameObject, "baselineThrowIn");
            State oSideline = matchState(oThrowIn.gameObject, "sidelineThrowIn");
            State oShotClock = matchState(oThrowIn.gameObject, "shotClockViolation");
            Scene.add<UpdateShotClockViolation>(oShotClock.gameObject);
            State oScored = matchState(oThrowIn.gameObject, "scored");
            State oFreeThrow = matchState(oGameplay, "freeThrow");

            State interval(string _sName)
            {
                State o = matchState(oGameplay, _sName);
                ballInPlay(o, false);
                Scene.add<GoToNextMatchPeriod>(o.gameObject, e => e.m_fTime = 3f);
                return o;
            }
            State oPeriodEnded = interval("periodEnded");
            State oFirstHalfEnded = interval("firstHalfEnded");
            State oSecondHalfEnded = interval("secondHalfEnded");
            State oMatchEnd = matchState(oGameplay, "matchEnd");
            ballInPlay(oMatchEnd, false);
            State oAbandon = matchState(oGameplay, "abandonMatch");

            oManager.m_oIntro = oIntro;
            oManager.m_oStartPeriod = oStartPeriod;
            oManager.m_oJumpBall = oJumpBall;
            oManager.m_oBallInPlay = oBallInPlay;
            oManager.m_oThrowIn = oThrowIn;
            oManager.m_oBaselineThrowIn = oBaseline;
            oManager.m_oSidelineThrowIn = oSideline;
            oManager.m_oShotClockViolation = oShotClock;
            oManager.m_oScored = oScored;
            oManager.m_oFreeThrow = oFreeThrow;
            oManager.m_oPeriodEnded = oPeriodEnded;
            oManager.m_oFirstHalfEnded = oFirstHalfEnded;
            oManager.m_oSecondHalfEnded = oSecondHalfEnded;
            oManager.m_oMatchEnd = oMatchEnd;
            oManager.m_oAbandonMatch = oAbandon;
            oManager.m_oUpdateKickOff = oUpdateJumpBall;
            oManager.m_oUpdateThrowIn = oUpdateThrowIn;
            fill(oManager);
            return oManager;
        }

        // ================================================================ //
        // SCREENS
        // ================================================================ //

        /// <summary>
        /// The in-game HUD, the half-time board shown in the first half's interval and EndMatchUI,
        /// shown in the second half's interval and at the end.
        /// </summary>
        void ui()
        {
            GameObject oUI = Scene.child(m_oScene, "ui");
            Scene.add<GameplayMessages>(Scene.child(oUI, "messages"), fill);
            Scene.add<InGameUI>(oUI, o =>
            {
                fill(o);
                set(o, "m_aoOffscreenInputs", Enumerable.Range(0, 5).Select(i => Scene.child(o.m_oCanvas.gameObject, "input " + i)).ToArray());
                GameObject oTemplate = new GameObject("chargeBar", typeof(RectTransform));
                oTemplate.transform.SetParent(oUI.transform, false);
                Scene.add<ChargeBarUI>(oTemplate, fill);
                set(o, "m_oChargeBarUITemplate", oTemplate);
                o.m_oHalfMatch_Camera.SetActive(false);
                o.m_oVictoryCamera.SetActive(false);
                o.m_oHalfMatch_Mascot1 = Scene.add<SuperAvatar>(Scene.child(oUI, "mascot"));
                Scene.add<Animator>(Scene.child(o.m_oHalfMatch_Mascot1.gameObject, "model"));
                GameObject oShadow = get<Transform>(o, "m_oFakeShadow").gameObject;
                Scene.add<SpriteRenderer>(oShadow);
                Scene.add<ShadowBallController>(oShadow);
            });

            GameObject oHalf = Scene.child(oUI, "halfMatch");
            oHalf.SetActive(false);
            m_oHalfMatchUI = Scene.add<HalfMatchUI>(oHalf, fill);
            Scene.add<ActivateObject>(m_dStates["firstHalfEnded"].gameObject, o => o.m_oObject = oHalf);
            Scene.add<ActivateObject>(m_dStates["firstHalfEnded"].gameObject, o => { o.m_oObject = oHalf; o.m_bActive = false; o.m_bStartOrEnd = false; });

            GameObject oEnd = Scene.child(oUI, "endMatch");
            oEnd.SetActive(false);
            m_oEndMatchUI = Scene.add<EndMatchUI>(oEnd, fill);
            foreach (string s in new[] { "secondHalfEnded", "matchEnd" })
            {
                Scene.add<ActivateObject>(m_dStates[s].gameObject, o => o.m_oObject = oEnd);
                Scene.add<ActivateObject>(m_dStates[s].gameObject, o => { o.m_oObject = oEnd; o.m_bActive = false; o.m_bStartOrEnd = false; });
            }
        }
    }
}
