/*
 * A timed event that, when played, tells the scene's AudioManager to stop all music.
 */
using System;

namespace bounce
{
    [Serializable]
    public class StopAllMusic : TimedEvent
    {
        public override void play()
        {
            base.play();
            SceneSingleton<AudioManager>.Instance.stopAllMusic();
        }
    }
}
