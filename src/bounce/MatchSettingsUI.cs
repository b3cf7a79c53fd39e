/*
 * Match settings panel that adds confirm and cancel on top of the shared selector navigation and
 * closes through the team select UI, which setTeamUI must assign before update runs.
 */
using Rewired;
using Sirenix.OdinInspector;
using UnityEngine;

namespace bounce
{
    public class MatchSettingsUI : SettingsPanelUI
    {
        public bool m_bQuickMatch;

        private TeamSelectUI_QuickMatch m_oTeamSelectUI;

        public override void enable(eGameMode _eGameMode)
        {
            base.enable(_eGameMode);

            // Replaces the Back plus Apply buttons set by base.enable; quick match shows Back only
            // because Submit is not handled there.
            if (m_bQuickMatch)
            {
                SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Back);
            }
            else
            {
                SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Back | MenuNavigation.Button.Apply);
            }
        }

        override public void update()
        {
            base.update();

            // Sets the flag that SettingsPanelUI.disable checks before saving, then asks the team
            // select UI to close.
            if (!m_bQuickMatch && SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UISubmit"))
            {
                m_bSaveSettingsWhenClose = true;

                m_oTeamSelectUI.closeSettingsPanel();
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UICancel"))
            {
                // Cancel keeps the edits in quick match, where it is the only close input handled,
                // and drops them otherwise.
                m_bSaveSettingsWhenClose = m_bQuickMatch;

                m_oTeamSelectUI.closeSettingsPanel();
            }
        }

        public void setTeamUI(TeamSelectUI_QuickMatch _teamSelectUI)
        {
            m_oTeamSelectUI = _teamSelectUI;
        }
    }
}
