/*
 * Runs the season save-slot menu, where each button shows either a new-season label or the saved
 * tournament's state and team icon. Awake subscribes to each button's select handler, so moving
 * focus sets m_iSelectedSlot and, through CheckSelectedSlot, stages that slot's team player, crowd
 * and court in the menu scene. OnEnable refreshes notification badges and slot details. Pressing a
 * button starts or continues its slot, or, after UIDelete, opens DataSlotDeleterUI, whose
 * callbacks return focus to the button and rebuild the slot display.
 */
using Rewired;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    public class SeasonMenuUI : MonoBehaviour
    {
        /// <summary>
        /// Per-slot arrays that SetSaveFilesInformation indexes by button position, so each must be
        /// at least as long as m_oSeasonMenuButtons.
        /// </summary>
        [SerializeField] Image[] m_oPlayingTeamImages;

        [SerializeField] Image[] m_oNotificationImages;

        [SerializeField] Button[] m_oSeasonMenuButtons;

        [SerializeField] Transform[] m_oTextTransforms;

        [SerializeField] DataSlotDeleterUI m_oDataSlotDeleterUI;


        [SerializeField] private ButtonsTexts[] m_oButtonsTexts;

        /// <summary>
        /// Serializable wrapper that lets the inspector hold a list of texts per slot; every text
        /// in a slot's list receives the same string.
        /// </summary>
        [Serializable]
        private class ButtonsTexts
        {
            public List<RTLTMPro.RTLTextMeshPro> m_oTexts = new List<RTLTMPro.RTLTextMeshPro>();
        }


        private Button m_oSelectedButton;

        RewiredManager m_oRewiredManager;

        /// <summary>
        /// Button that had focus when UIDelete was pressed; both delete-dialog callbacks return
        /// focus to it.
        /// </summary>
        Button m_oSelectevButton;

        SeasonManager m_oSeasonManager;

        BasketTeamManager m_oBasketTeamManager;

        List<SeasonTournament> m_otournaments;
        int m_iSelectedSlot;

        /// <summary>
        /// Set by UIDelete just before the focused button is clicked, so OnSeasonButtonPressed
        /// treats that click as a delete request; the next press clears it.
        /// </summary>
        bool m_bPressedDelete = false;

        /// <summary>
        /// Sized for three slots; Awake fills one entry per button, so there must be no more than
        /// three buttons.
        /// </summary>
        ISelectEventHandler[] m_aoSelectHandlers = new ISelectEventHandler[3];

        /// <summary>
        /// Team last handed to CourtManager, so the court is reset only when the staged team
        /// changes; cleared on back.
        /// </summary>
        private BasketTeam m_oLastSelectedTeam = null;

        private
        void Awake()
        {
            m_oSeasonManager = SceneSingleton<SeasonManager>.Instance;
            m_oBasketTeamManager = SceneSingleton<BasketTeamManager>.Instance;
            m_oRewiredManager = SceneSingleton<RewiredManager>.Instance;
            m_oDataSlotDeleterUI.gameObject.SetActive(false);
            for (int i = 0; i < m_oSeasonMenuButtons.Length; i++)
            {
                m_aoSelectHandlers[i] = m_oSeasonMenuButtons[i].GetComponent<ISelectEventHandler>();
                // OnButtonSelected recovers the slot from this array's order, so handlers must
                // stay in button order.
                m_aoSelectHandlers[i].m_OnSelect += OnButtonSelected;
            }
        }

        private
        void OnButtonSelected(ISelectEventHandler oButton)
        {
            // The handler's position is the slot number, e.g. the second button's handler gives
            // slot 1.
            m_iSelectedSlot = Array.IndexOf(m_aoSelectHandlers, oButton);
            CheckSelectedSlot();
        }

        private
        void OnEnable()
        {
            // Hides the first team's first player while the slot menu is shown; a slot press or
            // back turns it on again.
            StateMachineSingleton<MenuManager>.Instance.m_aoTeams[0].m_aoPlayers[0].gameObject.SetActive(false);
            m_otournaments = m_oSeasonManager.GetSeasonTournaments;

            for (int i = 0; i < m_oSeasonManager.GetSeasonTournaments.Count; i++)
            {
                // A badge is shown only when the tournament has at least one pending notification
                // type.
                if (m_oSeasonManager.GetSeasonTournaments[i].m_oPendingSeasonNotificationTypes != null && m_oSeasonManager.GetSeasonTournaments[i].m_oPendingSeasonNotificationTypes.Count > 0)
                {
                    m_oNotificationImages[i].gameObject.SetActive(true);
                }
                else
                {
                    m_oNotificationImages[i].gameObject.SetActive(false);
                }
            }

            if (m_otournaments == null)
            {
                Debug.LogError("SEASON TOURNS ARE NULL");
            }

            SetSaveFilesInformation();
        }

        /// <summary>
        /// Gives every button a tournament, then fills each slot's texts, icon and badge, restages
        /// the selected slot and saves. It is also handed to DataSlotDeleterUI as a callback so the
        /// dialog can rebuild the buttons.
        /// </summary>
        private void SetSaveFilesInformation()
        {
            for (int i = 0; i < m_oSeasonMenuButtons.Length; i++)
            {
                SeasonTournament oTournament;
                if (m_otournaments.Count > 0 && i < m_otournaments.Count)
                {
                    oTournament = m_otournaments[i];
                }
                else
                {
                    // A slot past the list's end gets a new SeasonTournament; one is added each
                    // iteration, so the list grows in slot order and index i stays valid.
                    m_otournaments.Add(new SeasonTournament());
                    oTournament = m_otournaments[i];
                }

                Image playingTeamImage = m_oPlayingTeamImages[i];

                // A NonStarted slot hides its icon and badge and shows the new-season label.
                if (oTournament.m_eSeasonTournamentState == eSeasonTournamentState.NonStarted)
                {
                    playingTeamImage.gameObject.SetActive(false);
                    m_oButtonsTexts[i].m_oTexts.ForEach(text =>
                    {
                        text.text = Localization.getTranslation("menus_ui", "season_menu_new");
                    });
                    m_oNotificationImages[i].gameObject.SetActive(false);
                }
                else
                {
                    m_oButtonsTexts[i].m_oTexts.ForEach(text =>
                    {
                        text.text = m_otournaments[i].GetStateString();
                    });

                    // Finds the team whose unique id matches the slot's playing team and loads its
                    // references before reading its icon.
                    BasketTeam eTeam = m_oBasketTeamManager.getTeams().FirstOrDefault(team => team.m_iTeamUniqueId == oTournament.m_iPlayingTeamID);
                    eTeam.loadReferences();
                    playingTeamImage.gameObject.SetActive(true);
                    m_oPlayingTeamImages[i].sprite = eTeam.getIcon();
                }


            }

            // Restages the scene for the current slot, which is 0 until a button has been
            // selected.
            CheckSelectedSlot();

            // Saves after the list may have grown with new, unstarted slots.
            SaveManager.save();
        }

        /// <summary>
        /// With the delete flag set, a started slot opens the delete dialog and an unstarted one
        /// does nothing. Otherwise both first-team players are shown, the slot is stored in
        /// SeasonManager, and NEW_SEASON or CONTINUE_SEASON fires depending on the slot's state.
        /// </summary>
        public
            void OnSeasonButtonPressed(int iIndex)
        {
            if (m_bPressedDelete)
            {
                m_bPressedDelete = false;
                if (m_otournaments[iIndex].m_eSeasonTournamentState == eSeasonTournamentState.NonStarted)
                {
                    return;
                }

                SetDataSlotDeleterUI(iIndex);
                return;
            }

            TeamEntity team = StateMachineSingleton<MenuManager>.Instance.m_aoTeams[0];
            team.m_aoPlayers[0].gameObject.SetActive(true);
            team.m_aoPlayers[1].gameObject.SetActive(true);
            SceneSingleton<SeasonManager>.Instance.SetSelectedSeasonTournamentSlot(iIndex);
            SceneSingleton<EventManager>.Instance.TriggerEvent(m_otournaments[iIndex].m_eSeasonTournamentState == eSeasonTournamentState.NonStarted ? "NEW_SEASON" : "CONTINUE_SEASON");

            BasketTeam oPlayerTeam = SceneSingleton<BasketTeamManager>.Instance.getTeam(m_otournaments[iIndex].m_iPlayingTeamID);

            List<BasketTeam> oProtectedTeams = new List<BasketTeam>();

            //Se añaden a una lista de equipos usados en todas las partidas y camrapañas guardados
            m_otournaments.ForEach(tournament =>
            {
                if (tournament.m_eSeasonTournamentState != eSeasonTournamentState.NonStarted)
                {
                    // addIfNotContains keeps each team once even when several slots use it.
                    oProtectedTeams.addIfNotContains(SceneSingleton<BasketTeamManager>.Instance.getTeam(tournament.m_iPlayingTeamID));
                }
            });

            //Se eliminan todods los equipos que no estan siendo ni usados en la campaña ni partida seleccionados
            oProtectedTeams.ForEach(oTeam =>
            {
                // For a new season every collected team is unloaded; when continuing, only the
                // selected slot's team stays loaded.
                if (m_otournaments[iIndex].m_eSeasonTournamentState == eSeasonTournamentState.NonStarted || oTeam.m_oData.m_iTeamUniqueId != m_otournaments[iIndex].m_iPlayingTeamID)
                {
                    oTeam.unloadReferences();
                }
            });
        }

        private
        void Update()
        {
            // While the delete dialog is open, this menu ignores cancel and delete input.
            if (m_oDataSlotDeleterUI.gameObject.activeInHierarchy) return;

            UpdateSeasonUI();
        }

        private
        void UpdateSeasonUI()
        {
            // Back restores the player hidden in OnEnable, leaves the menu and forgets the staged
            // team, so the court is set again on return.
            if (m_oRewiredManager.GetMenuPlayerActionDown("UICancel"))
            {
                StateMachineSingleton<MenuManager>.Instance.m_aoTeams[0].m_aoPlayers[0].gameObject.SetActive(true);
                SceneSingleton<EventManager>.Instance.TriggerEvent("BACK");
                m_oLastSelectedTeam = null;
                return;
            }

            // UIDelete is read from player 0 only; the focused button is clicked with the delete
            // flag set, so a click that reaches OnSeasonButtonPressed takes its delete path.
            if (m_oRewiredManager.GetActionDown(0, "UIDelete"))
            {
                m_bPressedDelete = true;
                m_oSelectevButton = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
                m_oSelectevButton.onClick.Invoke();
            }
        }

        /// <summary>
        /// Stages the menu scene for the selected slot. Navigation shows only SELECT for an
        /// unstarted slot and SELECT plus MOVE otherwise. For a started slot, the team's avatar
        /// goes on the first team's second player at a fixed pose, the crowd uses that team for
        /// both sides, and the court is reset only when the team differs from the last one.
        /// </summary>
        private
        void CheckSelectedSlot()
        {
            SceneSingleton<InGameUI>.Instance.showFakeShadow(false);
            eSeasonTournamentState eState = m_otournaments[m_iSelectedSlot].m_eSeasonTournamentState;
            MenuNavigation.Button buttons = eState == eSeasonTournamentState.NonStarted ? MenuNavigation.Button.SELECT : MenuNavigation.Button.SELECT | MenuNavigation.Button.MOVE;
            SceneSingleton<MenuNavigation>.Instance.setButtons(buttons);
            BasketTeam eLastSelectedTeam = SceneSingleton<BasketTeamManager>.Instance.getTeam(m_otournaments[m_iSelectedSlot].m_iPlayingTeamID);

            bounce.PlayerEntity playerEntity = bounce.StateMachineSingleton<bounce.MenuManager>.Instance.m_aoTeams[0].m_aoPlayers[1];

            if (eState == eSeasonTournamentState.NonStarted)
            {
                playerEntity.gameObject.SetActive(false);
            }
            else
            {
                playerEntity.gameObject.SetActive(true);

                eLastSelectedTeam.setAvatar(1, playerEntity.m_oAvatar);
                playerEntity.m_oPlayerVisual.showAwardsBall(false, true);
                // Fixed world position and 112-degree Y rotation for the preview player.
                playerEntity.transform.position = new UnityEngine.Vector3(-5.8f, 0f, 0.48f);
                playerEntity.transform.rotation = UnityEngine.Quaternion.Euler(0, 112f, 0);
                SceneSingleton<CrowdManager>.Instance.setTeams(eLastSelectedTeam, eLastSelectedTeam);
                if (eLastSelectedTeam != m_oLastSelectedTeam)
                {
                    SceneSingleton<CourtManager>.Instance.setTeam(eLastSelectedTeam);
                    m_oLastSelectedTeam = eLastSelectedTeam;
                }

                // Runs after the avatar, position and rotation are set.
                playerEntity.initialize();


            }
        }

        private void SetDataSlotDeleterUI(int iSlotIndex)
        {
            // Passes the slot index and the callbacks; the null fills one callback slot whose
            // meaning DataSlotDeleterUI defines.
            m_oDataSlotDeleterUI.SetOnDeleteActions(
                iSlotIndex,
                OnSlotDeleted,
                null,
                OnSlotNoDeleted,
                SetSaveFilesInformation
            );
        }

        /// <summary>
        /// The bool argument is ignored; focus goes back to the button that started the delete.
        /// </summary>
        private void OnSlotNoDeleted(bool obj)
        {
            m_oSelectevButton.Select();
        }

        /// <summary>
        /// Focus is returned first, then SeasonManager deletes the slot's data.
        /// </summary>
        private void OnSlotDeleted(int iIndex)
        {
            m_oSelectevButton.Select();
            SceneSingleton<SeasonManager>.Instance.DeleteSeasonSlot(iIndex);
        }
    }
}
