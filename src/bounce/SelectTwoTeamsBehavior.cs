/*
 * Drives a two-step team choice: the first SelectTeamUI picks team 0 and the second picks team 1.
 * activate pre-fills both selectors from the saved team ids, or from the first other teams, and
 * hooks onTeamSelected to every selector. update activates the wanted selector and handles cancel.
 * onTeamSelected stores each pick, moving on to the second selector and finally saving both ids
 * and changing to m_oNextState.
 */
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace bounce
{
    public class SelectTwoTeamsBehavior : Behavior
    {
        public State m_oNextState;
        public SelectTeamUI[] m_aoTeamSelector;

        private int m_iTeamSelectorIndex;

        private int m_iWantedSelectorIndex;

        public override void activate()
        {
            base.activate();

            m_iWantedSelectorIndex = 0;
            // -1 differs from the wanted index 0, so the first update always calls
            // SetSelectingTeam(0).
            m_iTeamSelectorIndex = -1;

            BasketTeam oTeam0 = null, oTeam1 = null;

            // A saved id of 0 means there is no saved team.
            if (SceneSingleton<SaveManager>.Instance.m_oSaveData.m_oMatchSettings.m_iVsTeamId0 != 0)
            {
                oTeam0 = SceneSingleton<BasketTeamManager>.Instance.getTeam(SceneSingleton<SaveManager>.Instance.m_oSaveData.m_oMatchSettings.m_iVsTeamId0);
            }
            if (SceneSingleton<SaveManager>.Instance.m_oSaveData.m_oMatchSettings.m_iVsTeamId1 != 0)
            {
                oTeam1 = SceneSingleton<BasketTeamManager>.Instance.getTeam(SceneSingleton<SaveManager>.Instance.m_oSaveData.m_oMatchSettings.m_iVsTeamId1);
            }

            // Teams already chosen are removed first so that a default never repeats them. With
            // only team 0 saved, team 1 becomes the first other team in the list.
            if (oTeam0 == null || oTeam1 == null)
            {
                List<BasketTeam> aoTeams = new List<BasketTeam>();
                aoTeams.AddRange(SceneSingleton<BasketTeamManager>.Instance.getTeams());

                aoTeams.Remove(oTeam0);
                aoTeams.Remove(oTeam1);

                if (aoTeams.Count > 0)
                {
                    if (oTeam0 == null)
                    {
                        oTeam0 = aoTeams[0];
                        aoTeams.RemoveAt(0);
                    }

                    if (aoTeams.Count > 0 && oTeam1 == null)
                    {
                        oTeam1 = aoTeams[0];
                    }
                }
            }

            m_aoTeamSelector[0].m_oSelectedTeam = oTeam0;
            m_aoTeamSelector[1].m_oSelectedTeam = oTeam1;

            for(int i = 0; i < m_aoTeamSelector.Length; i++)
            {
                // Listeners are cleared before adding, so repeated activations do not call
                // onTeamSelected more than once per pick.
                m_aoTeamSelector[i].m_oTeamSelectedEvent.RemoveAllListeners();
                m_aoTeamSelector[i].m_oTeamSelectedEvent.AddListener(onTeamSelected);
            }
        }

        public override void update()
        {
            base.update();

            if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UICancel"))
            {
                // Cancel on the first selector leaves the state; on the second selector it only
                // returns to the first.
                if (m_iTeamSelectorIndex == 0)
                {
                    m_oState.BackToPreviousState();
                }
                else
                {
                    m_iWantedSelectorIndex = 0;
                }
            }

            if(m_iWantedSelectorIndex != m_iTeamSelectorIndex)
            {
                SetSelectingTeam(m_iWantedSelectorIndex);
            }
        }

        private void SetSelectingTeam(int _iIndex)
        {
            m_iTeamSelectorIndex = _iIndex;

            // The selection is cleared before the selectors are toggled, and afterwards only the
            // active selector's group button is selected.
            EventSystem.current.SetSelectedGameObject(null);
            for (int i = 0; i < m_aoTeamSelector.Length; i++)
            {
                m_aoTeamSelector[i].setActive(i == m_iTeamSelectorIndex);
            }
            EventSystem.current.SetSelectedGameObject(m_aoTeamSelector[m_iTeamSelectorIndex].m_oGroupButton);
        }

        

        public void onTeamSelected(BasketTeam oTeam)
        {
            var oSettings = SceneSingleton<GameCommon>.Instance.getMatchSettings();
            switch (m_iTeamSelectorIndex)
            {
                case 0:
                    oSettings.m_oTeam0 = oTeam;
                    // The switch to selector 1 happens in the next update, through
                    // m_iWantedSelectorIndex.
                    m_iWantedSelectorIndex = 1;
                    break;
                case 1:
                    oSettings.m_oTeam1 = oTeam;

                    // Both team ids are saved so the next activate starts with this pairing; this
                    // relies on team 0 having been set in the first step.
                    var o = SceneSingleton<SaveManager>.Instance.m_oSaveData.m_oMatchSettings;
                    o.m_iVsTeamId0 = oSettings.m_oTeam0.m_iTeamUniqueId;
                    o.m_iVsTeamId1 = oSettings.m_oTeam1.m_iTeamUniqueId;
                    SaveManager.save();

                    m_oState.changeState(m_oNextState, null, false, false);
                    break;
            }
        }
    }
}
