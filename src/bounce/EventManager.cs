using System.Collections.Generic;
using UnityEngine.Events;

namespace bounce
{
    /// <summary>
    /// Named events without arguments: each TriggerEvent calls the listeners started under that
    /// name, in the order they were added.
    /// </summary>
    public class EventManager : SceneSingleton<EventManager>
    {
        readonly Dictionary<string, UnityEvent> m_dEvents = new Dictionary<string, UnityEvent>();

        public void StartListening(string _sEvent, UnityAction _oListener)
        {
            if (!m_dEvents.TryGetValue(_sEvent, out UnityEvent oEvent))
            {
                oEvent = new UnityEvent();
                m_dEvents[_sEvent] = oEvent;
            }
            oEvent.AddListener(_oListener);
        }

        public void StopListening(string _sEvent, UnityAction _oListener)
        {
            if (m_dEvents.TryGetValue(_sEvent, out UnityEvent oEvent)) oEvent.RemoveListener(_oListener);
        }

        public void TriggerEvent(string _sEvent)
        {
            if (m_dEvents.TryGetValue(_sEvent, out UnityEvent oEvent)) oEvent.Invoke();
        }
    }
}
