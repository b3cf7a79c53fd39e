/*
 * Tab switcher for the extras editor. On enable it initializes each enabled AssetPanel and selects
 * the first tab. Each frame, page-left and page-right input cycles the selected index, which
 * drives both the category button animations and which panel is active. setAvatar forwards the
 * player index and avatar to the enabled panels, and the same index decides whether input is read
 * from one player or from any player.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;

namespace bounce
{
public class EditExtrasUI : MonoBehaviour
{
    [SerializeField]
    private List<Animator> m_aoCategoryButtons = new List<Animator>();
    [SerializeField]
    private List<AssetPanel> m_aoPanels = new List<AssetPanel>();
    [SerializeField]
    public Transform m_oArrow;

    public static string SELECTED_AVATAR_EVENT = "playerSelected";

    private int m_iPlayerIndex = -1; // -1 if all the players
    private int m_iCurrentPanelIndex = 0;
    private bool m_bJustEnabled;
    private SuperAvatar m_oAvatar;

    public void setAvatar(int _iPlayerIndex, SuperAvatar _oAvatar)
    {
        m_iPlayerIndex = _iPlayerIndex;
        m_oAvatar = _oAvatar;
        foreach (AssetPanel panel in m_aoPanels)
        {
            if (panel.enabled)
            {
                panel.setAvatar(m_iPlayerIndex, m_oAvatar);
            }
        }
    }

    void OnEnable()
    {
        foreach (AssetPanel panel in m_aoPanels)
        {
            if (panel.enabled)
            {
                panel.initPanel();
            }
        }
        m_iCurrentPanelIndex = 0;
        updateCategoryButton();
        // The flag makes the first Update after enabling apply the selection a second time.
        m_bJustEnabled = true;
    }

    void Update()
    {
        if (m_bJustEnabled)
        {
            m_bJustEnabled = false;
            updateCategoryButton();
        }
        if (getActionDown("UIPageLeft"))
        {
            // Adding Count before the modulo keeps the index non-negative: from 0 with 4 buttons,
            // (0 - 1 + 4) % 4 = 3, so the selection wraps to the last tab.
            m_iCurrentPanelIndex = (m_iCurrentPanelIndex - 1 + m_aoCategoryButtons.Count) % m_aoCategoryButtons.Count;
            updateCategoryButton();
        }
        else if (getActionDown("UIPageRight"))
        {
            // With 4 buttons, index 3 becomes (3 + 1) % 4 = 0, wrapping to the first tab.
            m_iCurrentPanelIndex = (m_iCurrentPanelIndex + 1) % m_aoCategoryButtons.Count;
            updateCategoryButton();
        }
    }

    bool getActionDown(string _sAction)
    {
        if (m_iPlayerIndex == -1)
        {
            return SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer(_sAction);
        }
        else
        {
            return SceneSingleton<RewiredManager>.Instance.GetActionDown(m_iPlayerIndex, _sAction);
        }
    }

    void updateCategoryButton()
    {
        for (int i = 0; i < m_aoCategoryButtons.Count; ++i)
        {
            m_aoCategoryButtons[i].Play(i == m_iCurrentPanelIndex ? "Selected" : "Normal");
            // The index range comes from the button list, so buttons beyond the panel count are
            // only animated.
            if (i < m_aoPanels.Count)
            {
                m_aoPanels[i].gameObject.SetActive(i == m_iCurrentPanelIndex);
            }
        }
    }
}
}
