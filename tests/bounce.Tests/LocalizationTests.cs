/*
 * Tests translations read from a Gridly project asset built in memory, the options screen's
 * language slider, and per-language font fallbacks and text underlay. It also tests which
 * button-glyph sprite asset comes first for the menu player's device. Helpers create named
 * ScriptableObject assets, build records with an English cell and an optional Spanish one, install
 * the project as its singleton, and build a Localization component with stand-alone fonts and
 * sprite assets next to the managers it reads. Each test activates its root, then calls the static
 * Localization methods or moves the slider and checks texts, culture, save data and the
 * commentator's dictionary. Dispose undoes the static state each test changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using bounce;
using Gridly;
using Gridly.Internal;
using RTLTMPro;
using TMPro;
using UnityEngine;
using Xunit;
using Record = Gridly.Internal.Record;
using static bounce.Tests.Scene;

namespace bounce.Tests
{
    public class LocalizationTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this captures the culture before each test
        /// runs. Choosing Spanish changes it to es-ES.
        /// </summary>
        private readonly CultureInfo m_oCulture = CultureInfo.CurrentCulture;

        public void Dispose()
        {
            // Loop, culture, project singleton and input are all static. They are reset after each
            // test so the next test starts without them.
            EngineLoop.Reset();
            CultureInfo.CurrentCulture = m_oCulture;
            Project.singleton = null;
            Rewired.ReInput.reset();
        }

        // ================================================================ //
        // SCENE
        // ================================================================ //

        private static T asset<T>(string _sName) where T : ScriptableObject
        {
            T o = ScriptableObject.CreateInstance<T>();
            // Names matter: narration dictionaries are keyed by their asset name, which the tests
            // set to language codes such as "enUS".
            o.name = _sName;
            return o;
        }

        private static Record record(string _sCategory, string _sKey, string _sEnglish, string _sSpanish = null)
        {
            // pathTag holds the category and recordID the key.
            Record o = new Record { pathTag = _sCategory, recordID = _sKey };
            o.cells.Add(new Cell { columnID = "enUS", value = _sEnglish });
            // The Spanish cell is added only when given. record("menus_ui", "quit", "Quit")
            // therefore has no esES cell, which the fallback test relies on.
            if (_sSpanish != null) o.cells.Add(new Cell { columnID = "esES", value = _sSpanish });
            return o;
        }

        /// <summary>The plug-in's project asset: the grid "Bounce" in English and Spanish, English chosen.</summary>
        private static Project project(params Record[] _aoRecords)
        {
            Project oProject = asset<Project>("Project");
            oProject.langSupports.Add(new LangSupport { name = "enUS" });
            oProject.langSupports.Add(new LangSupport { name = "esES" });
            // English, the first supported language, starts as the chosen one.
            oProject.targetLanguage = oProject.langSupports[0];
            Gridly.Internal.Grid oGrid = new Gridly.Internal.Grid { nameGrid = "Bounce" };
            oGrid.records.AddRange(_aoRecords);
            oProject.grids.Add(oGrid);
            // The project only has to exist before the root is activated. The fallback test builds
            // it after the Localization component.
            Project.singleton = oProject;
            return oProject;
        }

        /// <summary>
        /// Localization with its fonts and sprite assets, and the EventManager and RewiredManager it
        /// reads, after it so that they outlive it when the scene is destroyed.
        /// </summary>
        private static Localization localization(GameObject _oRoot)
        {
            GameObject oLocalization = Scene.child(_oRoot, "Localization");
            Scene.add<EventManager>(Scene.child(_oRoot, "EventManager"));
            Scene.add<RewiredManager>(Scene.child(_oRoot, "RewiredManager"));
            return Scene.add<Localization>(oLocalization, o =>
            {
                TMP_SpriteAsset oSprites = asset<TMP_SpriteAsset>("Sprites");
                // Two empty slots. After waking they hold the pad and keyboard glyph assets, in
                // the order the glyph test checks.
                oSprites.fallbackSpriteAssets.AddRange(new TMP_SpriteAsset[2]);
                set(o, "m_oSpriteAsset", oSprites);
                foreach (string s in new[] { "m_oKeyboard", "m_oSpriteAssetGameCore", "m_oSpriteAssetPS4", "m_oSpriteAssetPS5", "m_oSpriteAssetSwitchPro" })
                {
                    set(o, s, asset<TMP_SpriteAsset>(s));
                }
                set(o, "m_oMainFont", asset<TMP_FontAsset>("Main"));
                foreach (string s in new[] { "m_aoChineseSimplified", "m_aoChineseTraditional", "m_aoJapanese" })
                {
                    set(o, s, new List<TMP_FontAsset> { asset<TMP_FontAsset>(s) });
                }
                // Maps each Gridly language code to the category and key of its display name. The
                // options menu's "languages" records turn these into "English" and "Spanish".
                o.m_aoLanguages = new List<Localization.LanguageNames>
                {
                    new Localization.LanguageNames { m_sGridlyName = "enUS", m_sCategory = "languages", m_sKey = "english" },
                    new Localization.LanguageNames { m_sGridlyName = "esES", m_sCategory = "languages", m_sKey = "spanish" },
                };
            });
        }

        /// <summary>A text with a category and key, as a menu label holds it.</summary>
        private static TMP_Text text(GameObject _oRoot, string _sCategory, string _sKey)
        {
            GameObject o = Scene.child(_oRoot, _sKey);
            TMP_Text oText = Scene.add<TextMeshProUGUI>(o);
            // The object's name doubles as the term, so an empty key gives a label with an empty
            // term.
            Scene.add<BasicLocalize>(o, b => { b.m_sCategory = _sCategory; b.m_sTerm = _sKey; });
            return oText;
        }

        /// <summary>The commentator with one narration dictionary per language.</summary>
        private static CommentatorManager commentator(GameObject _oRoot, params NarrationDicctionary[] _aoDictionaries)
        {
            NarratorLanguageSelector oSelector = asset<NarratorLanguageSelector>("Narrators");
            List<Pair<string, NarrationDicctionary>> aoPairs = new List<Pair<string, NarrationDicctionary>>();
            // Each dictionary is paired with its asset name, so language "esES" selects the
            // dictionary named "esES".
            foreach (NarrationDicctionary o in _aoDictionaries) aoPairs.Add(new Pair<string, NarrationDicctionary>(o.name, o));
            set(oSelector, "oNarrationDictionary", aoPairs);
            return Scene.add<CommentatorManager>(Scene.child(_oRoot, "CommentatorManager"), o => set(o, "oNarratorLanguageSelector", oSelector));
        }

        /// <summary>The options screen's language slider, with its two labels.</summary>
        private static LanguageSlider languageSlider(GameObject _oRoot)
        {
            GameObject o = Scene.child(_oRoot, "LanguageSlider");
            UnityEngine.UI.Slider oSlider = Scene.add<UnityEngine.UI.Slider>(o);
            return Scene.add<LanguageSlider>(o, s =>
            {
                set(s, "slider", oSlider);
                set(s, "m_oUnSelectedTextValue", Scene.add<RTLTextMeshPro>(Scene.child(o, "Unselected")));
                set(s, "m_oSelectedTextValue", Scene.add<RTLTextMeshPro>(Scene.child(o, "Selected")));
            });
        }

        /// <summary>The options menu: localization, save, audio, commentator, a label and the language slider.</summary>
        private static LanguageSlider optionsMenu(GameObject _oRoot, params NarrationDicctionary[] _aoDictionaries)
        {
            // Records for the play label and the two language names, so the slider shows "English"
            // and "Spanish".
            project(record("menus_ui", "play", "Play", "Jugar"), record("languages", "english", "English", "Inglés"), record("languages", "spanish", "Spanish", "Español"));
            localization(_oRoot);
            Scene.add<SaveManager>(Scene.child(_oRoot, "SaveManager"));
            Scene.add<AudioManager>(Scene.child(_oRoot, "AudioManager"));
            commentator(_oRoot, _aoDictionaries);
            return languageSlider(_oRoot);
        }

        // ================================================================ //
        // JOBS
        // ================================================================ //

        [Fact]
        public void LabelShowsChosenLanguageAndTheSliderSwitchesSaveLabelsAndCommentator()
        {
            GameObject oRoot = Scene.root("options");
            NarrationDicctionary oEnglish = asset<NarrationDicctionary>("enUS");
            NarrationDicctionary oSpanish = asset<NarrationDicctionary>("esES");
            TMP_Text oLabel = text(oRoot, "menus_ui", "play");
            LanguageSlider oLanguages = optionsMenu(oRoot, oEnglish, oSpanish);
            oRoot.SetActive(true);
            EngineLoop.Run(1);

            // Read after the first frame, once the commentator has woken and registered as the
            // scene's instance.
            CommentatorManager oCommentator = SceneSingleton<CommentatorManager>.Instance;
            UnityEngine.UI.Slider oSlider = get<UnityEngine.UI.Slider>(oLanguages, "slider");
            Assert.Equal("Play", oLabel.text);
            Assert.Equal(new[] { "English", "Spanish" }, oLanguages.texts);
            // A maximum of 1 gives one slider step per language: two languages, values 0 and 1.
            Assert.Equal(1f, oSlider.maxValue);
            Assert.Equal("English", get<RTLTextMeshPro>(oLanguages, "m_oSelectedTextValue").text);
            Assert.Same(oEnglish, get<NarrationDicctionary>(oCommentator, "m_oNarrationDicctionary"));

            // Value 1 selects the second language, esES. The assertions that follow hold without
            // running another frame.
            oSlider.value = 1f;

            Assert.Equal("esES", Localization.getCurrentLanguage());
            // The Gridly code esES becomes the culture name es-ES.
            Assert.Equal("es-ES", CultureInfo.CurrentCulture.Name);
            Assert.Equal("Jugar", oLabel.text);
            Assert.Equal("Spanish", get<RTLTextMeshPro>(oLanguages, "m_oSelectedTextValue").text);
            Assert.Equal("esES", SaveManager.saveData.m_sLanguage);
            Assert.Same(oSpanish, get<NarrationDicctionary>(oCommentator, "m_oNarrationDicctionary"));
        }

        [Fact]
        public void SliderWakesOnTheSavedLanguageElseTheCurrentOne()
        {
            GameObject oRoot = Scene.root("options");
            NarrationDicctionary oEnglish = asset<NarrationDicctionary>("enUS");
            NarrationDicctionary oSpanish = asset<NarrationDicctionary>("esES");
            TMP_Text oLabel = text(oRoot, "menus_ui", "play");
            LanguageSlider oLanguages = optionsMenu(oRoot, oEnglish, oSpanish);
            // The saved language is set before activation, so the slider wakes on it.
            oRoot.GetComponentInChildren<SaveManager>(true).m_oSaveData.m_sLanguage = "esES";
            oRoot.SetActive(true);
            EngineLoop.Run(1);

            // esES is the second language, so the slider sits at 1.
            Assert.Equal(1f, get<UnityEngine.UI.Slider>(oLanguages, "slider").value);
            Assert.Equal("esES", Localization.getCurrentLanguage());
            Assert.Equal("Jugar", oLabel.text);
            Assert.Same(oSpanish, get<NarrationDicctionary>(SceneSingleton<CommentatorManager>.Instance, "m_oNarrationDicctionary"));

            // A saved language the project lacks: the slider keeps the current one and saves it.
            GameObject oNext = Scene.root("options");
            // The fresh project built here again chooses English. The "current" language is
            // therefore enUS, even though the first scene switched to Spanish.
            optionsMenu(oNext, oEnglish, oSpanish);
            oNext.GetComponentInChildren<SaveManager>(true).m_oSaveData.m_sLanguage = "frFR";
            oNext.SetActive(true);

            // No frame is run after activation, so the slider has already settled on waking.
            Assert.Equal("enUS", Localization.getCurrentLanguage());
            Assert.Equal("enUS", SaveManager.saveData.m_sLanguage);
        }

        // ================================================================ //
        // RULES
        // ================================================================ //

        [Fact]
        public void MissingTranslationsFallBackToTheirIdOrNothing()
        {
            GameObject oRoot = Scene.root("menu");
            localization(oRoot);
            project(record("menus_ui", "play", "Play", "Jugar"), record("menus_ui", "quit", "Quit"));
            // An empty key gives an empty label rather than a missing marker.
            TMP_Text oUnset = text(oRoot, "menus_ui", "");
            oRoot.SetActive(true);

            Assert.Equal("", oUnset.text);
            Assert.Equal("", Localization.getTranslation("", "play"));
            // A missing key, or a key asked for under the wrong category, gives "*** category |
            // key ***". "play" exists only under menus_ui.
            Assert.Equal("*** menus_ui | missing ***", Localization.getTranslation("menus_ui", "missing"));
            Assert.Equal("*** options | play ***", Localization.getTranslation("options", "play"));
            Assert.Equal("", Localization.getNickname(-1));

            // A record without the chosen language's cell falls back the same way.
            Localization.setLanguage("esES");
            // The record has no esES cell, so the marker is shown rather than the English text.
            Assert.Equal("*** menus_ui | quit ***", Localization.getTranslation("menus_ui", "quit"));

            // A language without a name entry shows its code.
            Assert.Equal("frFR", Localization.getLanguageName("frFR"));
        }

        [Fact]
        public void TranslationsTurnMarksIntoLinesParametersAndButtonGlyphs()
        {
            GameObject oRoot = Scene.root("menu");
            localization(oRoot);
            // The doubled backslashes put a literal backslash-n and backslash-N into the text.
            project(record("tips", "shoot", "Press [A] for TEAM\\nor [right trigger]\\Nnow"), record("tips", "title", "Free throw"));
            oRoot.SetActive(true);
            Localization.setGlobalVariable("TEAM", "Team 01");
            try
            {
                // Trace: [A] becomes the "bottom" sprite, [right trigger] the "sprint" sprite, \n
                // a newline and \N a <br> tag. TEAM becomes "Team 01" only because the third
                // argument is true.
                Assert.Equal("Press <sprite name=\"bottom\"> for Team 01\nor <sprite name=\"sprint\"><br>now", Localization.getTranslation("tips", "shoot", true));
                Assert.Equal("Press <sprite name=\"bottom\"> for TEAM\nor <sprite name=\"sprint\"><br>now", Localization.getTranslation("tips", "shoot"));
                // The fourth argument turns the space in "Free throw" into a line break.
                Assert.Equal("Free\nthrow", Localization.getTranslation("tips", "title", false, true));
            }
            finally
            {
                // Global variables are static, so this one is removed even when an assertion
                // fails, keeping it out of other tests.
                Localization.removeGlobaVariable("TEAM");
            }
        }

        [Fact]
        public void FontFallbacksAndUnderlayFollowTheLanguage()
        {
            GameObject oRoot = Scene.root("menu");
            Localization oLocalization = localization(oRoot);
            // A distance-field material is registered with Localization so the underlay colour it
            // sets can be read back.
            Material oMaterial = new Material(Shader.Find("TextMeshPro/Distance Field"));
            oLocalization.m_aoMaterials.Add(oMaterial);
            Project oProject = project();
            // These languages are added only to the project's support list and have no records.
            foreach (string s in new[] { "zhCN", "zhTW", "jaJP", "arSA" }) oProject.langSupports.Add(new LangSupport { name = s });
            oRoot.SetActive(true);
            TMP_FontAsset oMain = get<TMP_FontAsset>(oLocalization, "m_oMainFont");

            Localization.setLanguage("jaJP");
            // The main font's fallback table becomes the very list serialized for the language,
            // not a copy of its contents.
            Assert.Same(get<List<TMP_FontAsset>>(oLocalization, "m_aoJapanese"), oMain.fallbackFontAssetTable);
            Assert.Equal(1f, oMaterial.GetColor("_UnderlayColor").a);
            Localization.setLanguage("zhCN");
            Assert.Same(get<List<TMP_FontAsset>>(oLocalization, "m_aoChineseSimplified"), oMain.fallbackFontAssetTable);
            Localization.setLanguage("zhTW");
            Assert.Same(get<List<TMP_FontAsset>>(oLocalization, "m_aoChineseTraditional"), oMain.fallbackFontAssetTable);

            // Arabic text has no underlay.
            Localization.setLanguage("arSA");
            Assert.Equal(0f, oMaterial.GetColor("_UnderlayColor").a);
            // Leaving Arabic restores the underlay's full alpha.
            Localization.setLanguage("enUS");
            Assert.Equal(1f, oMaterial.GetColor("_UnderlayColor").a);
        }

        [Fact]
        public void ButtonGlyphsFollowTheMenuPlayersDevice()
        {
            // Input is cleared before the scene is built, so no player left by another test holds
            // the menu.
            Rewired.ReInput.reset();
            GameObject oRoot = Scene.root("menu");
            Localization oLocalization = localization(oRoot);
            project(record("tips", "accept", "[Accept]"));
            oRoot.SetActive(true);
            EngineLoop.Run(1);
            List<TMP_SpriteAsset> aoFallbacks = get<TMP_SpriteAsset>(oLocalization, "m_oSpriteAsset").fallbackSpriteAssets;
            TMP_SpriteAsset oKeyboard = get<TMP_SpriteAsset>(oLocalization, "m_oKeyboard");
            TMP_SpriteAsset oPad = get<TMP_SpriteAsset>(oLocalization, "m_oSpriteAssetGameCore");
            // With no menu player yet, the generic pad glyphs come first.
            Assert.Equal(new[] { oPad, oKeyboard }, aoFallbacks);

            // The keyboard player takes the menu: the next translation puts the keyboard's glyphs first.
            Rewired.ReInput.players.GetPlayer(4).controllers.attachKeyboard();
            SceneSingleton<RewiredManager>.Instance.PlayerJoinsDebug(4);
            // "[Accept]" becomes the "accept" sprite tag.
            Assert.Equal("<sprite name=\"accept\">", Localization.getTranslation("tips", "accept"));
            Assert.Equal(new[] { oKeyboard, oPad }, aoFallbacks);

            // A pad player instead: with no Steam its type is unknown, so the generic pad glyphs come first.
            SceneSingleton<RewiredManager>.Instance.PlayerLeaves(0);
            Rewired.ReInput.players.GetPlayer(0).controllers.attachJoystick().press("UISubmit");
            SceneSingleton<RewiredManager>.Instance.PlayerJoinsDebug(0);
            EngineLoop.Run(1);
            // Called directly so the order is refreshed without a translation.
            Localization.updateSpriteAsset();
            Assert.Equal(new[] { oPad, oKeyboard }, aoFallbacks);
        }
    }
}
