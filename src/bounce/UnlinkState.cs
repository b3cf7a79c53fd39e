/*
 * A timed event that, when played, removes the scene's statesContainer states from the game state
 * manager. If one of them was running, the manager moves to its first remaining child.
 */
using UnityEngine;

namespace bounce
{
    public class UnlinkState : TimedEvent
    {
        public override void play()
        {
            base.play();
            StateMachineSingleton<GameStateManager>.Instance.unlinkSceneStates();
        }
    }
}
