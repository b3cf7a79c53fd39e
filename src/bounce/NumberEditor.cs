/*
 * Edits a number through a pop-up panel. show sets the value and opens the panel. Update takes at
 * most one menu action per frame while the panel is active. change wraps and redraws the value
 * before sending its event.
 */
using UnityEngine;

namespace bounce
{
    /// <summary>
    /// The pop-up to edit a jersey number from 0 to 99: up and down change it and send
    /// "NumberChanged", submit sends "NumberSelected" and cancel "NumberClosed".
    /// </summary>
    public class NumberEditor : SceneSingleton<NumberEditor>
    {
        public GameObject m_oPanel;
        public RTLTMPro.RTLTextMeshPro m_oNumber;
        [System.NonSerialized] public int m_iNumber;

        public void show(int _iNumber)
        {
            m_iNumber = _iNumber;
            m_oPanel.SetActive(true);
            m_oNumber.text = m_iNumber.ToString();
        }

        void Update()
        {
            if (!m_oPanel.activeSelf) return;
            RewiredManager oInput = SceneSingleton<RewiredManager>.Instance;
            if (oInput.GetMenuPlayerActionDown("UIUp")) change(1);
            else if (oInput.GetMenuPlayerActionDown("UIDown")) change(-1);
            else if (oInput.GetMenuPlayerActionDown("UISubmit")) close("NumberSelected");
            else if (oInput.GetMenuPlayerActionDown("UICancel")) close("NumberClosed");
        }

        void change(int _iStep)
        {
            // Adding 100 keeps the sum nonnegative before the modulo, so 0 down gives 99 and 99 up
            // gives 0. A value from show above 99 folds back: 150 up gives 51.
            m_iNumber = (m_iNumber + _iStep + 100) % 100;
            m_oNumber.text = m_iNumber.ToString();
            SceneSingleton<EventManager>.Instance.TriggerEvent("NumberChanged");
        }

        void close(string _sEvent)
        {
            m_oPanel.SetActive(false);
            SceneSingleton<EventManager>.Instance.TriggerEvent(_sEvent);
        }
    }
}
