/*
 * Transition whose update returns true once the GameplayMessages singleton reports it has
 * finished.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace bounce
{
    public class TransitionOnGameplayMessagesFinished : StateTransition
    {
        override public bool update()
        {
            return StateMachineSingleton<GameplayMessages>.Instance.isFinished();
        }
    }
}
