/*
 * Base panel for editing match settings as a vertical list of SideSelectorPlus rows. enable builds
 * the rows from the active children of m_oSelectorsParent, focuses the first and swaps in Back and
 * Apply buttons; update, which owners call themselves, moves focus with Up and Down and changes
 * the focused value with Left and Right; disable optionally saves and restores the earlier
 * buttons. Subclasses decide whether saving applies through m_bSaveSettingsWhenClose.
 */
using Rewired;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    public class SettingsPanelUI : MonoBehaviour
    {
        protected List<SideSelectorPlus> m_aoSelectors;
        [SerializeField]
        protected Transform m_oSelectorsParent;
        protected SideSelectorPlus m_oCurrentSelector;
        protected int m_iCurrentSelectorIndex;

        protected BasketMatchSettings m_oSettings;
        protected bool m_bSaveSettingsWhenClose;

        /// <summary>
        /// Buttons captured in enable and restored in disable.
        /// </summary>
        protected MenuNavigation.Button m_iNavigationButtonsBeforeSettings;

        public virtual void enable(eGameMode _eGameMode)
        {
            // Activating first matters: every child reports activeInHierarchy false while the
            // panel is inactive, so no selector would be collected.
            gameObject.SetActive(true);

            m_aoSelectors = new List<SideSelectorPlus>();
            m_oSettings = SceneSingleton<GameCommon>.Instance.getMatchSettings();

            // When GameCommon has no settings, a fresh default BasketMatchSettings is edited
            // instead.
            if (m_oSettings == null)
                m_oSettings = new BasketMatchSettings();

            //setup selectors
            for (int i = 0; i < m_oSelectorsParent.childCount; ++i)
            {
                // Each child needs a SideSelectorPlus; inactive children are skipped, and every
                // kept row is set up with the same settings object.
                SideSelectorPlus selector = m_oSelectorsParent.GetChild(i).GetComponent<SideSelectorPlus>();
                if (selector.gameObject.activeInHierarchy)
                {
                    selector.setup(m_oSettings, _eGameMode);
                    m_aoSelectors.Add(selector);
                }
            }

            // Needs at least one active selector, otherwise indexing the empty list throws.
            m_aoSelectors[0].enable();
            for (int i = 1; i < m_aoSelectors.Count; ++i)
            {
                m_aoSelectors[i].disable();
            }
            m_oCurrentSelector = m_aoSelectors[0];
            m_bSaveSettingsWhenClose = false;

            m_iCurrentSelectorIndex = 0;

            m_iNavigationButtonsBeforeSettings = SceneSingleton<MenuNavigation>.Instance.getButtons();

            SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Back | MenuNavigation.Button.Apply);
        }

        public virtual void disable()
        {
            // Commits to GameCommon only when a subclass set the flag after enable reset it to
            // false.
            if (m_bSaveSettingsWhenClose)
            {
                SceneSingleton<GameCommon>.Instance.setMatchSettings(m_oSettings);
            }

            SceneSingleton<MenuNavigation>.Instance.setButtons(m_iNavigationButtonsBeforeSettings);

            gameObject.SetActive(false);
        }

        public virtual void update()
        {
            if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UIUp"))
            {
                m_oCurrentSelector.disable();

                --m_iCurrentSelectorIndex;
                // Focus wraps: with 3 rows, Up from row 0 goes to row 2, and Down from row 2
                // returns to row 0.
                if (m_iCurrentSelectorIndex < 0) { m_iCurrentSelectorIndex = m_aoSelectors.Count - 1; }
                m_oCurrentSelector = m_aoSelectors[m_iCurrentSelectorIndex];

                m_oCurrentSelector.enable();

                AudioHelper.PlayUISelect();
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UIDown"))
            {
                m_oCurrentSelector.disable();

                ++m_iCurrentSelectorIndex;
                if (m_iCurrentSelectorIndex > m_aoSelectors.Count - 1) { m_iCurrentSelectorIndex = 0; }
                m_oCurrentSelector = m_aoSelectors[m_iCurrentSelectorIndex];

                m_oCurrentSelector.enable();

                AudioHelper.PlayUISelect();
            }

            // Checked separately from Up and Down, so a focus move and a value change can both
            // happen in one frame.
            if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UILeft"))
            {
                m_oCurrentSelector.changeValue(false);
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UIRight"))
            {
                m_oCurrentSelector.changeValue(true);
            }
        }
    }
}
