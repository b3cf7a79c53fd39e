/*
 * Shows one localized nickname at a time in a pop-up panel. show sets the start index and opens
 * the panel. Update acts only while the panel is active and takes at most one menu action per
 * frame. close hides the panel before sending its event.
 */
using UnityEngine;

namespace bounce
{
    /// <summary>
    /// The pop-up to pick an avatar's nickname among the localized ones: up and down move the
    /// selection, submit sends "NicknameSelected" and cancel sends "NicknameClosed".
    /// </summary>
    public class NicknameSelector : SceneSingleton<NicknameSelector>
    {
        public GameObject m_oPanel;
        public RTLTMPro.RTLTextMeshPro m_oNickname;
        [System.NonSerialized] public int m_iSelectedIndex;

        public void show(int _iSelectedIndex)
        {
            m_iSelectedIndex = Mathf.Max(0, _iSelectedIndex);
            m_oPanel.SetActive(true);
            m_oNickname.text = Localization.getNickname(m_iSelectedIndex);
        }

        void Update()
        {
            if (!m_oPanel.activeSelf) return;
            RewiredManager oInput = SceneSingleton<RewiredManager>.Instance;
            int iCount = Localization.getNicknames().Count;
            // Adding iCount - 1 before the modulo keeps the index from going negative. With five
            // nicknames, up from 0 gives (0 + 4) % 5 = 4.
            if (oInput.GetMenuPlayerActionDown("UIUp")) m_iSelectedIndex = (m_iSelectedIndex + iCount - 1) % iCount;
            else if (oInput.GetMenuPlayerActionDown("UIDown")) m_iSelectedIndex = (m_iSelectedIndex + 1) % iCount;
            else if (oInput.GetMenuPlayerActionDown("UISubmit")) close("NicknameSelected");
            else if (oInput.GetMenuPlayerActionDown("UICancel")) close("NicknameClosed");
            m_oNickname.text = Localization.getNickname(m_iSelectedIndex);
        }

        void close(string _sEvent)
        {
            m_oPanel.SetActive(false);
            SceneSingleton<EventManager>.Instance.TriggerEvent(_sEvent);
        }
    }
}
