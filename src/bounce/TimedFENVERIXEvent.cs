/*
 * When played, looks up the public method named m_sMethod on the component's runtime type by
 * reflection and invokes it on that component with m_aParams.
 */
using UnityEngine;

namespace bounce
{
    public class TimedFENVERIXEvent : TimedEvent
    {
        public FENVERIXComponent<Component> m_oFENVERIXComponent;
        public string m_sMethod;
        public object[] m_aParams;

        public override void play()
        {
            base.play();
            m_oFENVERIXComponent.get().GetType().GetMethod(m_sMethod).Invoke(m_oFENVERIXComponent.get(), m_aParams);
        }
    }
}
