/*
 * Exercises the game's input manager by building a small scene of states under a root object,
 * attaching simulated pads and a keyboard to Rewired players, and stepping the engine loop one
 * frame at a time. Helpers set up the shared pieces: input state is reset, the root gets its
 * RewiredManager and per-frame UpdateInputs, and presses are turned into one-frame taps or typed
 * keys. Each test registers its states and pads, activates the root, runs one frame so the
 * components wake, and then switches states or presses buttons. The assertions read the manager's
 * four playing slots, its missing-player report and its action reads.
 */
using System.Linq;
using bounce;
using Rewired;
using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static bounce.Tests.Scene;

namespace bounce.Tests
{
    public class InputTests
    {
        /// <summary>
        /// The ten keys in the order the remap pass asks for its controls. The first remap test
        /// shows that A drives the negative side of "left horizontal" and J drives "action1". The
        /// second test shows that the first key goes to up.
        /// </summary>
        static readonly KeyCode[] KEYS = { KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D, KeyCode.J, KeyCode.K, KeyCode.L, KeyCode.I, KeyCode.Space, KeyCode.LeftShift };

        // ================================================================ //
        // HELPERS
        // ================================================================ //

        /// <summary>
        /// Fresh input state, the root game state with its RewiredManager, and the UpdateInputs
        /// behavior on the root that feeds the manager every frame.
        /// </summary>
        static RewiredManager inputScene(GameObject _oRoot)
        {
            // Input state is static. It is cleared first so that pads and joins from an earlier
            // test are not still attached to players.
            ReInput.reset();
            Scene.gameStateManager(_oRoot);
            RewiredManager oInput = Scene.add<RewiredManager>(Scene.child(_oRoot, "RewiredManager"));
            Scene.add<UpdateInputs>(_oRoot);
            return oInput;
        }

        /// <summary>
        /// Attaches a new simulated pad to a Rewired player id, not to a playing slot. Its
        /// int-to-Joystick shape lets joinedPads use it directly in Select.
        /// </summary>
        static Joystick pad(int _iRewiredPlayer) { return ReInput.players.GetPlayer(_iRewiredPlayer).controllers.attachJoystick(); }

        static void unplug(int _iRewiredPlayer, Joystick _oPad) { ReInput.players.GetPlayer(_iRewiredPlayer).controllers.detach(_oPad); }

        /// <summary>Presses the action on the pads for one frame.</summary>
        static void tap(string _sAction, params Joystick[] _aoPads)
        {
            // Every pad is pressed before the same frame runs, so pads tapped together act in one
            // frame. The release after the frame means the next frame sees the button go up.
            foreach (Joystick o in _aoPads) o.press(_sAction);
            EngineLoop.Run(1);
            foreach (Joystick o in _aoPads) o.release(_sAction);
        }

        /// <summary>Pads on Rewired players 0 to _iCount - 1, joined with a join press while joining is open, as on the team pick screen.</summary>
        static Joystick[] joinedPads(RewiredManager _oInput, int _iCount)
        {
            // Pad i goes on Rewired player i, so a count of 2 attaches pads to players 0 and 1.
            Joystick[] aoPads = Enumerable.Range(0, _iCount).Select(pad).ToArray();
            // Joining is open only for the single tapped frame and is closed again. Later UISubmit
            // presses therefore join no one.
            _oInput.AllowPlayerJoining(true);
            tap("UISubmit", aoPads);
            _oInput.AllowPlayerJoining(false);
            return aoPads;
        }

        /// <summary>The remap screen as the scene holds it: one label per control, the "press a key" panel and its text, the remap button.</summary>
        static void remapScreen(State _oState, out RTLTextMeshPro[] _aoTexts, out GameObject _oPanel)
        {
            RemapKeyboardBehavior oRemap = Scene.add<RemapKeyboardBehavior>(_oState.gameObject);
            // One label per entry of KEYS, so label i shows the key bound to control i.
            _aoTexts = KEYS.Select((e, i) => Scene.add<RTLTextMeshPro>(Scene.child(_oState.gameObject, "label " + i))).ToArray();
            _oPanel = Scene.child(_oState.gameObject, "remapping");
            // The panel starts hidden. The remap test expects UISubmit to show it and the tenth
            // key to hide it again.
            _oPanel.SetActive(false);
            set(oRemap, "m_inputTexts", _aoTexts);
            set(oRemap, "m_remappingScreen", _oPanel);
            set(oRemap, "m_remappingText", Scene.add<RTLTextMeshPro>(Scene.child(_oPanel, "text")));
            set(oRemap, "m_oButton", Scene.add<Button>(Scene.child(_oState.gameObject, "remap")));
        }

        /// <summary>The splash screen reached, the pad's first button makes it the menu player.</summary>
        static void joinMenuPlayer(RewiredManager _oInput, Joystick _oPad)
        {
            // splashScreenReached must come before the UIStart tap. The menu player test shows
            // that a UIStart before it makes no menu player.
            _oInput.splashScreenReached();
            tap("UIStart", _oPad);
        }

        /// <summary>One key a frame, each let go after its frame.</summary>
        static void typeKeys(params KeyCode[] _aeKeys)
        {
            // Each key gets its own frame and is released afterwards. The same key typed twice in
            // a row therefore counts as two separate presses.
            foreach (KeyCode e in _aeKeys)
            {
                Input.press(e);
                EngineLoop.Run(1);
                Input.release(e);
            }
        }

        // ================================================================ //
        // JOBS
        // ================================================================ //

        [Fact]
        public void LocalPlayersJoinWhileAllowedLeaveAndAreReportedMissingWhereRequired()
        {
            GameObject oRoot = Scene.root("game");
            RewiredManager oInput = inputScene(oRoot);
            // "title" has no AllowPlayerJoins. The tap at the first read joins nobody while the
            // scene is in it, which is why the count is still 0.
            Scene.state(oRoot, "title");
            State oPickTeam = Scene.state(oRoot, "pick team");
            Scene.add<AllowPlayerJoins>(oPickTeam.gameObject);
            State oMatch = Scene.state(oRoot, "match");
            // The match state closes joining and requires playing players, so in it a lost pad
            // keeps its slot.
            Scene.add<AllowPlayerJoins>(oMatch.gameObject, o => o.m_bAllow = false);
            Scene.add<RequirePlayingPlayers>(oMatch.gameObject);
            Joystick oPad0 = pad(0), oPad1 = pad(1);
            oRoot.SetActive(true);
            // One frame lets the components wake before any press is read.
            EngineLoop.Run(1);

            tap("UISubmit", oPad0, oPad1);
            Assert.Equal(0, oInput.GetPlayerCount());

            oPickTeam.changeToMe();
            // The frame after changeToMe lets pick team's AllowPlayerJoins open joining before the
            // taps.
            EngineLoop.Run(1);
            tap("UISubmit", oPad0, oPad1);
            // Four slots, each holding a Rewired player id or -1. Both pads tapped in one frame
            // fill slots 0 and 1 in player order.
            Assert.Equal(new[] { 0, 1, -1, -1 }, oInput.m_playingPlayers);

            // Players are not required yet: the one whose pad goes leaves.
            unplug(1, oPad1);
            EngineLoop.Run(1);
            // The slot is set to -1 and not compacted, so the player in slot 0 keeps its index.
            Assert.Equal(new[] { 0, -1, -1, -1 }, oInput.m_playingPlayers);
            // A fresh pad on Rewired player 1 rejoins while joining is still open, which brings
            // the count back to 2.
            oPad1 = pad(1);
            tap("UISubmit", oPad1);
            Assert.Equal(2, oInput.GetPlayerCount());

            oMatch.changeToMe();
            EngineLoop.Run(1);
            Assert.False(oInput.MissingRequiredPlayers());
            unplug(1, oPad1);
            EngineLoop.Run(1);
            // Under RequirePlayingPlayers the unplugged player keeps slot 1, so the count stays 2
            // and the player is reported missing.
            Assert.Equal(2, oInput.GetPlayerCount());
            Assert.True(oInput.MissingRequiredPlayers());

            // Attaching a pad to player 1 again, with no join press, ends the missing report
            // because slot 1 still holds that player.
            pad(1);
            EngineLoop.Run(1);
            Assert.False(oInput.MissingRequiredPlayers());
        }

        [Fact]
        public void RemapKeyboardBindsEachControlToTheNextKeyAndSavesIt()
        {
            GameObject oRoot = Scene.root("game");
            RewiredManager oInput = inputScene(oRoot);
            Scene.add<SaveManager>(Scene.child(oRoot, "SaveManager"));
            Scene.add<MenuNavigation>(Scene.child(oRoot, "MenuNavigation"));
            remapScreen(Scene.state(oRoot, "remap keyboard"), out RTLTextMeshPro[] aoTexts, out GameObject oPanel);
            // The keyboard goes on the static player that the remap screen binds. It must be
            // attached before the root wakes.
            RemapKeyboardBehavior.player.controllers.attachKeyboard();
            Joystick oPad = pad(0);
            oRoot.SetActive(true);
            EngineLoop.Run(1);
            // The pad becomes menu player first, so its UISubmit at the next line opens the remap
            // panel.
            joinMenuPlayer(oInput, oPad);

            tap("UISubmit", oPad);
            Assert.True(oPanel.activeSelf);
            typeKeys(KEYS);

            // After the tenth key the panel closes, save data holds the ten keys in order, and
            // each label shows its key's name, for example "W".
            Assert.False(oPanel.activeSelf);
            Assert.Equal(KEYS, SaveManager.saveData.m_aeInputs);
            Assert.Equal(KEYS.Select(e => e.ToString()), aoTexts.Select(o => o.text));
            // The keyboard player now reads the controls from the new keys.
            Input.press(KeyCode.A);
            Input.press(KeyCode.J);
            EngineLoop.Run(1);
            Assert.Equal(-1f, RemapKeyboardBehavior.player.GetAxis("left horizontal"));
            Assert.True(RemapKeyboardBehavior.player.GetButtonDown("action1"));
        }

        // ================================================================ //
        // RULES
        // ================================================================ //

        [Fact]
        public void RemapRefusesAKeyTakenInThePassAndReplacesTheOldBindings()
        {
            GameObject oRoot = Scene.root("game");
            RewiredManager oInput = inputScene(oRoot);
            Scene.add<SaveManager>(Scene.child(oRoot, "SaveManager"));
            Scene.add<MenuNavigation>(Scene.child(oRoot, "MenuNavigation"));
            // Only the labels are checked here, so the panel is discarded.
            remapScreen(Scene.state(oRoot, "remap keyboard"), out RTLTextMeshPro[] aoTexts, out _);
            RemapKeyboardBehavior.player.controllers.attachKeyboard();
            Joystick oPad = pad(0);
            oRoot.SetActive(true);
            EngineLoop.Run(1);
            joinMenuPlayer(oInput, oPad);
            tap("UISubmit", oPad);
            typeKeys(KEYS);

            // Second pass: up takes K, the K pressed again for down is refused and down asked again.
            tap("UISubmit", oPad);
            // Trace: K goes to up, the second K is refused and down is asked again, and Alpha1
            // takes down. The other eight keys fill the rest, so ten of the eleven presses are
            // kept. K had been bound to the sixth control in the first pass, but that binding does
            // not count as taken in this pass.
            typeKeys(KeyCode.K, KeyCode.K, KeyCode.Alpha1, KeyCode.A, KeyCode.D, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.L, KeyCode.I, KeyCode.Space, KeyCode.LeftShift);

            KeyCode[] aeSecond = { KeyCode.K, KeyCode.Alpha1, KeyCode.A, KeyCode.D, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.L, KeyCode.I, KeyCode.Space, KeyCode.LeftShift };
            Assert.Equal(aeSecond, SaveManager.saveData.m_aeInputs);
            Assert.Equal(aeSecond.Select(e => e.ToString()), aoTexts.Select(o => o.text));
            // action1 moved from J to Alpha2 and has exactly one element map, so the first pass's
            // binding was replaced rather than added to.
            Assert.Single(RemapKeyboardBehavior.GetControllerMap().GetElementMapsWithAction("action1"));
            Input.press(KeyCode.J);
            EngineLoop.Run(1);
            // J no longer drives action1.
            Assert.False(RemapKeyboardBehavior.player.GetButton("action1"));
        }

        [Fact]
        public void MenuPlayerReadsAloneUnlessAllPlayersControlTheMenus()
        {
            GameObject oRoot = Scene.root("game");
            RewiredManager oInput = inputScene(oRoot);
            State oMenu = Scene.state(oRoot, "menu");
            Scene.add<AllowPlayerJoins>(oMenu.gameObject);
            State oSharedMenu = Scene.state(oRoot, "shared menu");
            set(Scene.add<AllowAllPlayersControlUI>(oSharedMenu.gameObject), "m_allow", true);
            Joystick oPad0 = pad(0), oPad1 = pad(1), oPad2 = pad(2);
            oRoot.SetActive(true);
            EngineLoop.Run(1);

            // Before the splash screen no button makes a menu player; after it, the first one does.
            tap("UIStart", oPad1);
            Assert.False(oInput.HasMenuPlayer());
            // After the splash screen, pad 1's UIStart puts Rewired player 1 into slot 0 as the
            // menu player.
            joinMenuPlayer(oInput, oPad1);
            Assert.Equal(1, oInput.m_playingPlayers[0]);
            // Pad 0 then joins into slot 1, since the menu state allows joins.
            tap("UISubmit", oPad0);
            Assert.Equal(0, oInput.m_playingPlayers[1]);

            // The second player's cancel is any player's, not the menu player's; a pad that did not
            // join is only read as any controller.
            oPad0.press("UICancel");
            oPad2.press("UIUp");
            EngineLoop.Run(1);
            // The first argument is a playing slot: slot 1 holds Rewired player 0, whose pad is
            // holding UICancel.
            Assert.True(oInput.GetActionDown(1, "UICancel"));
            Assert.True(oInput.GetActionDownAnyPlayer("UICancel"));
            Assert.False(oInput.GetMenuPlayerActionDown("UICancel"));
            // Pad 2 never joined, so only the any-controller read sees its UIUp.
            Assert.True(oInput.GetActionDownAnyController("UIUp"));
            Assert.False(oInput.GetActionDownAnyPlayer("UIUp"));
            oPad0.release("UICancel");

            oSharedMenu.changeToMe();
            EngineLoop.Run(1);
            // In the shared menu, the same cancel from slot 1 now reads as the menu player's.
            tap("UICancel", oPad0);
            Assert.True(oInput.GetMenuPlayerActionDown("UICancel"));
        }

        [Fact]
        public void LockedInputsReadNothingUntilTheLockEnds()
        {
            GameObject oRoot = Scene.root("game");
            RewiredManager oInput = inputScene(oRoot);
            Scene.state(oRoot, "menu");
            State oLocked = Scene.state(oRoot, "locked");
            Scene.add<LockInputs>(oLocked.gameObject);
            State oPlayerLocked = Scene.state(oRoot, "second player locked");
            // Locks only slot 1, for a count of frames rather than a time.
            Scene.add<LockPlayerInput>(oPlayerLocked.gameObject, o => { o.player = 1; o.frames = 2; });
            oRoot.SetActive(true);
            EngineLoop.Run(1);
            Joystick[] aoPads = joinedPads(oInput, 2);
            // The axis is set before the lock and stays held, so the stick read after the lock
            // shows it.
            aoPads[0].setAxis("move horizontal", 0.5f);

            // All reads are locked for LockInputs' 0.1 s.
            oLocked.changeToMe();
            aoPads[0].press("shoot");
            aoPads[1].press("shoot");
            EngineLoop.Run(1);
            Assert.False(oInput.GetAction(0, "shoot"));
            Assert.False(oInput.GetActionDown(0, "shoot"));
            Assert.False(oInput.GetActionDownAnyPlayer("shoot"));
            Assert.False(oInput.GetMenuPlayerActionDown("shoot"));
            Assert.False(oInput.GetActionDownAnyController("shoot"));
            Assert.False(oInput.WasActionPressed(0, "shoot", 1f));
            Assert.Equal(Vector2.zero, oInput.GetStickV2(0, "move horizontal", "move vertical"));
            // Still locked four frames in, and readable by the seventh. The shoot buttons pressed
            // during the lock are still held, so they read as held once it ends.
            EngineLoop.Run(3);
            Assert.False(oInput.GetAction(0, "shoot"));
            EngineLoop.Run(3);
            Assert.True(oInput.GetAction(0, "shoot"));
            // The press made during the lock still counts within the one-second window after it
            // ends.
            Assert.True(oInput.WasActionPressed(0, "shoot", 1f));
            Assert.Equal(new Vector2(0.5f, 0f), oInput.GetStickV2(0, "move horizontal", "move vertical"));

            // One player's lock holds its frame and two more, and leaves the others.
            oPlayerLocked.changeToMe();
            EngineLoop.Run(1);
            Assert.False(oInput.GetAction(1, "shoot"));
            Assert.True(oInput.GetAction(0, "shoot"));
            EngineLoop.Run(2);
            Assert.False(oInput.GetAction(1, "shoot"));
            EngineLoop.Run(1);
            // Trace: slot 1 is locked on the first frame after the change and on the next two, and
            // reads again on the fourth. Slot 0 reads throughout.
            Assert.True(oInput.GetAction(1, "shoot"));
        }

        [Fact]
        public void MissingRequiredPlayerIsTakenOverByAFreePadOrLeavesWhenNoLongerRequired()
        {
            GameObject oRoot = Scene.root("game");
            RewiredManager oInput = inputScene(oRoot);
            Scene.state(oRoot, "match");
            oRoot.SetActive(true);
            EngineLoop.Run(1);
            Joystick[] aoPads = joinedPads(oInput, 2);
            Joystick oFreePad = pad(2);
            // Required players are switched on directly on the manager here, not by a state
            // component.
            oInput.RequirePlayingPlayers(true);

            // Joining is closed, yet a free pad's join press takes the missing player's place.
            unplug(1, aoPads[1]);
            EngineLoop.Run(1);
            Assert.True(oInput.MissingRequiredPlayers());
            tap("UISubmit", oFreePad);
            // Rewired player 2's pad takes slot 1, giving {0, 2, -1, -1}, and the report clears.
            Assert.Equal(new[] { 0, 2, -1, -1 }, oInput.m_playingPlayers);
            Assert.False(oInput.MissingRequiredPlayers());

            // Abandoning the match stops requiring players: the missing one then leaves.
            unplug(2, oFreePad);
            EngineLoop.Run(1);
            // The replacement now keeps slot 1 while missing, just as the first player did.
            Assert.Equal(2, oInput.GetPlayerCount());
            oInput.RequirePlayingPlayers(false);
            EngineLoop.Run(1);
            // Once players are no longer required, the next frame empties slot 1.
            Assert.Equal(new[] { 0, -1, -1, -1 }, oInput.m_playingPlayers);
        }
    }
}
