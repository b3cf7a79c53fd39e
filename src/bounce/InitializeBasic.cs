/*
 * A timed event that, when played, starts the game's core services in order: layers, input,
 * utilities, audio, platform and avatar resources. It then loads the save file and applies its
 * language and input settings. Avatars and teams load after that, and the random seed is set and
 * the cursor hidden last.
 */
using UnityEngine;


namespace bounce
{
    public class InitializeBasic : TimedEvent
    {
        public override void play()
        {
            base.play();
            LayerManager.initializeBasic();
            SceneSingleton<RewiredManager>.Instance.Initialize();

            UnityUtils.initialize();
            SceneSingleton<AudioManager>.Instance.initialize();

            PlatformManager.Current.Initialize();
            
            SceneSingleton<AvatarResources>.Instance.initialize();
            // The save must be loaded before m_oSaveData is read below.
            SceneSingleton<SaveManager>.Instance.Load();

            // The saved language when it is set and supported, else the current one, applied as
            // LanguageSlider applies it.
            string sLanguage = SceneSingleton<SaveManager>.Instance.m_oSaveData.m_sLanguage;
            if (!Localization.getAllLanguages().Contains(sLanguage))
                sLanguage = Localization.getCurrentLanguage();
            Localization.setLanguage(sLanguage);
            SceneSingleton<CommentatorManager>.Instance.SwitchAndSetLanguage(sLanguage);
            RemapKeyboardBehavior.ApplySavedInputs();

            SceneSingleton<AvatarManager>.Instance.load();
            SceneSingleton<BasketTeamManager>.Instance.load();

            RandomUtils.initializeSeed("MASTER", -1);

            Cursor.visible = false;
        }
    }
}
