/*
 * When played, hands the configured message State to the GameplayMessages singleton through
 * addMessage.
 */
using UnityEngine;

namespace bounce
{
    public class ShowGameplayMessage : TimedEvent
    {
        public State m_oMessage;

        override public void play()
        {
            base.play();
            StateMachineSingleton<GameplayMessages>.Instance.addMessage(m_oMessage);
        }
    }
}
