using UnityEngine;


namespace bounce
{
    public class InitializeBasic : TimedEvent
    {
        /// <summary>
        /// Startup sequence run when the event plays. Save data is loaded before the avatar and
        /// team loads that follow it in this order.
        /// </summary>
        public override void play()
        {
            base.play();
            LayerManager.initializeBasic();
            SceneSingleton<RewiredManager>.Instance.Initialize();

            UnityUtils.initialize();
            SceneSingleton<AudioManager>.Instance.initialize();

            PlatformManager.Current.Initialize();
            
            SceneSingleton<AvatarResources>.Instance.initialize();
            SceneSingleton<SaveManager>.Instance.Load();
            SceneSingleton<AvatarManager>.Instance.load();
            SceneSingleton<BasketTeamManager>.Instance.load();

            // Seeds the "MASTER" random stream with -1 as passed here.
            RandomUtils.initializeSeed("MASTER", -1);

            Cursor.visible = false;
        }
    }
}
