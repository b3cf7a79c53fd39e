/*
 * A settings panel that builds a fresh BasketMatchSettings each time it is enabled. When submit is
 * pressed on the last selector, it passes those settings to the change callback. enable collects
 * the active child selectors, enables only the first and saves the current menu buttons. update
 * runs the base logic first and then checks submit and cancel. disable restores the saved buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace bounce {
    public class TournamentSettingsSelectorUI : SettingsPanelUI {
        private NewSeasonMenuUI m_oNewSeasonMenu;
        private Action<BasketMatchSettings> m_oOnChange;
        private Action m_oOnSettingsNotAccepted;
        public override void update() {
            base.update();
            if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UISubmit")) {
                // Saving on close is flagged on every submit, even before the last selector is
                // reached.
                m_bSaveSettingsWhenClose = true;
                if (m_iCurrentSelectorIndex == m_aoSelectors.Count - 1) {
                    m_oOnChange?.Invoke(m_oSettings);
                    // The change callback is cleared after firing, so it runs at most once. After
                    // a cancel it stays subscribed, and a later SetOnDisableAction call adds a
                    // second handler.
                    m_oOnChange = null;
                    disable();
                }
            } else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UICancel")) {
                // Cancel reports that the settings were not accepted and closes without saving.
                m_oOnSettingsNotAccepted?.Invoke();
                m_bSaveSettingsWhenClose = false;
                disable();
            }
        }

        public override void enable(eGameMode _eGameMode) {
            gameObject.SetActive(true);
            m_aoSelectors = new List<SideSelectorPlus>();
            // A new settings object is created on each enable, so edits from an earlier opening
            // are not carried over.
            m_oSettings = new BasketMatchSettings();
            for (int i = 0; i < m_oSelectorsParent.childCount; ++i) {
                var oSelector = m_oSelectorsParent.GetChild(i).GetComponent<SideSelectorPlus>();
                // Only children that are active in the hierarchy are kept. Each one needs a
                // SideSelectorPlus, and at least one must be active for the index 0 access below.
                if (oSelector.gameObject.activeInHierarchy) {
                    oSelector.setup(m_oSettings, _eGameMode);
                    m_aoSelectors.Add(oSelector);
                }
            }
            m_aoSelectors[0].enable();
            for (int i = 1; i < m_aoSelectors.Count; ++i) {
                m_aoSelectors[i].disable();
            }
            m_oCurrentSelector = m_aoSelectors[0];
            m_bSaveSettingsWhenClose = false;
            m_iCurrentSelectorIndex = 0;

            m_iNavigationButtonsBeforeSettings = SceneSingleton<MenuNavigation>.Instance.getButtons();
            SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Back | MenuNavigation.Button.Apply);
        }

        public override void disable() {
            SceneSingleton<MenuNavigation>.Instance.setButtons(m_iNavigationButtonsBeforeSettings);
            m_oOnSettingsNotAccepted = null;
            gameObject.SetActive(false);
        }

        public void SetOnNotAcceptedSettings(Action oAction) {
            m_oOnSettingsNotAccepted += oAction;
        }

        public void SetOnDisableAction(Action<BasketMatchSettings> oAction) {
            m_oOnChange += oAction;
        }

        public void setNewSeasonUI(NewSeasonMenuUI oNewSeasonMenu) {
            m_oNewSeasonMenu = oNewSeasonMenu;
        }
    }
}
