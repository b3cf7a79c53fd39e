/*
 * When this timed event plays, it queues the overtime message state if the two scores are tied and
 * the end-match state otherwise. With no match state it queues the end-match state.
 */
using UnityEngine;

namespace bounce
{
    public class CheckOverTimeMessage : TimedEvent
    {
        [SerializeField] private State m_oEndMatchState;
        [SerializeField] private State m_oOverTimeState;

        public override void play()
        {
            base.play();
            MatchState ms = StateMachineSingleton<GameplayManager>.Instance.m_oMatchState;

            if (ms == null)
            {
                StateMachineSingleton<GameplayMessages>.Instance.addMessage(m_oEndMatchState);
            }
            else
            {
                StateMachineSingleton<GameplayMessages>.Instance.addMessage(ms.m_aiScore[0] == ms.m_aiScore[1] ? m_oOverTimeState : m_oEndMatchState);
            }
        }
    }
}
