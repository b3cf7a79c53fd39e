/*
 * Settings panel variant that adds player 0's Submit and Cancel to the shared selector navigation,
 * only marking whether disable should save; it does not close the panel itself, and
 * setPlayoffsSelector just stores the owning selector.
 */
using Rewired;
using Sirenix.OdinInspector;
using UnityEngine;

namespace bounce
{
    public class PlayoffsSettingsUI : SettingsPanelUI
    {
        private PlayoffsBracketSelectorUI m_oPlayoffsSelectorUI;

        override public void update()
        {
            base.update();

            if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UISubmit"))
            {
                m_bSaveSettingsWhenClose = true;
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UICancel"))
            {
                m_bSaveSettingsWhenClose = false;
            }
        }

        public void setPlayoffsSelector(PlayoffsBracketSelectorUI _oPlayoffsSelectorUI)
        {
            m_oPlayoffsSelectorUI = _oPlayoffsSelectorUI;
        }
    }
}
