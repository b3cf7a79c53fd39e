/*
 * Integration tests that build a small menu scene in code, drive it with Rewired virtual joysticks
 * one engine frame at a time, and check UI objects, save data, events and the game state machine.
 * Each test builds a root, adds the menu singletons with menuScene, activates the root, lets
 * player 0 join, and then sends actions through press. The tests share static state
 * (SceneSingleton and StateMachineSingleton instances, SaveManager.saveData, Rewired players), so
 * the constructor resets Rewired and Dispose reloads the scene that was active when the test
 * instance was made. Components are configured before the root is activated, and save data is
 * loaded before it is read.
 */
using System;
using System.Collections.Generic;
using bounce;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static bounce.Tests.Scene;

namespace bounce.Tests
{
    public class MenuTests : IDisposable
    {
        private readonly DataFolder m_oFolder = new DataFolder();
        /// <summary>
        /// Field initializers run before the constructor, so this records the scene that was active
        /// before the test loads any other scene; Dispose reloads it.
        /// </summary>
        private readonly string m_sOldScene = SceneManager.GetActiveScene().name;

        public MenuTests()
        {
            // xUnit creates a new instance for each fact, so Rewired is reset before every test
            // and joysticks attached by earlier tests are cleared.
            ReInput.reset();
        }

        public void Dispose()
        {
            // The scene is reloaded before the data folder is disposed.
            SceneManager.LoadScene(m_sOldScene);
            m_oFolder.Dispose();
        }

        // ================================================================ //
        // SCENE
        // ================================================================ //

        private static T add<T>(GameObject _oParent, string _sName, Action<T> _oSetup = null) where T : Component
        {
            // Each helper component gets its own named child of the parent, and the optional setup
            // callback is passed on to Scene.add.
            return Scene.add(Scene.child(_oParent, _sName), _oSetup);
        }

        /// <summary>The menu scene's singletons (input, events, button bar, audio, match settings, save) and the pad of Rewired player 0.</summary>
        private static Joystick menuScene(GameObject _oRoot)
        {
            add<RewiredManager>(_oRoot, "RewiredManager");
            // The search includes inactive children, so a root that already has an EventManager
            // from a helper called earlier keeps a single one.
            if (_oRoot.GetComponentInChildren<EventManager>(true) == null) add<EventManager>(_oRoot, "EventManager");
            add<MenuNavigation>(_oRoot, "MenuNavigation");
            add<AudioManager>(_oRoot, "AudioManager");
            add<GameCommon>(_oRoot, "GameCommon");
            add<SaveManager>(_oRoot, "SaveManager");
            // The returned pad belongs to Rewired player 0, and the tests press its actions; a
            // second player's pad is attached separately where a test needs one.
            return ReInput.players.GetPlayer(0).controllers.attachJoystick();
        }

        /// <summary>The bundled teams "Team 01".. with ids -1.., loaded as InitializeBasic loads them.</summary>
        private static void teams(GameObject _oRoot, int _iCount)
        {
            // Team i gets the id -i and the name "Team " plus i padded to two digits, so team 2 is
            // "Team 02" with id -2, which is the id the options test stores as the favorite team.
            add<BasketTeamManager>(_oRoot, "BasketTeamManager", o =>
            {
                var aoTeams = new List<BasketTeamContainer>();
                for (int i = 1; i <= _iCount; i++)
                {
                    BasketTeamContainer oContainer = ScriptableObject.CreateInstance<BasketTeamContainer>();
                    string sName = "Team " + i.ToString("00");
                    oContainer.m_oTeam = new BasketTeam { m_iTeamUniqueId = -i, m_sName = sName, m_sTeam = sName, m_oData = new BasketTeam.BasketTeamData { m_aoMembers = new BasketTeam.TeamMember[0] } };
                    oContainer.m_oTeam.m_aoLogos.Add(new BasketTeam.TeamLogo());
                    aoTeams.Add(oContainer);
                }
                set(o, "m_aoBundledTeams", aoTeams);
            }).load();
        }

        /// <summary>Holds the action for one frame, then lets it go for one.</summary>
        private static void press(Joystick _oPad, string _sAction)
        {
            // Releasing the action for a frame between calls lets consecutive presses of the same
            // action, such as repeated UISubmit, each register as a separate press.
            _oPad.press(_sAction);
            EngineLoop.Run(1);
            _oPad.release(_sAction);
            EngineLoop.Run(1);
        }

        private static MenuScreenState screenState(GameObject _oRoot, string _sName)
        {
            // The screen object sits outside the root and starts inactive, so whether it is active
            // shows which MenuScreenState currently owns the screen.
            GameObject oScreen = new GameObject(_sName + " screen");
            oScreen.SetActive(false);
            return add<MenuScreenState>(_oRoot, _sName, o => o.m_screen = oScreen);
        }

        private static CustomSlider slider(GameObject _oParent, string _sName, float _fMax)
        {
            // With whole numbers, a maximum of 1 gives a two-position slider (0 or 1), which the
            // vibration option uses; a maximum of 10 gives the volume steps.
            return add<CustomSlider>(_oParent, _sName, o => { o.wholeNumbers = true; o.maxValue = _fMax; });
        }

        /// <summary>A team tile as the grid's prefab holds it.</summary>
        private static SelectTeamElement teamElement(GameObject _oParent, string _sName)
        {
            GameObject oTile = Scene.child(_oParent, _sName);
            // The RectTransform is added before SelectTeamElement, so the tile is already a UI
            // transform when the component's setup runs.
            oTile.AddComponent<RectTransform>();
            return Scene.add<SelectTeamElement>(oTile, o =>
            {
                // Each image field gets its own child named after the field.
                foreach (string s in new[] { "m_oBG", "m_oTeamLogo", "m_oMascotIcon", "m_oControllerIcon", "m_oSelectedFrameIcon" }) set(o, s, add<Image>(o.gameObject, s));
                set(o, "m_oTeamName", add<RTLTMPro.RTLTextMeshPro>(o.gameObject, "name"));
                set(o, "m_oSelectedPanel", Scene.child(o.gameObject, "selected"));
                set(o, "m_oGoldenFrame", Scene.child(o.gameObject, "golden"));
            });
        }

        // ================================================================ //
        // OPTIONS
        // ================================================================ //

        [Fact]
        public void OptionsShowTheSavedValuesAndAVibrationChangeIsAppliedAndSaved()
        {
            GameObject oRoot = Scene.root("menu");
            Scene.gameStateManager(oRoot);
            Joystick oPad = menuScene(oRoot);
            // Three teams are enough for the favorite team id -2 to resolve to "Team 02".
            teams(oRoot, 3);
            add<EventSystem>(oRoot, "EventSystem");
            add<SliderNavigation>(oRoot, "SliderNavigation");
            State oMain = Scene.state(oRoot, "main");
            State oOptionsState = Scene.state(oRoot, "options");
            GameObject oPanel = oOptionsState.gameObject;
            TMP_Text oTeamName = null;
            CustomSlider oMusic = null, oVibration = null;
            OptionsBehavior oOptions = Scene.add<OptionsBehavior>(oPanel, o =>
            {
                set(o, "m_musicSlider", oMusic = slider(oPanel, "music", 10));
                set(o, "m_soundSlider", slider(oPanel, "sound", 10));
                set(o, "m_commentatorSlider", slider(oPanel, "commentator", 10));
                set(o, "m_oVibration", oVibration = slider(oPanel, "vibration", 1));
                // Each remaining option field gets a slider with a maximum of 3 that is named
                // after the field.
                foreach (string s in new[] { "m_oCommentatorOnOff", "m_oControllerSpeaker", "m_oColorBlind", "m_oAccessiblityBar", "m_resolutions", "m_fullscreen", "m_qualityLevel", "m_oFPS", "m_oVSync" }) set(o, s, slider(oPanel, s, 3));
                set(o, "m_oFavoriteTeamName", oTeamName = add<TextMeshProUGUI>(oPanel, "team"));
                set(o, "m_oFavoriteTeamNameSelected", add<TextMeshProUGUI>(oPanel, "team selected"));
                set(o, "m_oMainState", oMain);
            });
            // The listener is connected here, so the UILeft move on the vibration slider below
            // reaches onVibrationChanged.
            oVibration.onValueChanged.AddListener(_ => oOptions.onVibrationChanged());
            // The root is activated only after every reference has been set, so the components
            // start up with their fields filled.
            oRoot.SetActive(true);
            RewiredManager oInput = SceneSingleton<RewiredManager>.Instance;
            // Player 0 must join before the pad's presses move the menu.
            oInput.PlayerJoinsDebug(0);

            // A previous run saved these.
            SaveManager oSaves = SceneSingleton<SaveManager>.Instance;
            // Loading, changing, saving and loading again makes the options screen read values
            // written by save, as if a previous run had stored them.
            oSaves.Load();
            SaveManager.saveData.m_iFavoriteTeam = -2;
            SaveManager.saveData.setMusicVolume(0.7f);
            SaveManager.save();
            oSaves.Load();

            oOptionsState.changeToMe();
            // One frame lets the options screen fill itself from the save: music 0.7 shows as 7 on
            // the 0..10 slider, and the favorite id -2 shows as "Team 02".
            EngineLoop.Run(1);
            Assert.Equal("Team 02", oTeamName.text);
            Assert.Equal(7f, oMusic.value);
            Assert.Equal(1f, oVibration.value);
            // With vibration enabled (slider at 1), a SOFT vibration sets the pad's level to 0.25.
            oInput.vibrate(0, eVibrate.SOFT);
            Assert.Equal(0.25f, oPad.vibrationLevel);

            oVibration.Select();
            // The selected vibration slider moves from 1 to 0. A STRONG vibration afterwards
            // leaves the pad at the earlier 0.25.
            press(oPad, "UILeft");
            Assert.Equal(0f, oVibration.value);
            oInput.vibrate(0, eVibrate.STRONG);
            Assert.Equal(0.25f, oPad.vibrationLevel);

            // Back saves and returns to the main screen.
            press(oPad, "UICancel");
            // UICancel leaves options for main, and reloading the save shows that the vibration
            // change was written while music stayed at 0.7.
            Assert.Same(oMain, StateMachineSingleton<GameStateManager>.Instance.getActiveChildState());
            oSaves.Load();
            Assert.False(SaveManager.saveData.m_bVibrationEnabled);
            Assert.Equal(0.7f, SaveManager.saveData.m_fVolumeMusic);
        }

        // ================================================================ //
        // QUICK MATCH
        // ================================================================ //

        /// <summary>The quick-match team grid of 32 teams in rows of 8, built inactive.</summary>
        private static TeamSelectUI_QuickMatch teamSelect(GameObject _oRoot, out GameObject _oScreen)
        {
            // The 32 teams fill four rows of the 8-column grid.
            teams(_oRoot, 32);
            GameObject oPrefabs = Scene.child(_oRoot, "prefabs");
            // The prefab holder is inactive, so the template tile that createElements copies never
            // shows by itself.
            oPrefabs.SetActive(false);
            SelectTeamElement oTemplate = teamElement(oPrefabs, "team");
            GameObject oScreen = _oScreen = new GameObject("team select");
            oScreen.SetActive(false);
            return Scene.add<TeamSelectUI_QuickMatch>(oScreen, o =>
            {
                set(o, "m_oGrid", add<GridLayoutGroup>(oScreen, "grid", g => g.constraintCount = 8).transform);
                set(o, "m_oTeamElement", oTemplate);
                set(o, "m_oRandomElement", teamElement(oScreen, "random"));
                set(o, "m_oLeftTeamLogo", add<Image>(oScreen, "left logo"));
                set(o, "m_oRightTeamLogo", add<Image>(oScreen, "right logo"));
            });
        }

        [Fact]
        public void QuickMatchTeamSelectMovesPicksOneTeamPerSideAndSendsSelectSide()
        {
            GameObject oRoot = Scene.root("menu");
            Joystick oPad = menuScene(oRoot);
            teamSelect(oRoot, out GameObject oScreen);
            oRoot.SetActive(true);
            SceneSingleton<RewiredManager>.Instance.PlayerJoinsDebug(0);
            int iSelectSide = 0;
            SceneSingleton<EventManager>.Instance.StartListening("SelectSide", () => iSelectSide++);

            // The screen starts only after player 0 has joined, and one frame lets it build its
            // tiles.
            oScreen.SetActive(true);
            EngineLoop.Run(1);
            // Right moves off the first tile. The two submits fill both sides (Team 02 and Team
            // 03, as asserted below) without sending SelectSide yet.
            press(oPad, "UIRight");
            press(oPad, "UISubmit");
            press(oPad, "UISubmit");
            Assert.Equal(0, iSelectSide);

            // Both picked: a further submit goes on to the sides.
            press(oPad, "UISubmit");
            // The picked teams end up in the match settings held by the GameCommon singleton.
            BasketMatchSettings oSettings = SceneSingleton<GameCommon>.Instance.getMatchSettings();
            Assert.Equal("Team 02", oSettings.m_oTeam0.m_sName);
            Assert.Equal("Team 03", oSettings.m_oTeam1.m_sName);
            Assert.Equal(1, iSelectSide);
        }

        [Fact]
        public void QuickMatchCancelUndoesThePickThenLeaves()
        {
            GameObject oRoot = Scene.root("menu");
            Joystick oPad = menuScene(oRoot);
            TeamSelectUI_QuickMatch oSelect = teamSelect(oRoot, out GameObject oScreen);
            oRoot.SetActive(true);
            SceneSingleton<RewiredManager>.Instance.PlayerJoinsDebug(0);
            int iBack = 0;
            SceneSingleton<EventManager>.Instance.StartListening("Back", () => iBack++);
            oScreen.SetActive(true);
            EngineLoop.Run(1);

            // With nothing picked, the first submit picks the team under the cursor for the left
            // side.
            press(oPad, "UISubmit");
            SelectTeamElement oFirst = oSelect.getLeftTeam();
            Assert.True(oFirst.m_bSelected);
            // The first cancel only undoes the pick. The second cancel, with nothing picked, sends
            // Back.
            press(oPad, "UICancel");
            Assert.False(oFirst.m_bSelected);
            Assert.Equal(0, iBack);
            press(oPad, "UICancel");
            Assert.Equal(1, iBack);
        }

        [Fact]
        public void PickTeamAssignsTheControllersToSidesAndSendsAccept()
        {
            GameObject oRoot = Scene.root("menu");
            Scene.gameStateManager(oRoot);
            // UpdateInputs is placed on the "pick team" state.
            Scene.add<UpdateInputs>(Scene.state(oRoot, "pick team").gameObject);
            Joystick oPadA = menuScene(oRoot);
            // Player 1's pad is attached but has not joined, so its first submit below is what
            // makes it join.
            Joystick oPadB = ReInput.players.GetPlayer(1).controllers.attachJoystick();
            add<PlayOffsManager>(oRoot, "PlayOffsManager");
            add<SeasonManager>(oRoot, "SeasonManager", o => set(o, "m_oTournamentFactory", ScriptableObject.CreateInstance<TournamentFactory>()));
            ConfigurePickTeamUI oConfigure = add<ConfigurePickTeamUI>(oRoot, "configure", o =>
            {
                o.m_bCanSelectTeamLeft = o.m_bCanSelectTeamRight = true;
                // Each side needs exactly one pad, so the match can start only once both pads have
                // a side.
                o.m_iRequiredPadsTeamLeft = o.m_iRequiredPadsTeamRight = 1;
            });
            GameObject oScreen = new GameObject("pick team");
            oScreen.SetActive(false);
            var aoGroups = new Transform[3];
            // The three group transforms sit at x -1, 0 and 1, so a player moved to the right
            // group ends up at x 1, as asserted below.
            for (int i = 0; i < 3; i++) (aoGroups[i] = Scene.child(oScreen, "group " + i).transform).position = new Vector3(i - 1, 0, 0);
            var aoPlayers = new PickTeamUI.PlayerData[4];
            for (int i = 0; i < 4; i++)
            {
                aoPlayers[i] = new PickTeamUI.PlayerData
                {
                    m_oPlayer = Scene.child(oScreen, "player " + i).transform,
                    m_oCanGoLeft = Scene.child(oScreen, "left " + i).transform,
                    m_oCanGoRight = Scene.child(oScreen, "right " + i).transform,
                };
            }
            GameObject oRightMissing = Scene.child(oScreen, "right missing");
            Scene.add<PickTeamUI>(oScreen, o =>
            {
                set(o, "m_aoGroups", aoGroups);
                set(o, "m_aoPlayerData", aoPlayers);
                set(o, "m_oLeftMissingPlayers", Scene.child(oScreen, "left missing"));
                set(o, "m_oRightMissingPlayers", oRightMissing);
                set(o, "m_oLeftLogo", add<Image>(oScreen, "left logo"));
                set(o, "m_oRightLogo", add<Image>(oScreen, "right logo"));
            });
            oRoot.SetActive(true);
            SceneSingleton<SaveManager>.Instance.Load();
            RewiredManager oInput = SceneSingleton<RewiredManager>.Instance;
            oInput.PlayerJoinsDebug(0);
            int iAccept = 0;
            SceneSingleton<EventManager>.Instance.StartListening("accept", () => iAccept++);

            oConfigure.play();
            oScreen.SetActive(true);
            EngineLoop.Run(1);
            // Only player 0 has joined, so the right side shows its missing-player marker.
            Assert.True(oRightMissing.activeSelf);

            // The second pad joins with its submit, then moves to the right side.
            press(oPadB, "UISubmit");
            // Player 1 becomes the second entry of m_playingPlayers.
            Assert.Equal(1, Array.IndexOf(oInput.m_playingPlayers, 1));
            // Moving player 1 right places him on the right group and fills the right side, which
            // hides the marker.
            press(oPadB, "UIRight");
            Assert.Equal(1f, aoPlayers[1].m_oPlayer.position.x);
            Assert.False(oRightMissing.activeSelf);

            // Player 0's submit accepts the assignment, which raises "accept" once and writes each
            // side's player ids into the match settings.
            press(oPadA, "UISubmit");
            Assert.Equal(1, iAccept);
            BasketMatchSettings oSettings = SceneSingleton<GameCommon>.Instance.getMatchSettings();
            Assert.Equal(new[] { 0 }, Array.ConvertAll(oSettings.m_aoPlayerInputsForTeam0, p => p.m_iPlayerId));
            Assert.Equal(new[] { 1 }, Array.ConvertAll(oSettings.m_aoPlayerInputsForTeam1, p => p.m_iPlayerId));
            Assert.True(oInput.m_requirePlayers);
        }

        // ================================================================ //
        // EXTRAS
        // ================================================================ //

        [Fact]
        public void ExtrasOpensItsPopupAndClosesIt()
        {
            GameObject oRoot = Scene.root("menu");
            Joystick oPad = menuScene(oRoot);
            add<EventSystem>(oRoot, "EventSystem");
            GameObject oScreen = Scene.child(oRoot, "extras");
            GameObject oPopUp = Scene.child(oScreen, "popup");
            var aoImages = new Image[3];
            var aoButtons = new Button[3];
            for (int i = 0; i < 3; i++)
            {
                aoImages[i] = add<Image>(oScreen, "image " + i);
                aoButtons[i] = add<Button>(oScreen, "button " + i);
            }
            var aoAcceptCancel = new Button[2];
            for (int i = 0; i < 2; i++)
            {
                aoAcceptCancel[i] = add<Button>(oPopUp, "popup button " + i);
                // The highlighted check below reads each popup button's animator state, so every
                // button needs an Animator.
                aoAcceptCancel[i].gameObject.AddComponent<Animator>();
            }
            Scene.add<MenuExtrasUI>(oScreen, o =>
            {
                set(o, "m_aoDLCImages", aoImages);
                set(o, "m_aoDLCButtons", aoButtons);
                set(o, "m_aoAcceptCancelButtons", aoAcceptCancel);
                set(o, "m_oPopUpDLC", oPopUp);
            });
            oRoot.SetActive(true);
            SceneSingleton<RewiredManager>.Instance.PlayerJoinsDebug(0);
            EngineLoop.Run(1);
            // At start the popup is closed and the first DLC's image is the one shown.
            Assert.False(oPopUp.activeSelf);
            Assert.True(aoImages[0].gameObject.activeSelf);

            // Moving down selects button 1, which shows image 1 and hides image 0.
            press(oPad, "UIDown");
            Assert.True(aoImages[1].gameObject.activeSelf);
            Assert.False(aoImages[0].gameObject.activeSelf);

            // The popup opens on its accept button ([1]); right moves to cancel ([0]), whose submit
            // closes it.
            bool highlighted(int _i) { return aoAcceptCancel[_i].animator.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("Highlighted"); }
            press(oPad, "UISubmit");
            Assert.True(oPopUp.activeSelf);
            // While the popup is open the DLC buttons are disabled, so navigation stays on accept
            // and cancel.
            Assert.False(aoButtons[0].enabled);
            Assert.True(highlighted(1));
            press(oPad, "UIRight");
            Assert.True(highlighted(0));
            Assert.False(highlighted(1));

            press(oPad, "UISubmit");
            Assert.False(oPopUp.activeSelf);
            Assert.True(aoButtons[0].enabled);
            // Closing the popup gives selection back to button 1, the one that opened it, and
            // keeps its image shown.
            Assert.Same(aoButtons[1].gameObject, EventSystem.current.currentSelectedGameObject);
            Assert.True(aoImages[1].gameObject.activeSelf);
        }

        // ================================================================ //
        // NAVIGATION
        // ================================================================ //

        [Fact]
        public void BackReturnsToTheScreenItCameFrom()
        {
            GameObject oRoot = Scene.root("menu");
            Scene.gameStateManager(oRoot);
            Joystick oPad = menuScene(oRoot);
            screenState(oRoot, "main");
            MenuScreenState oOptions = screenState(oRoot, "options");
            MenuScreenState oCredits = screenState(oRoot, "credits");
            // Only credits has a MenuBackBehavior, so UICancel acts only on that screen.
            Scene.add<MenuBackBehavior>(oCredits.gameObject);
            oRoot.SetActive(true);
            SceneSingleton<RewiredManager>.Instance.PlayerJoinsDebug(0);
            EngineLoop.Run(1);

            // Going main, then options, then credits, with a frame after each change, gives
            // credits a previous screen that is options, not main.
            oOptions.changeToMe();
            EngineLoop.Run(1);
            oCredits.changeToMe();
            EngineLoop.Run(1);
            Assert.True(oCredits.m_screen.activeSelf);
            Assert.False(oOptions.m_screen.activeSelf);

            // Cancel goes back to options, and the screens swap their active flags.
            press(oPad, "UICancel");
            Assert.Same(oOptions, StateMachineSingleton<GameStateManager>.Instance.getActiveChildState());
            Assert.True(oOptions.m_screen.activeSelf);
            Assert.False(oCredits.m_screen.activeSelf);
        }

        [Fact]
        public void MenuBackWaitsItsDelayAndAlsoLeavesOnItsEvent()
        {
            GameObject oRoot = Scene.root("menu");
            Scene.gameStateManager(oRoot);
            Joystick oPad = menuScene(oRoot);
            MenuScreenState oMain = screenState(oRoot, "main");
            MenuScreenState oCredits = screenState(oRoot, "credits");
            // A delay of 0.5 s and the event "BACK" are set on the credits screen.
            Scene.add<MenuBackBehavior>(oCredits.gameObject, o => { o.m_fDelay = 0.5f; o.m_listenToEvent = "BACK"; });
            oRoot.SetActive(true);
            SceneSingleton<RewiredManager>.Instance.PlayerJoinsDebug(0);
            EngineLoop.Run(1);
            GameStateManager oManager = StateMachineSingleton<GameStateManager>.Instance;

            oCredits.changeToMe();
            EngineLoop.Run(1);
            // With this configuration, UICancel leaves credits active, as asserted.
            press(oPad, "UICancel");
            Assert.Same(oCredits, oManager.getActiveChildState());

            // After "BACK" is triggered, credits is still active 10 frames later and main is
            // active 30 frames later, so the switch waits for the 0.5 s delay.
            SceneSingleton<EventManager>.Instance.TriggerEvent("BACK");
            EngineLoop.Run(10);
            Assert.Same(oCredits, oManager.getActiveChildState());
            EngineLoop.Run(20);
            Assert.Same(oMain, oManager.getActiveChildState());
        }

        [Fact]
        public void TimedLoadSceneHasLoadingManagerLoadTheNamedScene()
        {
            GameObject oRoot = Scene.root("menu");
            // Unity's LoadScene completes on a later frame, so "Scene 00" is the active scene by
            // the time the test reads it.
            SceneManager.LoadScene("Scene 00");
            Scene.gameStateManager(oRoot);
            add<AudioManager>(oRoot, "AudioManager");
            GameObject oLoadingScreen = Scene.child(oRoot, "loading screen");
            oLoadingScreen.SetActive(false);
            add<LoadingManager>(oRoot, "LoadingManager", o => o.m_oLoadingScreen = oLoadingScreen);
            Scene.state(oRoot, "main");
            State oLeave = Scene.state(oRoot, "leave");
            Scene.add<TimedLoadScene>(oLeave.gameObject, o => o.m_sScene = "Scene 01");
            oRoot.SetActive(true);
            // The song source is kept, so the test can check after the load that it was destroyed.
            AudioSource oSong = SceneSingleton<AudioManager>.Instance.playSong(AudioClip.Create("song", 44100, 1, 44100, false));
            EngineLoop.Run(1);

            oLeave.changeToMe();
            // One frame into the leave state, the loading screen is up but the scene has not
            // changed yet.
            EngineLoop.Run(1);
            Assert.True(oLoadingScreen.activeSelf);
            Assert.Equal("Scene 00", SceneManager.GetActiveScene().name);

            EngineLoop.Run(30);
            Assert.Equal("Scene 01", SceneManager.GetActiveScene().name);
            Assert.False(oLoadingScreen.activeSelf);
            // The == comparison uses Unity's overloaded equality, which is true for a destroyed
            // object, so this checks that the song was destroyed by the load.
            Assert.True(oSong == null);
        }

        [Fact]
        public void ReloadAndRestartLoadTheActiveSceneAgainWithoutWhatTheyTurnOff()
        {
            GameObject oRoot = Scene.root("menu");
            SceneManager.LoadScene("Scene 00");
            add<AudioManager>(oRoot, "AudioManager");
            GameObject oLoadingScreen = Scene.child(oRoot, "loading screen");
            oLoadingScreen.SetActive(false);
            add<LoadingManager>(oRoot, "LoadingManager", o => o.m_oLoadingScreen = oLoadingScreen);
            GameObject oEvents = Scene.child(oRoot, "events");
            // Reload is on, with the loading screen and music fade off; m_sScene names "Scene 01".
            TimedLoadScene oReload = Scene.add<TimedLoadScene>(oEvents, o => { o.m_sScene = "Scene 01"; o.m_bReload = true; o.m_bLoadingScreen = false; o.m_bFadeOutMusic = false; });
            oRoot.SetActive(true);
            AudioSource oSong = SceneSingleton<AudioManager>.Instance.playSong(AudioClip.Create("song", 44100, 1, 44100, false));

            oReload.play();
            EngineLoop.Run(1);
            Assert.False(oLoadingScreen.activeSelf);
            // "Scene 02" is loaded after play, yet after 30 frames "Scene 00" is active again and
            // not "Scene 01": the reload targets the scene that was active when it was played.
            SceneManager.LoadScene("Scene 02");
            EngineLoop.Run(30);
            Assert.Equal("Scene 00", SceneManager.GetActiveScene().name);
            // With the fade off, the song keeps full volume through the reload.
            Assert.Equal(1f, oSong.volume);

            // RestartLevel does the same with the loading screen and the fades.
            Scene.add<RestartLevel>(oEvents).play();
            EngineLoop.Run(1);
            Assert.True(oLoadingScreen.activeSelf);
            EngineLoop.Run(30);
            Assert.Equal("Scene 00", SceneManager.GetActiveScene().name);
            Assert.True(oSong == null);
        }
    }
}
