/*
 * When played, passes the frame count, the player index (default -1) and true to
 * RewiredManager.LockPlayerInputs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    public class LockPlayerInput : TimedEvent
    {
        public int player = -1;
        public int frames;

        public override void play()
        {
            base.play();
            SceneSingleton<RewiredManager>.Instance.LockPlayerInputs(frames, player, true);
        }
    }
}
