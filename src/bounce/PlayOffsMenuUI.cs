/*
 * Shows the playoffs save slots as a column of buttons, labels each one from its tournament state,
 * and opens or deletes the chosen slot. The menu works on the same list object as the save data
 * and pads it so each button has an entry. A delete press sets m_bPressedDelete and clicks the
 * selected button. OnSeasonButtonPressed reads that flag and opens DataSlotDeleterUI instead of
 * the slot, whose callbacks then delete, reselect and relabel. While the deleter is open, this
 * menu's Update ignores input.
 */
namespace bounce
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using RTLTMPro;
    using Rewired;

    public class PlayOffsMenuUI : MonoBehaviour
    {
        [System.Serializable]
        private class ButtonsTexts
        {
            public List<RTLTextMeshPro> m_oTexts = new List<RTLTextMeshPro>();
        }
        
        [SerializeField] private Button[] m_oPlayOffsMenuButtons = null;
        [SerializeField] private ButtonsTexts[] m_oButtonsTexts = null;
        [SerializeField] private DataSlotDeleterUI mODataSlotDeleterUI = null;

        private List<PlayOffsTournament> m_oPlayOffsTournaments;
        private PlayOffsManager m_oPlayOffsManager;
        
        private Button m_oSelectevButton;
        
        private int m_iSelectedSlot;
        private bool m_bPressedDelete;

        private void OnEnable()
        {
            m_oPlayOffsTournaments = SceneSingleton<PlayOffsManager>.Instance.GetPlayOffsTournament;
            SetSaveFilesInformation();
        }

        private void SetSaveFilesInformation()
        {
            for (int i = 0; i < m_oPlayOffsMenuButtons.Length; i++)
            {
                PlayOffsTournament data;
                // Missing entries are appended one per pass. With one saved slot and three
                // buttons, passes 1 and 2 each add a tournament, so index i always exists.
                if (m_oPlayOffsTournaments.Count > 0 && i < m_oPlayOffsTournaments.Count)
                {
                    data = m_oPlayOffsTournaments[i];
                
                }
                else
                {
                    m_oPlayOffsTournaments.Add(new PlayOffsTournament());
                    data = m_oPlayOffsTournaments[i];
                    data.m_PlayOffsTournamentSaveData = new PlayOffsTournamentSaveData();
                }
                
                if (data.m_ePlayOffsState == ePlayOffsTournamentState.NotStarted)
                {
                    m_oButtonsTexts[i].m_oTexts.ForEach((text) => {
                        text.text = Localization.getTranslation("menus_ui", "season_menu_new", false);
                    });
                }
                else
                {
                    // ForEach runs at once, so reading i inside the lambda gets the current slot.
                    m_oButtonsTexts[i].m_oTexts.ForEach((text) => {
                        text.text = m_oPlayOffsTournaments[i].GetStateString();
                    });
                }
            }

            CheckSelectedSlot();
            
            // Saving here also writes any entries added by the padding above.
            SaveManager.save();
        }

        private void Update()
        {
            if (mODataSlotDeleterUI.gameObject.activeInHierarchy)
            {
                return;
            }
            
            if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UICancel"))
            {
                SceneSingleton<EventManager>.Instance.TriggerEvent("BACK");
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UIDelete"))
            {
                m_bPressedDelete = true;
                // The currently selected object must carry a Button; its onClick is invoked with
                // m_bPressedDelete already set.
                m_oSelectevButton =
                    EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
                
                m_oSelectevButton.onClick.Invoke();
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UIUp"))
            {
                NavegateThrowButtons(true);
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UIDown"))
            {
                NavegateThrowButtons(false);
            }
        }

        private void NavegateThrowButtons(bool bUp)
        {
            // Selection wraps over three slots, 0 to 2: up from 0 goes to 2, and down from 2 goes
            // to 0.
            if (bUp)
            {
                m_iSelectedSlot--;
                if (m_iSelectedSlot < 0)
                {
                    m_iSelectedSlot = 2;
                }
            }
            else
            {
                m_iSelectedSlot++;
                if (m_iSelectedSlot > 2)
                {
                    m_iSelectedSlot = 0;
                }
            }
            
            CheckSelectedSlot();
        }

        private void CheckSelectedSlot()
        {
            // Delete is offered only for slots whose tournament has started.
            var eButtons = m_oPlayOffsTournaments[m_iSelectedSlot].m_ePlayOffsState == ePlayOffsTournamentState.NotStarted
                ? MenuNavigation.Button.Back | MenuNavigation.Button.Apply
                : MenuNavigation.Button.Back | MenuNavigation.Button.Apply | MenuNavigation.Button.Delete;

            SceneSingleton<MenuNavigation>.Instance.setButtons(eButtons);
        }

        private void SetDataSlotDeleterUI(int iSelectedSlot)
        {
            // On Yes, the deleter calls OnSlotDeleted, then SetCorrectSelectedButton, then
            // SetSaveFilesInformation. On No or cancel it calls only SetCorrectSelectedButton, so
            // focus returns to the button that opened it.
            mODataSlotDeleterUI.SetOnDeleteActions(
                iSelectedSlot,
                OnSlotDeleted,
                null,
                SetCorrectSelectedButton, 
                SetSaveFilesInformation);
        }

        private void SetCorrectSelectedButton(bool obj)
        {
            // The bool from the deleter is not read; the slot index is recovered from the button
            // stored at the delete press.
            m_iSelectedSlot = System.Array.IndexOf(m_oPlayOffsMenuButtons, m_oSelectevButton);
            m_oSelectevButton.Select();
            CheckSelectedSlot();
        }

        private void OnSlotDeleted(int iIndex)
        {
            m_iSelectedSlot = System.Array.IndexOf(m_oPlayOffsMenuButtons, m_oSelectevButton);
            // These hints reflect the slot before deletion; the later SetCorrectSelectedButton
            // call recomputes them.
            CheckSelectedSlot();
            m_oSelectevButton.Select();
            SceneSingleton<PlayOffsManager>.Instance.DeletePlayOffsSlot(iIndex);
        }
        
        public void OnSeasonButtonPressed(int iIndex)
        {
            if (m_bPressedDelete)
            {
                m_bPressedDelete = false; 
                // A delete press on a slot that never started does nothing, and the flag is
                // cleared either way.
                if (m_oPlayOffsTournaments[iIndex].m_ePlayOffsState == ePlayOffsTournamentState.NotStarted)
                {
                    return;
                }
                
                SetDataSlotDeleterUI(iIndex);
                return;
            }
            
            SceneSingleton<PlayOffsManager>.Instance.SetSelectedPlayOffsTournamentSlot(iIndex);
            // Without the flag, the slot becomes the playing tournament, and NEW_PLAYOFFS or
            // CONTINUE_PLAYOFFS is raised according to its state.
            SceneSingleton<EventManager>.Instance.TriggerEvent(m_oPlayOffsTournaments[iIndex].m_ePlayOffsState == ePlayOffsTournamentState.NotStarted ? "NEW_PLAYOFFS" : "CONTINUE_PLAYOFFS");
        }
    }
}
