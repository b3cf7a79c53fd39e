/*
 * Drives the whole game boot: each test builds a Boot, starts it and runs frames, pressing actions
 * on the boot's pad or keys on Input, then checks the save, the active state and the scene's
 * singletons. A setting saved during one run is read by the next Boot built in the same test; that
 * is how the favourite team, the language and the keyboard remap are carried over. The constructor
 * and Dispose reset the engine loop, and Dispose also resets the input, clears the Gridly project
 * singleton, shows the cursor and disposes the data folder, so that this static state is put back
 * after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using bounce;
using Gridly;
using Rewired;
using UnityEngine;
using Xunit;

namespace bounce.Tests
{
    /// <summary>The game's boot as the host builds it (host/Boot.cs), each new Boot a new run of the program.</summary>
    public class BootTests : IDisposable
    {
        /// <summary>
        /// The folder in whose path the first test finds save.dat; it is disposed last of all in
        /// Dispose.
        /// </summary>
        private readonly DataFolder m_oFolder = new DataFolder();

        public BootTests()
        {
            // xUnit builds a new instance for each test, so every test starts on a freshly reset
            // loop.
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            // These statics outlive the test instance, so they are put back here before the folder
            // is disposed.
            EngineLoop.Reset();
            ReInput.reset();
            Project.singleton = null;
            Cursor.visible = true;
            m_oFolder.Dispose();
        }

        /// <summary>A new run of the program: the boot built, switched on and run for a second.</summary>
        private static Boot run()
        {
            Boot oBoot = new Boot();
            oBoot.start();
            // Fifty frames let the boot's states settle before the caller looks at them.
            oBoot.run(50);
            return oBoot;
        }

        /// <summary>Holds the action on the player's pad for one frame, then lets it go for one.</summary>
        private static void tap(Boot _oBoot, string _sAction)
        {
            _oBoot.m_oPad.press(_sAction);
            // Holding for a frame lets that frame read a button-down; the frame after the release
            // lets it go up, so a second tap reads as a new press.
            _oBoot.run(1);
            _oBoot.m_oPad.release(_sAction);
            _oBoot.run(1);
        }

        // ================================================================ //
        // JOBS
        // ================================================================ //

        [Fact]
        public void FirstRunWritesTheDefaultSaveAndReachesTheRookiePickThenTheSavedFavouriteLeadsToTheMainMenu()
        {
            // The two special teams, without a division, are named to sort first; the pick still shows them last, hidden.
            Boot oBoot = new Boot();
            // The renaming must come before start, while the bundled teams are still only in the
            // manager's private list; only the special teams get the leading "A".
            foreach (BasketTeamContainer o in Scene.get<List<BasketTeamContainer>>(oBoot.m_oScene.GetComponentInChildren<BasketTeamManager>(true), "m_aoBundledTeams"))
            {
                if (o.m_oTeam.isSpecial()) o.m_oTeam.m_sTeam = "A" + o.m_oTeam.m_sTeam;
            }
            oBoot.start();
            oBoot.run(50);
            // No save existed, so the first run writes the default one; the loaded data then holds
            // 3 bundled avatars and 32 teams.
            Assert.True(File.Exists(Path.Combine(m_oFolder.m_sPath, "save.dat")));
            Assert.Equal(3, SceneSingleton<AvatarManager>.Instance.getAvatars(eAvatarFilter.BUNDLED).Count);
            Assert.Equal(32, SceneSingleton<BasketTeamManager>.Instance.getTeams().Count);
            Assert.Equal("RookiePick", oBoot.activeState().name);

            // The player picks the second team of the grid: it is saved and the rookie practice follows.
            tap(oBoot, "UIRight");
            tap(oBoot, "UISubmit");
            // Two more frames let the state change that follows the submit be carried out.
            oBoot.run(2);
            Assert.Equal("Practice", oBoot.activeState().name);
            Assert.Equal(ePractice.ROOKIE, SceneSingleton<GameCommon>.Instance.m_ePractice);

            // A second Boot reads the save the first one wrote: the stored favourite is -2, and
            // the main menu comes up instead of the rookie pick.
            oBoot = run();
            Assert.Equal(-2, SaveManager.saveData.m_iFavoriteTeam);
            Assert.Equal("MainMenu", oBoot.activeState().name);
            // CourtManager's current team is private and is read by reflection; its name shows
            // that the favourite reached the court.
            FieldInfo oCourtTeam = typeof(CourtManager).GetField("m_oCurrentTeam", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.Equal("Team 02", ((BasketTeam)oCourtTeam.GetValue(SceneSingleton<CourtManager>.Instance)).m_sName);

            // "ExitGame" quits: the frames stop.
            SceneSingleton<EventManager>.Instance.TriggerEvent("ExitGame");
            // The frame count is taken after the event, and the ten frames asked for afterwards
            // add none, since a quit has been requested.
            int iFrame = Time.frameCount;
            oBoot.run(10);
            Assert.True(Application.quitRequested);
            Assert.Equal(iFrame, Time.frameCount);
        }

        [Fact]
        public void SavedLanguageIsAppliedAtStartToTheTextAndTheCommentator()
        {
            // The first run writes the default save; the language is changed in it and saved, so
            // the next run applies it at start.
            run();
            SaveManager.saveData.m_sLanguage = "esES";
            SaveManager.save();

            run();
            // The record is added after start, with both columns, so the lookup shows which column
            // the applied language selects.
            Gridly.Internal.Record oRecord = new Gridly.Internal.Record { pathTag = "menu", recordID = "play" };
            oRecord.cells.Add(new Gridly.Internal.Cell { columnID = "enUS", value = "Play" });
            oRecord.cells.Add(new Gridly.Internal.Cell { columnID = "esES", value = "Jugar" });
            Project.singleton.grids[0].records.Add(oRecord);
            Assert.Equal("Jugar", Localization.getTranslation("menu", "play"));
            // The commentator's narration dictionary is chosen by the same language code.
            Assert.Equal("esES", Scene.get<NarrationDicctionary>(SceneSingleton<CommentatorManager>.Instance, "m_oNarrationDicctionary").name);
        }

        [Fact]
        public void SavedKeyboardRemapIsAppliedAtStart()
        {
            run();
            // Ten keys stored by slot index; by the checks below, F ends up on action1 and J on
            // moving left.
            KeyCode[] aeKeys = { KeyCode.I, KeyCode.K, KeyCode.J, KeyCode.L, KeyCode.F, KeyCode.G, KeyCode.H, KeyCode.R, KeyCode.LeftShift, KeyCode.Space };
            for (int i = 0; i < aeKeys.Length; i++) SaveManager.saveData.SetInput(i, aeKeys[i]);
            SaveManager.save();

            Boot oBoot = run();
            Player oKeyboard = RemapKeyboardBehavior.player;
            // F held for one frame shows as a button-down on the keyboard player of
            // RemapKeyboardBehavior.
            Input.press(KeyCode.F);
            oBoot.run(1);
            Assert.True(oKeyboard.GetButtonDown("action1"));
            Input.release(KeyCode.F);
            // With F released and J pressed, action1 is up and the left horizontal axis reads full
            // left, -1.
            Input.press(KeyCode.J);
            oBoot.run(1);
            Assert.False(oKeyboard.GetButton("action1"));
            Assert.Equal(-1f, oKeyboard.GetAxis("left horizontal"));
        }

        [Fact]
        public void CheatRunsOnlyWhileItsCombinationIsHeld()
        {
            Boot oBoot = run();
            CheatManager oCheats = SceneSingleton<CheatManager>.Instance;
            // An enabled unlockable, added to the manager's private list, lets the test see
            // unlock-all act on it.
            Unlockable oUnlockable = new Unlockable { m_bEnabled = true, m_sID = "Unlock 01" };
            Scene.get<List<Unlockable>>(StateMachineSingleton<UnlockablesManager>.Instance, "m_aoUnlockables").Add(oUnlockable);

            // DebugManager's time-scale cheat and UnlockablesManager's unlock-all: alone, or with
            // half the combination, nothing.
            tap(oBoot, "UIRight");
            tap(oBoot, "Action4");
            // UIPageLeft stays held from here until near the end of the test.
            oBoot.m_oPad.press("UIPageLeft");
            tap(oBoot, "UIRight");
            tap(oBoot, "Action4");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(oUnlockable.m_bUnlocked);
            Assert.False(oCheats.m_oWindow.activeSelf);

            // Holding UIPageRight as well completes the combination, and one frame later the cheat
            // window is open.
            oBoot.m_oPad.press("UIPageRight");
            oBoot.run(1);
            Assert.True(oCheats.m_oWindow.activeSelf);
            tap(oBoot, "UIRight");
            // UIRight moves the time scale from 1 to 1.2, and the window's text names the action
            // that was pressed.
            Assert.Equal(1.2f, Time.timeScale);
            Assert.Equal("UIRight", oCheats.m_oText.text);
            tap(oBoot, "Action4");
            Assert.True(oUnlockable.m_bUnlocked);
            // The unlock is also recorded by its ID in the save data.
            Assert.Contains("Unlock 01", SaveManager.saveData.m_aoUnlockedUnlockables);

            // Letting go of either half of the combination closes the window.
            oBoot.m_oPad.release("UIPageLeft");
            oBoot.run(1);
            Assert.False(oCheats.m_oWindow.activeSelf);
        }
    }
}
