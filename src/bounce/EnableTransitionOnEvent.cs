/*
 * While active, holds a transition in the opposite of its wanted enabled state and listens for a
 * named EventManager event; when it fires, the transition gets m_bEnable and the listener is
 * removed.
 */
using UnityEngine;
using UnityEngine.Events;

namespace bounce
{
    public class EnableTransitionOnEvent : Behavior
    {
        public string m_sEvent;
        public bool m_bEnable = true;
        public StateTransition m_oTransition;

        public override void activate()
        {
            base.activate();

            // Starting from the inverse means the transition takes the wanted state only once the
            // event arrives.
            m_oTransition.enabled = !m_bEnable;

            SceneSingleton<EventManager>.Instance.StartListening(m_sEvent, OnEvent);
        }
        public override void deactivate()
        {
            base.deactivate();

            SceneSingleton<EventManager>.Instance.StopListening(m_sEvent, OnEvent);
        }

        public void OnEvent()
        {
            m_oTransition.enabled = m_bEnable;

            // Unsubscribes after the first event, so later events of that name no longer touch the
            // transition.
            deactivate();
        }
    }
}
