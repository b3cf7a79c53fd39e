/*
 * Builds a minimal copy of the game's avatar screens out of plain GameObjects and runs xunit tests
 * against it. AvatarWorld assembles an inactive "scene" root of managers, pop-ups, avatar
 * resources, bundled avatars and teams, plus a "game" root holding the state machine. Its start()
 * switches both roots on, runs frames and makes the pad the menu player. Tests then drive screens
 * through tap(), which presses and releases a Rewired action one frame at a time, and build a new
 * AvatarWorld to check what the save kept. The formation tests skip the world and build their own
 * court, camera and editor; Dispose resets the static engine, input and localization state between
 * tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using bounce;
using Gridly;
using Gridly.Internal;
using Rewired;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Record = Gridly.Internal.Record;
using static bounce.Tests.Scene;

namespace bounce.Tests
{
    /// <summary>
    /// One run of the game as far as the avatar screens reach, built as the scenes and prefabs hold
    /// it: the "scene" root with the managers (switched on first, as they are there before the start),
    /// the avatar resources (the hair meshes "Hair 01".."Hair 04", "Hair 03" locked by "Unlock 01",
    /// "Hair 04" for the Switch only; the jersey control, whose textures come from the teams), the
    /// randomizer, three bundled avatars (the third locked by "Unlock 01"), the teams "Team 01"..
    /// "Team 03" and the pop-ups; and the "game" root, the GameStateManager with its start state whose
    /// InitializeBasic loads them. A pad on Rewired player 0 becomes the menu player at start().
    /// </summary>
    class AvatarWorld
    {
        /// <summary>
        /// Root for the game state machine and its states; tests add states such as "editor" or
        /// "list" under it and switch to them with changeToMe.
        /// </summary>
        public readonly GameObject m_oGame;
        /// <summary>
        /// Root for every manager, pop-up and screen the world builds. It stays inactive until
        /// start(), so no component under it wakes while its fields are still being filled.
        /// </summary>
        public readonly GameObject m_oScene;
        /// <summary>
        /// The one joystick on Rewired player 0; tap() presses its actions.
        /// </summary>
        public readonly Joystick m_oPad;

        public AvatarManager avatars { get { return SceneSingleton<AvatarManager>.Instance; } }
        public BasketTeamManager teams { get { return SceneSingleton<BasketTeamManager>.Instance; } }

        /// <summary>
        /// Creates the managers in order under the inactive scene root. Each setup callback runs
        /// before the component's object is activated, so the fields are in place before the
        /// component first wakes.
        /// </summary>
        public AvatarWorld()
        {
            m_oGame = Scene.root("game");
            m_oScene = new GameObject("scene");
            // Unity does not call Awake or OnEnable on components under an inactive object. Every
            // add below therefore only stores references until start() activates this root.
            m_oScene.SetActive(false);
            GameStateManager oManager = Scene.add<GameStateManager>(m_oGame);
            // The game root is driven by an AutoUpdateMachine whose target wraps the
            // GameStateManager, so running frames advances the state machine.
            Scene.add<AutoUpdateMachine>(m_oGame, o => o.m_oTarget = new FENVERIXComponentStateMachine { m_oComponent = oManager });
            Scene.add<UpdateInputs>(m_oGame);
            Scene.add<InitializeBasic>(Scene.state(m_oGame, "start").gameObject);

            // ReInput is static and a test can build several worlds in a row. Resetting it first
            // gives each world one freshly attached pad rather than the pads of the worlds before
            // it.
            ReInput.reset();
            m_oPad = ReInput.players.GetPlayer(0).controllers.attachJoystick();
            // Installs the nickname table as Project.singleton before any manager wakes; with
            // three names the record IDs run "nickname1" to "nickname3".
            nicknames("Nickname 01", "Nickname 02", "Nickname 03");

            add<Localization>("Localization", o =>
            {
                TMP_SpriteAsset oSprites = ScriptableObject.CreateInstance<TMP_SpriteAsset>();
                // Adds two null entries to the sprite asset's fallback list.
                oSprites.fallbackSpriteAssets.AddRange(new TMP_SpriteAsset[2]);
                set(o, "m_oSpriteAsset", oSprites);
            });
            add<EventManager>("EventManager");
            add<RewiredManager>("RewiredManager");
            add<AudioManager>("AudioManager");
            add<CommentatorManager>("CommentatorManager", narrator);
            add<SaveManager>("SaveManager");
            add<AchievementsManager>("AchievementsManager");
            add<EventSystem>("EventSystem");
            add<MenuNavigation>("MenuNavigation");
            add<TopButtons>("TopButtons");
            // The message screen and both button rows start hidden; the delete test confirms
            // through Accept() rather than a button.
            add<ConfirmationMessage>("ConfirmationMessage", o => setAll(o, ("m_screen", hidden("Message")), ("m_message", text("Message text")),
                ("m_buttonsYesNo", hidden("Yes No")), ("m_buttonsOk", hidden("Ok"))));
            // The nickname and number pop-ups start hidden; the editor opens them through
            // onNicknamePressed and onNumberPressed.
            add<NicknameSelector>("NicknameSelector", o => { o.m_oPanel = hidden("Nickname panel"); o.m_oNickname = text("Nickname"); });
            add<NumberEditor>("NumberEditor", o => { o.m_oPanel = hidden("Number panel"); o.m_oNumber = text("Number"); });
            add<ColorPicker>("ColorPicker", o =>
            {
                // The picker's canvas starts hidden and has a reference "Colour" button. The
                // editor test presses the second Button found under the picker, which it expects
                // to give the second picker colour.
                GameObject oCanvas = hidden("Picker", o.gameObject);
                setAll(o, ("m_oCanvas", oCanvas), ("m_oReferenceButton", Scene.add<Button>(Scene.child(oCanvas, "Colour"), b => Scene.add<Image>(b.gameObject))),
                    ("m_oSelected", Scene.add<Image>(Scene.child(oCanvas, "Selected"))));
            });

            add<AvatarResources>("AvatarResources", o =>
            {
                // Four hair meshes with different gates. Before "Unlock 01" is in the save the
                // locked-assets test expects only "Hair 01" and "Hair 02" to be offered, because
                // "Hair 03" waits for its unlock and "Hair 04" has a platform filter.
                List<Resource> aoHairs = new List<Resource>
                {
                    new Resource { m_oResource = new Mesh { name = "Hair 01" } },
                    new Resource { m_oResource = new Mesh { name = "Hair 02" } },
                    new Resource { m_oResource = new Mesh { name = "Hair 03" }, m_sUnlockable = "Unlock 01" },
                    new Resource { m_oResource = new Mesh { name = "Hair 04" }, m_ePlatformFilter = ePlatform.SWITCH },
                };
                set(o, "m_aAssetResources", new[]
                {
                    new AvatarResource { m_sAvatarControlName = "hair", m_aoResources = aoHairs, m_dependantResources = new DependantResource[0] },
                    new AvatarResource { m_sAvatarControlName = "jersey", m_dependantResources = new DependantResource[0] },
                });
                // Order matters: the editor test presses button index 1 and expects hairColor (0,
                // 1, 0, 1), which is Color.green.
                o.m_aoPickerColors = new[] { Color.red, Color.green, Color.blue };
            });
            add<AvatarRandomizer>("AvatarRandomizer", o =>
            {
                // A single colour rule for "hairColor" with an empty colour list, and a height
                // range of 0 to 1 with no linked controls; the same arrays serve the male and
                // female fields.
                var aoColors = new[] { new AvatarRandomizer.ColorControl { m_avatarControlName = new[] { "hairColor" }, m_colors = new Color[0], m_oFilter = new AvatarRandomizer.AssetFilter() } };
                var aoFloats = new[] { new AvatarRandomizer.FloatControl { m_avatarControlName = "avatarHeight", m_limits = new Vector2(0f, 1f), m_linkedControlNames = new string[0] } };
                setAll(o, ("m_randomizableAssets", new[] { "hair" }), ("m_randomizableAssets_female", new[] { "hair" }), ("m_randomizableColors", aoColors),
                    ("m_randomizableColors_female", aoColors), ("m_randomizableFloats", aoFloats), ("m_randomizableFloats_female", aoFloats));
            });
            add<AvatarManager>("AvatarManager", o =>
            {
                // Bundled avatars use negative IDs, so the first user-created avatar can be ID 1.
                // The third shares "Hair 01" but carries "Unlock 01", so lists leave it out until
                // that unlock is saved.
                o.m_aoBundledAvatarContainers = new List<AvatarDataContainer> { bundled(-1, "Hair 01"), bundled(-2, "Hair 02"), bundled(-3, "Hair 01", "Unlock 01") };
                set(o, "m_oSuperAvatar", avatar(m_oScene, "Avatar"));
            });
            add<BasketTeamManager>("BasketTeamManager", o =>
            {
                set(o, "m_aoBundledTeams", Enumerable.Range(1, 3).Select(i => team(-i, "Team " + i.ToString("00"), eDivision.Pacific, 2)).ToList());
                set(o, "m_oWesternDivisions", new List<eDivision> { eDivision.Pacific });
                set(o, "m_aoEmptyBasketTeam", team(0, "", eDivision.NONE, 1));
            });
        }

        /// <summary>Switches the scene on, plays the start (InitializeBasic), lets the managers read the
        /// save, then the pad's first press after the splash screen makes it the menu player.</summary>
        public void start()
        {
            m_oScene.SetActive(true);
            m_oGame.SetActive(true);
            // Two frames after activation, in which InitializeBasic runs and the managers read the
            // save.
            EngineLoop.Run(2);
            // The splash screen is marked as reached before the "UIStart" press, which the start()
            // summary says turns the pad into the menu player.
            SceneSingleton<RewiredManager>.Instance.splashScreenReached();
            tap("UIStart");
        }

        /// <summary>Holds the action for one frame, then lets it go for one.</summary>
        public void tap(string _sAction)
        {
            m_oPad.press(_sAction);
            EngineLoop.Run(1);
            m_oPad.release(_sAction);
            EngineLoop.Run(1);
        }

        // ================================================================ //
        // SCREENS
        // ================================================================ //

        /// <summary>
        /// The avatar editor: its main screen with the gender slider, the category screens "Hair"
        /// (the hair meshes, then through the top buttons the hair colours) and "Body" (the height
        /// slider), and the state whose AvatarEditorBehavior runs it.
        /// </summary>
        public State editor(out GameObject _oHair, out GameObject _oBody)
        {
            // Every piece is created under "AvatarEditor" in the scene root. Only the returned
            // "editor" state sits under the game root, and switching to it starts the editing.
            GameObject oEditor = Scene.child(m_oScene, "AvatarEditor");
            GameObject oMain = Scene.child(oEditor, "Main");
            Scene.add<GenderSlider>(Scene.add<Slider>(Scene.child(oMain, "Gender")).gameObject, o => o.controlName = "maleOrFemale");

            // CustomizableCategoriesEnum names no member; the scene keeps each screen's category as a number.
            GameObject oHair = _oHair = hidden("Hair", oEditor);
            // Category 0 is the hair screen, which has an assets tab and a colours tab.
            Scene.add<CustomizableCategory>(oHair, o => o.category = (CustomizableCategoriesEnum)0);
            GameObject oAssets = Scene.child(oHair, "Assets");
            GameObject oColors = hidden("Colors", oHair);
            // The panel lists the resources of the "hair" control. Its reference button carries a
            // Mesh child with a MeshFilter, which matches AssetType.Mesh.
            Scene.add<AssetPanel>(oAssets, o =>
            {
                o.avatarControlName = "hair";
                o.referenceButton = Scene.add<AssetButton>(Scene.add<RectTransform>(Scene.child(oAssets, "Button")).gameObject, b =>
                {
                    Scene.add<Animator>(b.gameObject);
                    b.assetType = AssetButton.AssetType.Mesh;
                    b.target = new[] { Scene.add<MeshFilter>(Scene.child(b.gameObject, "Mesh")).gameObject };
                });
                o.selected = Scene.add<Image>(Scene.add<RectTransform>(Scene.child(oAssets, "Selected")).gameObject);
                o.m_pageMarker = pageMarker(oAssets);
            });
            // The colours tab writes the avatar control "hairColor", the control the test later
            // reads back as green.
            Scene.add<ColorsPanel>(oColors, o => set(o, "avatarControlName", "hairColor"));
            // Links the hair screen's two tabs; in the test, "UIPageRight" after picking a mesh
            // leads on to the colour choice.
            Scene.add<CategoryContainer>(oHair, o => { o.main = oAssets; o.colors = oColors; });

            GameObject oBody = _oBody = hidden("Body", oEditor);
            // Category 1 is the body screen, with only the height slider driving "avatarHeight".
            Scene.add<CustomizableCategory>(oBody, o => o.category = (CustomizableCategoriesEnum)1);
            Scene.add<CustomizationSlider>(Scene.add<Slider>(Scene.child(oBody, "Height")).gameObject, o => o.controlName = "avatarHeight");

            Scene.add<AvatarEditor>(oEditor, o =>
            {
                // The editor's own avatar, which the test reads as m_oAvatarPlayer to check that
                // every control has a value.
                o.m_oAvatarPlayer = avatar(oEditor, "Editor avatar");
                // The category screens are listed hair first, then body, matching the category
                // numbers 0 and 1 given above.
                setAll(o, ("m_oNumber", text("Editor number", oEditor)), ("m_oNickname", text("Editor nickname", oEditor)), ("m_categoriesScreens", new[] { oHair, oBody }),
                    ("m_mainScreen", oMain), ("m_modifiers", hidden("Modifiers", oEditor)), ("m_modifiers2Tabs", hidden("2 tabs", oEditor)), ("m_modifiers3Tabs", hidden("3 tabs", oEditor)));
            });

            // The state lives under the game root, so changeToMe on it goes through the
            // GameStateManager.
            State oState = Scene.state(m_oGame, "editor");
            Scene.add<AvatarEditorBehavior>(oState.gameObject);
            return oState;
        }

        /// <summary>The avatar list with its filter tabs: two portraits a page, in the editor's mode
        /// unless a team screen makes it a picker.</summary>
        public SelectAvatarUI selectAvatar(GameObject _oParent, params eAvatarFilter[] _aeFilters)
        {
            // Created hidden; callers or tests activate it when the list should show.
            GameObject oSelect = hidden("SelectAvatarUI", _oParent);
            return Scene.add<SelectAvatarUI>(oSelect, o =>
            {
                // Two portraits, each with its own avatar, favourite marker, name and nickname.
                // With m_iRows set to 1, the favourites test sees the second bundled avatar on
                // portrait 1.
                List<PortraitButton> aoPortraits = Enumerable.Range(0, 2).Select(i => Scene.add<PortraitButton>(Scene.child(oSelect, "Portrait " + i), p =>
                {
                    p.m_oAvatar = avatar(p.gameObject, "Avatar");
                    p.m_oFavorite = Scene.child(p.gameObject, "Favourite");
                    p.m_oName = text("Name", p.gameObject);
                    p.m_oNickname = text("Nickname", p.gameObject);
                    p.m_oAnimator = Scene.add<Animator>(p.gameObject);
                })).ToList();
                // The allowed filters are copied in the given order. In the favourites test
                // "UIPageRight" moves from BUNDLED to FAVORITES, the next entry.
                setAll(o, ("m_aoPortraits", aoPortraits), ("m_aeAllowedFilters", _aeFilters.ToList()), ("m_iRows", 1), ("m_oDeleteMessage", Scene.add<BasicLocalize>(Scene.child(oSelect, "Delete?"))));
                o.m_oArrow = Scene.child(oSelect, "Arrow").transform;
                o.m_oPageMarker = pageMarker(oSelect);
            });
        }

        /// <summary>
        /// The team screen of a match of "Team 01" against "Team 02" with local player 0 on team 0:
        /// hooks 0-2 for team 0 and 3-5 for team 1, the player's slot with its avatar list (bundled
        /// avatars) and apparel panel, and the menu's players, three in "team1" and three in "team2".
        /// It is switched on by the caller once the teams are loaded.
        /// </summary>
        public EditTeamsUI editTeams()
        {
            // These managers are added only here, since only the team screen needs them. They join
            // the inactive scene root, so they still wake at start().
            add<GameCommon>("GameCommon");
            add<MenuManager>("MenuManager");
            add<CrowdManager>("CrowdManager", o => set(o, "m_oCrowdsParent", Scene.child(o.gameObject, "Crowds").transform));
            // Builds six PlayerEntity objects, three under "team1" and then three under "team2".
            // The team test reads the third player as MenuManager's m_aoPlayers[2].
            foreach (string sTeam in new[] { "team1", "team2" })
            {
                GameObject oTeam = Scene.child(m_oScene, sTeam);
                Scene.add<TeamEntity>(oTeam);
                for (int i = 0; i < 3; i++)
                {
                    GameObject oPlayer = Scene.child(oTeam, "Player " + i);
                    Scene.add<PlayerEntity>(oPlayer, o =>
                    {
                        o.m_oAvatar = avatar(oPlayer, "Avatar");
                        set(o, "m_oVisualDebugState", Scene.add<StateVisualDebug>(Scene.child(oPlayer, "Debug")));
                    });
                }
            }

            // The team screen starts hidden; the test activates it after setting the match's two
            // teams.
            GameObject oScreen = hidden("EditTeams");
            GameObject oPlayers = Scene.child(oScreen, "Players");
            GameObject oSlot = Scene.child(oPlayers, "Player 0");
            GameObject oExtras = hidden("EditExtrasUI", oSlot);
            // The single slot combines a lower banner, an index text, an avatar list restricted to
            // bundled avatars and a hidden extras panel.
            Scene.add<EditTeamsUI_Player>(oSlot, o => setAll(o, ("m_oLowerBanner", Scene.child(oSlot, "Banner")), ("m_oPlayerIndexText", text("Index", oSlot)),
                ("m_oSelectAvatarUI", selectAvatar(oSlot, eAvatarFilter.BUNDLED)), ("m_oEditExtrasUI", Scene.add<EditExtrasUI>(oExtras, e => e.m_oArrow = Scene.child(oExtras, "Arrow").transform))));
            return Scene.add<EditTeamsUI>(oScreen, o =>
            {
                set(o, "m_oPlayersRoot", oPlayers.transform);
                // Only player 0 has a slot, which matches the one pad attached in the constructor.
                o.m_aoPlayers = new List<EditTeamsUI_Player> { oSlot.GetComponent<EditTeamsUI_Player>() };
                // Six hooks, "Hook 0" to "Hook 5", found as children of the screen.
                o.m_aoHooks = Enumerable.Range(0, 6).Select(i => Scene.child(oScreen, "Hook " + i).transform).ToList();
            });
        }

        // ================================================================ //
        // PREFABS AND ASSETS
        // ================================================================ //

        /// <summary>
        /// The avatar prefab: the controls "maleOrFemale" (which body is shown), "hair" (its mesh),
        /// "hairColor", "avatarHeight" (the spine's height) and the team control "jersey", with the
        /// jersey numbers.
        /// </summary>
        public static SuperAvatar avatar(GameObject _oParent, string _sName)
        {
            // The avatar and all its parts are children of the named object, and the components
            // are added before the SuperAvatar that lists them.
            GameObject o = Scene.child(_oParent, _sName);
            // part returns a bare child transform, while renderer also gives the child a
            // MeshRenderer; the body parts and the spine use part.
            Transform part(string _sPart) { return Scene.child(o, _sPart).transform; }
            Transform renderer(string _sPart) { return Scene.add<MeshRenderer>(Scene.child(o, _sPart)).transform; }
            // The hair object is the target of both the "hair" and "hairColor" controls, so it
            // gets a MeshFilter for the mesh and a renderer for the colour.
            Transform oHair = renderer("Hair");
            Scene.add<MeshFilter>(oHair.gameObject);
            Scene.add<Animator>(o);
            Scene.add<PlayerVisual>(o, v => v.m_oMenuTrails = Scene.child(o, "Trails"));
            Scene.add<SuperAvatarHead>(o);
            return Scene.add<SuperAvatar>(o, a =>
            {
                // Five controls, each naming the objects it acts on. "maleOrFemale" holds the male
                // body first and the female body second.
                a.m_controlList = new List<CustomizationControl>
                {
                    control("maleOrFemale", ControlType.MeshSelect, part("Body Male"), part("Body Female")),
                    control("hair", ControlType.MeshChange, oHair),
                    control("hairColor", ControlType.Color, oHair),
                    control("avatarHeight", ControlType.Scale, part("Spine")),
                    control("jersey", ControlType.TextureChange, renderer("Jersey")),
                };
                // Only "jersey" is listed as a team control, so its texture is left to the team
                // rather than to the avatar's own values.
                a.m_teamControls = new List<string> { "jersey" };
                setAll(a, ("m_oNumber", renderer("Number").GetComponent<MeshRenderer>()), ("m_oNumber1", renderer("Number 1").GetComponent<MeshRenderer>()),
                    ("m_oNumber2", renderer("Number 2").GetComponent<MeshRenderer>()));
            });
        }

        /// <summary>
        /// All controls share the same defaults: an empty string and int list, no counter-scale
        /// objects, the pair (0.9, 1.1) and Vector3.up. Only the name, type and objects vary.
        /// </summary>
        static CustomizationControl control(string _sName, ControlType _eType, params Transform[] _aoObjects)
        {
            return new CustomizationControl
            {
                m_name = _sName, m_controlType = _eType, m_controlObjects = _aoObjects, m_string = "", m_ints = new int[0], m_counterScaleObjects = new Transform[0],
                m_vector2 = new Vector2(0.9f, 1.1f), m_vector3 = Vector3.up,
            };
        }

        static AvatarDataContainer bundled(int _iId, string _sHair, string _sUnlock = "")
        {
            // Each call creates a new ScriptableObject instance.
            AvatarDataContainer o = ScriptableObject.CreateInstance<AvatarDataContainer>();
            // A bundled avatar stores only two values, "maleOrFemale" = 0 and its hair mesh name.
            // Every bundled avatar uses nickname index 0 and number 1.
            o.m_oAvatarData = new AvatarData
            {
                m_iAvatarUniqueId = _iId, m_eAvatarType = eAvatarType.BUNDLED, m_sAvatarUnlock = _sUnlock, m_iNicknameIndex = 0, m_iNumber = 1,
                values = new[] { new ControlValue("maleOrFemale", 0f), new ControlValue("hair", _sHair) },
            };
            return o;
        }

        /// <summary>A team whose three members are the bundled avatars -1, -2, -1, with its jerseys "Jersey 01"...</summary>
        static BasketTeamContainer team(int _iId, string _sName, eDivision _eDivision, int _iJerseys)
        {
            // Each call creates a new container, so each team has its own member array and jersey
            // list.
            BasketTeamContainer o = ScriptableObject.CreateInstance<BasketTeamContainer>();
            o.m_oTeam = new BasketTeam
            {
                m_iTeamUniqueId = _iId, m_sName = _sName, m_sAbbreviation = _sName, m_eDivision = _eDivision,
                m_aoJerseys = Enumerable.Range(1, _iJerseys).Select(i => new BasketTeam.TeamJersey(new Texture2D { name = "Jersey " + i.ToString("00") }, "Jersey " + i.ToString("00"))).ToList(),
                m_oData = new BasketTeam.BasketTeamData { m_aoMembers = new[] { -1, -2, -1 }.Select(i => new BasketTeam.TeamMember { m_iAvatarUniqueId = i }).ToArray() },
            };
            return o;
        }

        /// <summary>The localization project with the nicknames "nickname1".., in English.</summary>
        static void nicknames(params string[] _asNicknames)
        {
            // The project has a single "enUS" language and one grid.
            Project oProject = ScriptableObject.CreateInstance<Project>();
            oProject.targetLanguage = new LangSupport { name = "enUS" };
            Gridly.Internal.Grid oGrid = new Gridly.Internal.Grid { nameGrid = "Bounce" };
            for (int i = 0; i < _asNicknames.Length; i++)
            {
                // IDs are 1-based: index 0 gives "nickname1", whose "enUS" cell holds the first
                // name passed in.
                Record oRecord = new Record { pathTag = "nicknames", recordID = "nickname" + (i + 1) };
                oRecord.cells.Add(new Cell { columnID = "enUS", value = _asNicknames[i] });
                oGrid.records.Add(oRecord);
            }
            oProject.grids.Add(oGrid);
            // This is static, so it outlives the world; AvatarTests.Dispose sets it back to null.
            Project.singleton = oProject;
        }

        // ================================================================ //
        // HELPERS
        // ================================================================ //

        T add<T>(string _sName, Action<T> _oSetup = null) where T : Component
        {
            // Every manager gets its own child of the inactive scene root, so SceneSingleton
            // lookups find one instance per type.
            return Scene.add(Scene.child(m_oScene, _sName), _oSetup);
        }

        GameObject hidden(string _sName, GameObject _oParent = null)
        {
            // A null parent means the scene root. The object is deactivated right after it is
            // created, so screens and pop-ups start closed.
            GameObject o = Scene.child(_oParent ?? m_oScene, _sName);
            o.SetActive(false);
            return o;
        }

        RTLTextMeshPro text(string _sName, GameObject _oParent = null)
        {
            // Also defaults to the scene root; the text component is added to a new child named
            // _sName.
            return Scene.add<RTLTextMeshPro>(Scene.child(_oParent ?? m_oScene, _sName));
        }

        PageMarker pageMarker(GameObject _oParent)
        {
            // The page marker lives on a "Pages" child, with its page text and the "Page", "Up"
            // and "Down" objects as children of that.
            GameObject o = Scene.child(_oParent, "Pages");
            return Scene.add<PageMarker>(o, p =>
            {
                p.pageText = text("Page", o);
                p.m_page = Scene.child(o, "Page");
                p.m_pageUp = Scene.child(o, "Up");
                p.m_pageDown = Scene.child(o, "Down");
            });
        }
    }

    /// <summary>
    /// Each test builds its own world; the constructor and Dispose reset the shared static state on
    /// both sides of it.
    /// </summary>
    public class AvatarTests : IDisposable
    {
        /// <summary>
        /// A DataFolder per test instance, disposed last in Dispose.
        /// </summary>
        private readonly DataFolder m_oFolder = new DataFolder();

        public AvatarTests()
        {
            // Clears the engine loop before the test builds anything, so objects from earlier
            // tests are not run.
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            // Puts back every static the tests touch (the loop, Rewired, the localization project
            // and the cursor) before the DataFolder is released.
            EngineLoop.Reset();
            ReInput.reset();
            Project.singleton = null;
            Cursor.visible = true;
            m_oFolder.Dispose();
        }

        // ================================================================ //
        // JOBS
        // ================================================================ //

        [Fact]
        public void EditorMakesAnAvatarThatIsSavedFoundAfterAReloadAndDeletedFromTheList()
        {
            // The reloads in this test rely on what the save holds: a new AvatarWorld is built and
            // started, and the managers read it again.
            AvatarWorld oWorld = new AvatarWorld();
            State oEditorState = oWorld.editor(out GameObject oHair, out GameObject oBody);
            SelectAvatarUI oList = oWorld.selectAvatar(Scene.state(oWorld.m_oGame, "list").gameObject, eAvatarFilter.BUNDLED);
            oWorld.start();
            AvatarEditor oEditor = SceneSingleton<AvatarEditor>.Instance;
            SuperAvatar oAvatar = oEditor.m_oAvatarPlayer;

            // A new avatar starts random, with a value for every control.
            oEditorState.changeToMe();
            // Two frames for the state change to run and the new avatar to be filled in.
            EngineLoop.Run(2);
            // Both name lists are sorted, so the check ignores order and needs the ordered
            // controls and the saved values to name exactly the same controls.
            Assert.Equal(oAvatar.m_asOrderedControls.OrderBy(s => s), oAvatar.GetAllAvatarData().values.Select(o => o.m_name).OrderBy(s => s));
            // The editor reports a new, unsaved avatar as dirty; the check after OnSavePressed
            // expects false.
            Assert.True(oEditor.isDirty());

            // Setting the gender slider to 1 is what later makes IsFemale() true on the saved
            // avatar.
            oEditor.GetComponentInChildren<GenderSlider>().GetComponent<Slider>().value = 1f;

            // Hair: the second mesh picked with the pad, then the second colour on the colours tab.
            oEditor.OnCategoryButtonPressed(oHair.GetComponent<CustomizableCategory>());
            EngineLoop.Run(2);
            // The test expects left, then right, then submit to settle on "Hair 02", as the
            // reload's assertions show.
            oWorld.tap("UILeft");
            oWorld.tap("UIRight");
            oWorld.tap("UISubmit");
            oWorld.tap("UIPageRight");
            ColorPicker oPicker = SceneSingleton<ColorPicker>.Instance;
            // The second picker button, which the reload test expects to save as green (0, 1, 0,
            // 1).
            oPicker.OnButtonPressed(oPicker.GetComponentsInChildren<Button>()[1]);
            oWorld.tap("UICancel");

            oEditor.OnCategoryButtonPressed(oBody.GetComponent<CustomizableCategory>());
            EngineLoop.Run(1);
            // Height 0.25; after the reload it is compared to 4 decimal places.
            oBody.GetComponentInChildren<Slider>().value = 0.25f;
            oWorld.tap("UICancel");

            // The nickname and the number through their pop-ups: the next one of each.
            RTLTextMeshPro oNickname = Scene.get<RTLTextMeshPro>(oEditor, "m_oNickname");
            // Keeps the current nickname so the change made through the pop-up can be detected.
            string sNickname = oNickname.text;
            oEditor.onNicknamePressed();
            oWorld.tap("UIDown");
            oWorld.tap("UISubmit");
            Assert.NotEqual(sNickname, oNickname.text);
            sNickname = oNickname.text;

            oEditor.onNumberPressed();
            // The test expects "UIUp" to raise the number by one and wrap at 100; 99, for example,
            // would give 0.
            int iNumber = (SceneSingleton<NumberEditor>.Instance.m_iNumber + 1) % 100;
            oWorld.tap("UIUp");
            oWorld.tap("UISubmit");

            oEditor.OnSavePressed();
            // Saving clears the dirty state.
            Assert.False(oEditor.isDirty());

            // The unlocked third bundled avatar, picked in the list and saved from the editor,
            // keeps its unlock.
            SaveManager.saveData.m_aoUnlockedUnlockables.Add("Unlock 01");
            // Switches the state machine to the state that holds the list, then shows the list,
            // which was created hidden.
            oList.GetComponentInParent<State>().changeToMe();
            oList.gameObject.SetActive(true);
            EngineLoop.Run(2);
            // With "Unlock 01" added to the save data, two moves right reach the third bundled
            // avatar, which the test then picks.
            oWorld.tap("UIRight");
            oWorld.tap("UIRight");
            oWorld.tap("UISubmit");
            oEditorState.changeToMe();
            EngineLoop.Run(2);
            oEditor.OnSavePressed();
            // The bundled avatar -3 keeps its "Unlock 01" after it is saved from the editor.
            Assert.Equal("Unlock 01", oWorld.avatars.getAvatar(-3).m_sAvatarUnlock);

            // Found again after a reload, with what was changed.
            oWorld = new AvatarWorld();
            // This list shows only editor-made avatars, and the delete step below acts on it.
            SelectAvatarUI oSelect = oWorld.selectAvatar(oWorld.m_oScene, eAvatarFilter.EDITOR);
            oWorld.start();
            // ID 1 is the avatar made above; bundled IDs are all negative.
            AvatarData oSaved = oWorld.avatars.getAvatar(1);
            Assert.Equal(eAvatarType.EDITOR, oSaved.m_eAvatarType);
            Assert.True(oSaved.IsFemale());
            Assert.Equal("Hair 02", oSaved.GetControlValue("hair").m_string);
            // Color.green from picker button 1, with alpha 1.
            Assert.Equal(new[] { 0f, 1f, 0f, 1f }, oSaved.GetControlValue("hairColor").m_color);
            Assert.Equal(0.25f, oSaved.GetControlValue("avatarHeight").m_float, 4);
            // The number computed from the pop-up's value before "UIUp".
            Assert.Equal(iNumber, oSaved.m_iNumber);
            Assert.Equal(sNickname, oSaved.getNickname());

            // The list's delete, confirmed, removes it from the save.
            oSelect.gameObject.SetActive(true);
            // Two frames for the list to lay out the portraits; the first portrait must hold
            // avatar 1.
            EngineLoop.Run(2);
            Assert.Equal(1, oSelect.GetComponentInChildren<PortraitButton>().m_iAvatarId);
            // The delete press opens the confirmation, Accept() confirms it and three frames let
            // the deletion reach the save.
            oWorld.tap("UIDelete");
            SceneSingleton<ConfirmationMessage>.Instance.Accept();
            EngineLoop.Run(3);
            oWorld = new AvatarWorld();
            oWorld.start();
            // A third world reads the save again; avatar 1 is gone, and no user-created avatar is
            // left.
            Assert.False(oWorld.avatars.existsAvatar(1));
            Assert.Empty(oWorld.avatars.getUserCreatedAvatars());
        }

        [Fact]
        public void TeamScreenPutsAnAvatarInATeamSlotWithAJerseyAndTheTeamLoadsBackWithIt()
        {
            AvatarWorld oWorld = new AvatarWorld();
            EditTeamsUI oScreen = oWorld.editTeams();
            oWorld.start();
            // The match settings come from GameCommon, which editTeams added. The two teams are
            // set before the screen is shown.
            BasketMatchSettings oSettings = SceneSingleton<GameCommon>.Instance.getMatchSettings();
            oSettings.m_oTeam0 = oWorld.teams.getTeam(-1);
            oSettings.m_oTeam1 = oWorld.teams.getTeam(-2);
            // Shown only after the teams are set, so the screen is built from these two teams.
            oScreen.gameObject.SetActive(true);
            EngineLoop.Run(1);

            // Player 0 stands on hook 0, the third member of "Team 01": the next jersey, then the
            // second avatar of the list.
            oWorld.tap("UIPageRight");
            // In the test's sequence, "UIPageRight" comes before "action3", and then "UIRight" and
            // "UISubmit" choose the second bundled avatar in the slot's list.
            oWorld.tap("action3");
            oWorld.tap("UIRight");
            oWorld.tap("UISubmit");
            oWorld.tap("UICancel");
            // m_aoPlayers[2] is the third menu player, the team member player 0 edits. Its avatar
            // must already show "Hair 02" before any reload.
            Assert.Equal("Hair 02", StateMachineSingleton<MenuManager>.Instance.m_aoPlayers[2].m_oAvatar.GetAsset("hair"));

            oWorld = new AvatarWorld();
            oWorld.start();
            BasketTeam oTeam = oWorld.teams.getTeam(-1);
            // "Team 01" has two jerseys, so the jersey after "Jersey 01" is "Jersey 02".
            Assert.Equal("Jersey 02", oTeam.getJersey().name);
            // Only the third member changed, from -1 to -2 (the second bundled avatar, whose hair
            // is "Hair 02").
            Assert.Equal(new[] { -1, -2, -2 }, oTeam.m_oData.m_aoMembers.Select(o => o.m_iAvatarUniqueId));
            Assert.Equal("Hair 02", oTeam.getAvatars()[2].GetControlValue("hair").m_string);
        }

        [Fact]
        public void FormationGivesEachPlayersSpotForTheBallAndTheEditorsDragMovesIt()
        {
            // Zone 4 is the middle one, zone 5 the next along x.
            FormationData oData = ScriptableObject.CreateInstance<FormationData>();
            // A small attack offset along z set on the formation data.
            oData.m_vAttackOffset = new Vector3(0f, 0f, 0.05f);
            // The array is sized to the formation's maximum number of positions; the checks below
            // read only the first five.
            Vector3[] avSpots = new Vector3[FormationData.POSITIONS_MAX];
            // With a zero offset, the expected spots are zone 4's relative positions for the five
            // players.
            oData.interpolatePositions(Vector3.zero, (int)FormationData.AttackMovement.ALL, avSpots, FormationData.Mirror.None);
            near(Enumerable.Range(0, 5).Select(i => oData.getPlayerRelativePosition(4, i, true)), avSpots);
            oData.interpolatePositions(new Vector3(1f / 12f, 0f, 0f), (int)FormationData.AttackMovement.ALL, avSpots, FormationData.Mirror.None);
            // An offset of 1/12 along x is expected to blend three quarters of zone 4 with one
            // quarter of zone 5.
            near(Enumerable.Range(0, 5).Select(i => 0.75f * oData.getPlayerRelativePosition(4, i, true) + 0.25f * oData.getPlayerRelativePosition(5, i, true)), avSpots);

            // The editor on a 28 x 15 court seen from above: player 1's marker dragged to a block
            // centre of the middle zone.
            GameObject oRoot = Scene.root("formation editor");
            GameObject oCamera = Scene.child(oRoot, "Camera");
            oCamera.tag = "MainCamera";
            // The camera is 20 units above the origin and turned 90 degrees about x, so it looks
            // straight down at the court and screen points map onto the ground plane.
            oCamera.transform.SetPositionAndRotation(new Vector3(0f, 20f, 0f), Quaternion.Euler(90f, 0f, 0f));
            Camera oView = Scene.add<Camera>(oCamera);
            FormationEditor oEditor = formationEditor(oRoot);
            oRoot.SetActive(true);
            EngineLoop.Run(1);

            // A point on the 28 x 15 court; the relative spot checked at the end follows from it.
            Vector3 vTarget = new Vector3(28f / 15f, 0f, 1f);
            // The mouse is placed over the target's screen point, so the drag reads the target
            // from it.
            Input.mousePosition = oView.WorldToScreenPoint(vTarget);
            FormationPosition oMarker = oEditor.m_oPlayersParent.GetChild(0).GetComponent<FormationPosition>();
            // OnMouseDrag is non-public and nothing here produces real mouse events, so the test
            // calls it through reflection.
            typeof(FormationPosition).GetMethod("OnMouseDrag", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(oMarker, null);
            near(new[] { vTarget }, new[] { oMarker.transform.localPosition });
            oData = Scene.get<FormationData>(oEditor, "m_oData");
            oData.interpolatePositions(Vector3.zero, (int)FormationData.AttackMovement.ALL, avSpots, FormationData.Mirror.None);
            // The saved spot is the marker position divided by the court's scale: 28/15 ÷ 28 =
            // 1/15 in x and 1 ÷ 15 = 1/15 in z.
            near(new[] { new Vector3(1f / 15f, 0f, 1f / 15f) }, avSpots.Take(1));
        }

        [Fact]
        public void FormationSavedUnderANameIsLoadedBackIntoTheEditor()
        {
            GameObject oRoot = Scene.root("formation editor");
            FormationEditor oEditor = formationEditor(oRoot);
            oRoot.SetActive(true);
            EngineLoop.Run(1);
            FormationData oData = Scene.get<FormationData>(oEditor, "m_oData");
            // Reads the local positions of the first five markers under the players' parent.
            Vector3[] markers() { return Enumerable.Range(0, 5).Select(i => oEditor.m_oPlayersParent.GetChild(i).localPosition).ToArray(); }

            // Player 1 dragged in the middle zone, saved as "Press", then dragged again.
            Transform oMarker = oEditor.m_oPlayersParent.GetChild(0);
            // positionUpdated both stores the player's spot and returns the marker's position,
            // which is written back to the marker.
            oMarker.localPosition = oEditor.positionUpdated(0, new Vector3(2f, 0f, 1f), false);
            oEditor.m_oFormationName.text = "Press";
            oEditor.buttonSave();
            // The stored zone 4 spot for player 1 at the moment of saving; the load must bring it
            // back.
            Vector3 vSaved = oData.getPlayerRelativePosition(4, 0, true);
            Vector3[] avSaved = markers();
            // A second move after saving, so the load has something to undo.
            oMarker.localPosition = oEditor.positionUpdated(0, new Vector3(-3f, 0f, -2f), false);
            Assert.NotEqual(avSaved, markers());

            // Loading by the name still in the field restores both the stored spots and the
            // markers.
            oEditor.buttonLoad();
            Assert.Equal(vSaved, oData.getPlayerRelativePosition(4, 0, true));
            Assert.Equal(avSaved, markers());
            // The data object takes the formation's name, "Press".
            Assert.Equal("Press", oData.name);
        }

        // ================================================================ //
        // RULES
        // ================================================================ //

        [Fact]
        public void LockedAndOtherPlatformsAssetsAreNotOfferedUntilUnlocked()
        {
            AvatarWorld oWorld = new AvatarWorld();
            oWorld.start();
            // Without the unlock, "Hair 03" is missing. The test also expects "Hair 04" to be left
            // out because of its platform filter.
            Assert.Equal(new[] { "Hair 01", "Hair 02" }, hairs());
            // The locked third bundled avatar (-3) is left out of the bundled list as well.
            Assert.Equal(new[] { -1, -2 }, oWorld.avatars.getAvatars(eAvatarFilter.BUNDLED).Select(o => o.m_iAvatarUniqueId));

            SaveManager.saveData.m_aoUnlockedUnlockables.Add("Unlock 01");
            // Saving is what lets the next world see the unlock; the new world reads the save at
            // start().
            SaveManager.save();
            oWorld = new AvatarWorld();
            oWorld.start();
            Assert.Equal(new[] { "Hair 01", "Hair 02", "Hair 03" }, hairs());
            Assert.Equal(new[] { -1, -2, -3 }, oWorld.avatars.getAvatars(eAvatarFilter.BUNDLED).Select(o => o.m_iAvatarUniqueId));
        }

        [Fact]
        public void FavouriteMarkedInTheListIsSavedAndListedUnderFavourites()
        {
            AvatarWorld oWorld = new AvatarWorld();
            // The tabs are the bundled list first and then the favourites.
            SelectAvatarUI oSelect = oWorld.selectAvatar(oWorld.m_oScene, eAvatarFilter.BUNDLED, eAvatarFilter.FAVORITES);
            oWorld.start();
            oSelect.gameObject.SetActive(true);
            EngineLoop.Run(1);
            // Moves to the second portrait, which shows avatar -2, before "UIRandom" is pressed.
            oWorld.tap("UIRight");
            oWorld.tap("UIRandom");
            PortraitButton[] aoPortraits = oSelect.GetComponentsInChildren<PortraitButton>();
            // Only the second portrait's favourite marker is on after the press.
            Assert.Equal(new[] { false, true }, aoPortraits.Select(o => o.m_oFavorite.activeSelf));

            // The next tab lists the favourites only, also after a reload.
            oWorld.tap("UIPageRight");
            // The favourites tab lists only avatar -2.
            Assert.Equal(new[] { -2 }, oSelect.GetComponentsInChildren<PortraitButton>().Select(o => o.m_iAvatarId));
            oWorld = new AvatarWorld();
            oWorld.start();
            // After a reload the favourite is still there, so marking it also saved it.
            Assert.Equal(new[] { -2 }, oWorld.avatars.getAvatars(eAvatarFilter.FAVORITES).Select(o => o.m_iAvatarUniqueId));
        }

        // ================================================================ //
        // HELPERS
        // ================================================================ //

        /// <summary>The hair meshes the editor's panel and the randomizer offer.</summary>
        static IEnumerable<string> hairs()
        {
            // Reads the resources AvatarResources returns for "hair" after its unlock and platform
            // rules, as mesh names.
            return SceneSingleton<AvatarResources>.Instance.getAvatarResource("hair").getResourceList().Select(o => o.m_oResource.name);
        }

        static void near(IEnumerable<Vector3> _avExpected, IEnumerable<Vector3> _avActual)
        {
            // The counts are compared first, because Zip stops at the shorter sequence and would
            // hide a missing element.
            Assert.Equal(_avExpected.Count(), _avActual.Count());
            // Each pair may differ by less than 1e-4 in length; a failure message shows both
            // vectors.
            foreach ((Vector3 vExpected, Vector3 vActual) in _avExpected.Zip(_avActual)) Assert.True((vExpected - vActual).magnitude < 1e-4f, vExpected + " != " + vActual);
        }

        /// <summary>The formation editor's scene: its court, the markers' prefab, the zone box and the buttons' texts.</summary>
        static FormationEditor formationEditor(GameObject _oRoot)
        {
            // The marker prefab is inactive, so the components on it don't start; it is only
            // handed to the editor as m_oFormationPosition.
            GameObject oPrefab = new GameObject("Position");
            oPrefab.SetActive(false);
            Scene.add<MeshRenderer>(oPrefab);
            Scene.add<FormationPosition>(oPrefab, o =>
            {
                // Each material uses Unity's built-in "Standard" shader.
                o.m_oMaterialDefault = new Material(Shader.Find("Standard"));
                o.m_oText = Scene.add<TextMesh>(Scene.child(oPrefab, "Number"));
                o.m_oVisual = Scene.add<MeshRenderer>(Scene.child(oPrefab, "Visual")).gameObject;
            });
            // Each text is a TextMeshProUGUI on its own child of the root.
            TMP_Text text(string _sName) { return Scene.add<TextMeshProUGUI>(Scene.child(_oRoot, _sName)); }
            return Scene.add<FormationEditor>(Scene.child(_oRoot, "FormationEditor"), o =>
            {
                o.m_oPlayersParent = Scene.child(_oRoot, "Players").transform;
                o.m_oOpponentPlayers = Scene.child(_oRoot, "Opponents");
                o.m_oFormationPosition = oPrefab;
                o.m_oFormationCourt = Scene.add<FormationCourt>(Scene.child(_oRoot, "Court"));
                // The court is scaled to 28 x 15; the drag test divides by these sizes to get its
                // relative spot.
                o.m_oFormationCourt.transform.localScale = new Vector3(28f, 1f, 15f);
                o.m_oSelectedZoneVisual = Scene.add<MeshRenderer>(Scene.child(_oRoot, "Zone")).gameObject;
                o.m_oMaterialAttack = new Material(Shader.Find("Standard"));
                o.m_oMaterialDefense = new Material(Shader.Find("Standard"));
                o.m_oFormationName = Scene.add<TMP_InputField>(Scene.child(_oRoot, "Name"));
                o.m_oAttackOrDefense = Scene.add<TMP_InputField>(Scene.child(_oRoot, "Attack or defense"));
                o.m_oButtonAttackOrDefenseText = text("Switch");
                o.m_oButtonShowOpponentsText = text("Opponents text");
                o.m_oButtonSnapToGridText = text("Snap");
                o.m_oButtonMirrorModeText = text("Mirror");
            });
        }
    }
}
