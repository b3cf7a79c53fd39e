/*
 * A timed event that, when played, grafts the scene's statesContainer states under the game state
 * manager and enters the first of them.
 */
using UnityEngine;

namespace bounce
{
    public class LinkStates : TimedEvent
    {
        public override void play()
        {
            base.play();
            StateMachineSingleton<GameStateManager>.Instance.linkSceneStates();
        }
    }
}
