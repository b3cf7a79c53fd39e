/*
 * Runs an avatar customization screen on a preview model. Once avatar resources have loaded, it
 * builds the category panels and sliders. Each activation loads either a new randomized avatar (id
 * 0) or a clone of a stored one into a working copy. Panel edits, the nickname picker and the
 * number editor update that copy or the model and set a dirty flag that shows the dirty markers.
 * Saving copies the model's values into the copy and gives a clone to the avatar manager. The
 * externally driven per-frame update handles rotation, the top buttons and cancel; on the main
 * screen, cancel either asks about saving or exits after a half-second delay.
 */
using System.Collections;
using System.Collections.Generic;
using RTLTMPro;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace bounce
{
    public class AvatarEditor : SceneSingleton<AvatarEditor>
    {
        [SerializeField]
        public SuperAvatar m_oAvatarPlayer;
        [SerializeField]
        RTLTextMeshPro m_oNumber;
        [SerializeField]
        RTLTextMeshPro m_oNickname;
        /// <summary>
        /// Shown by activate and hidden half a second after the editor exits.
        /// </summary>
        [SerializeField]
        GameObject[] m_aoShowHide;
        [SerializeField]
        GameObject[] m_categoriesScreens;
        [SerializeField]
        GameObject m_mainScreen;
        [SerializeField]
        GameObject m_modifiers;
        [SerializeField]
        GameObject m_modifiers2Tabs;
        [SerializeField]
        GameObject m_modifiers3Tabs;
        [SerializeField]
        ModifierSlider[] m_modifierSliders;
        /// <summary>
        /// Filled in onLoadDone from the menu canvases under the main screen; enableMainButtons
        /// toggles these while a picker is open.
        /// </summary>
        List<Selectable> m_aoMainMenuSelectables = new List<Selectable>();
        MenuCanvas[] m_aoMenuCanvas;
        /// <summary>
        /// Working copy of the avatar being edited; for an existing avatar, activate replaces it
        /// with a clone of the stored one.
        /// </summary>
        AvatarData m_oAvatarPlayerData = new AvatarData();
        /// <summary>
        /// Built in onLoadDone from each screen's CustomizableCategory; if two screens share a
        /// category, the later one overwrites the earlier.
        /// </summary>
        Dictionary<CustomizableCategoriesEnum, GameObject> m_doCategoriesScreens = new Dictionary<CustomizableCategoriesEnum, GameObject>();

        [SerializeField]
        GameObject[] m_aoDirtyMarkers;
        /// <summary>
        /// Unsaved-changes flag; decides whether cancel on the main screen opens the save
        /// confirmation or exits directly.
        /// </summary>
        bool m_bDirty;

        [SerializeField]
        BasicLocalize m_oConfirmationMessage;

        /// <summary>
        /// Category screen opened last by SetCategory; cancel hides it.
        /// </summary>
        GameObject m_oCurrentPanel;
        bool m_bInMainScreen = true;

        /// <summary>
        /// Kept so activate can stop a pending hide from a previous exit before showing the screen
        /// again.
        /// </summary>
        Coroutine m_oTransitionDisabler;

        /// <summary>
        /// Rest pose captured in onLoadDone; activate, R3 and closing the number editor restore it.
        /// </summary>
        Vector3 m_oAvatarPosition;
        Quaternion m_oAvatarRotation;

        /// <summary>
        /// Set by selectAvatar; 0 means activate creates a new randomized avatar instead of loading
        /// one.
        /// </summary>
        int m_iAvatarUniqueId;

        bool m_bLoadDone = false;
        /// <summary>
        /// fSpinX is only ever -1, 0 or 1, so one spin button alone passes this threshold, while
        /// both together cancel to 0.
        /// </summary>
        float m_fStickThreshold = 0.45f;

        public override void Awake()
        {
            base.Awake();
            // Runs setup now if resources are already loaded; the flag keeps this from repeating
            // setup that onLoadDone already did.
            if (!m_bLoadDone && SceneSingleton<AvatarResources>.Instance.m_bLoadDone)
            {
                onLoadDone();
            }
        }

        /// <summary>
        /// Done once after resources load: initializes the model, collects the main-menu
        /// selectables, maps and initializes the category screens, and records the rest pose last,
        /// after all panels are set up.
        /// </summary>
        public void onLoadDone()
        {
            m_bLoadDone = true;

            m_oAvatarPlayer.InitAvatar();

            // Includes inactive canvases, but the selectable search below omits the flag, so it
            // finds only active selectables.
            m_aoMenuCanvas = m_mainScreen.GetComponentsInChildren<MenuCanvas>(true);
            for (int i = 0; i < m_aoMenuCanvas.Length; i++)
            {
                m_aoMainMenuSelectables.AddRange(m_aoMenuCanvas[i].transform.GetComponentsInChildren<Selectable>());
            }

            for (int i = 0; i < m_categoriesScreens.Length; i++)
            {
                // Every category screen must carry a CustomizableCategory component; otherwise
                // this line throws.
                m_doCategoriesScreens[m_categoriesScreens[i].GetComponent<CustomizableCategory>().category] = m_categoriesScreens[i];
            }

            for (int i = 0; i < m_categoriesScreens.Length; i++)
            {
                // Panels are found even when inactive, but only components that are enabled get
                // initialized.
                AssetPanel[] assetPanels = m_categoriesScreens[i].GetComponentsInChildren<AssetPanel>(true);
                for (int j = 0; j < assetPanels.Length; j++)
                {
                    if (assetPanels[j].enabled)
                        assetPanels[j].initPanel();
                }

                // Color panels are read from the screen object itself, not its children.
                ColorsPanel[] colorPanels = m_categoriesScreens[i].GetComponents<ColorsPanel>();
                for (int j = 0; j < colorPanels.Length; j++)
                {
                    if (colorPanels[j].enabled)
                        colorPanels[j].InitColorsPanel();
                }

                CustomizationSlider[] customizationSliders = m_categoriesScreens[i].GetComponentsInChildren<CustomizationSlider>(true);
                for (int j = 0; j < customizationSliders.Length; j++)
                {
                    customizationSliders[j].InitSlider();
                }
            }

            // The modifier sliders are shared by all categories; SetupModifiers later picks which
            // ones show.
            for (int i = 0; i < m_modifierSliders.Length; i++)
            {
                ModifierSlider mod_slider = m_modifierSliders[i];
                mod_slider.InitSlider();
            }

            m_oAvatarPosition = m_oAvatarPlayer.transform.localPosition;
            m_oAvatarRotation = m_oAvatarPlayer.transform.localRotation;
        }

        public void resetSelectedAvatar()
        {
            // Id 0 makes the next activate build a new randomized avatar.
            selectAvatar(0);
        }

        public void selectAvatar(int _iAvatarUniqueId)
        {
            m_iAvatarUniqueId = _iAvatarUniqueId;
        }

        public void activate()
        {
            // Stops an exit's delayed hide that is still pending, which would otherwise hide the
            // objects shown below.
            if (m_oTransitionDisabler != null)
            {
                StopCoroutine(m_oTransitionDisabler);
            }

            for (int i = 0; i < m_aoShowHide.Length; i++)
            {
                m_aoShowHide[i].SetActive(true);
            }
            m_bInMainScreen = true;
            m_mainScreen.SetActive(true);
            SetModifiersVisible(false);
            foreach (GameObject go in m_categoriesScreens)
            {
                go.SetActive(false);
            }

            // A new avatar is randomized without animation and marked dirty at once, so leaving
            // without saving asks for confirmation.
            if (m_iAvatarUniqueId == 0)
            {
                RandomizeAvatar(false);

                m_oAvatarPlayerData.m_iAvatarUniqueId = 0;
                m_oAvatarPlayerData.m_eAvatarType = eAvatarType.EDITOR;
                setDirty();
            }
            else
            {
                // A clone, so edits stay off the manager's stored avatar until saved.
                m_oAvatarPlayerData = SceneSingleton<AvatarManager>.Instance.getAvatar(m_iAvatarUniqueId).Clone();
                m_oAvatarPlayer.SetAvatarData(m_oAvatarPlayerData, false, false, true);
            }
            setClothing();

            updateName();

            // The number layout comes from the favorite team's current jersey and its number
            // separation; the same lookup is repeated wherever the number is reapplied.
            int favoriteTeam = SaveManager.saveData.m_iFavoriteTeam;
            var team = SceneSingleton<BasketTeamManager>.Instance.getTeam(favoriteTeam);
            var jerseyIndex = team.m_oData.m_iJerseyIndex;
            m_oAvatarPlayer.setPlayerNumber(m_oAvatarPlayerData.m_iNumber, favoriteTeam,
                jerseyIndex, team.m_aoJerseys[jerseyIndex].m_fNumbersSeparation);

            m_oAvatarPlayer.transform.localPosition = m_oAvatarPosition;
            m_oAvatarPlayer.transform.localRotation = m_oAvatarRotation;

            // Start Listen to every change in the content of the Avatar Editor
            m_oAvatarPlayer.m_oOnAvatarDirty.AddListener(setDirty);

            // The dirty listener is added above on each activate; deactivate removes it.
            // UnityEvent keeps duplicate listeners, so the two calls must stay paired.
            Utils.play(m_oAvatarPlayer.GetComponent<Animator>(), "blink", false);
            m_oAvatarPlayer.GetComponent<PlayerVisual>().showMenuTrails(true);
        }

        public void deactivate()
        {
            m_oAvatarPlayer.m_oOnAvatarDirty.RemoveListener(setDirty);
            m_oAvatarPlayer.GetComponent<PlayerVisual>().showMenuTrails(false);
        }

        /// <summary>
        /// Used while a modal picker is open. Clearing the selection when disabling keeps focus off
        /// the hidden buttons. The main-screen flag follows the value.
        /// </summary>
        void enableMainButtons(bool value)
        {
            for (int i = 0; i < m_aoMenuCanvas.Length; i++)
            {
                m_aoMenuCanvas[i].enabled = value;
            }

            for (int i = 0; i < m_aoMainMenuSelectables.Count; i++)
            {
                m_aoMainMenuSelectables[i].enabled = value;
            }

            m_bInMainScreen = value;
            if (!value)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        public void SetCategory(CustomizableCategoriesEnum newCategory)
        {
            // Throws KeyNotFoundException if no screen was registered for the category in
            // onLoadDone.
            m_oCurrentPanel = m_doCategoriesScreens[newCategory];
            m_oCurrentPanel.SetActive(true);
            m_mainScreen.SetActive(false);
            m_bInMainScreen = false;
        }

        public void OnCategoryButtonPressed(CustomizableCategory category)
        {
            SetCategory(category.category);
        }

        public void SetModifiersVisible(bool bVisible)
        {
            m_modifiers.SetActive(bVisible);
        }

        /// <summary>
        /// Only a count of exactly 2 picks the two-tab bar; any other value, such as 1 or 4, shows
        /// the three-tab bar.
        /// </summary>
        public void setModifiersTabs(int _iCount = 3)
        {
            m_modifiers2Tabs.SetActive(_iCount == 2);
            m_modifiers3Tabs.SetActive(_iCount != 2);
        }

        /// <summary>
        /// For each slider, the first config entry with the same modifier type sets its control
        /// name and refreshes its value. Sliders with no match are hidden, so an empty array hides
        /// them all.
        /// </summary>
        public void SetupModifiers(AssetPanel.ModifierControls[] allowedSliders)
        {
            for (int modifierSliderIndex = 0; modifierSliderIndex < m_modifierSliders.Length; modifierSliderIndex++)
            {
                ModifierSlider modSlider = m_modifierSliders[modifierSliderIndex];

                bool activeSlider = false;
                for (int i = 0; i < allowedSliders.Length; i++)
                {
                    AssetPanel.ModifierControls modFromConfig = allowedSliders[i];
                    if (modSlider.modifierSliderType == modFromConfig.modifierType)
                    {
                        modSlider.SetControlName(modFromConfig.avatarControlName);
                        modSlider.UpdateSliderValue();
                        activeSlider = true;
                        break;
                    }
                }

                modSlider.gameObject.SetActive(activeSlider);
            }
        }

        public void OnSavePressed()
        {
            // Id 0 means this avatar has never been saved, so the achievement check runs only on
            // its first save.
            if (m_oAvatarPlayerData.m_iAvatarUniqueId == 0)
            {
                StateMachineSingleton<AchievementsManager>.Instance.checkAchievements(AchievementType.BRAND_NEW);
            }
            m_oAvatarPlayerData.values = m_oAvatarPlayer.GetAllAvatarData().values;

            // The manager receives a clone, and its returned id is written back, so the working
            // copy is no longer id 0 and a later save skips the achievement check.
            m_oAvatarPlayerData.m_iAvatarUniqueId = SceneSingleton<AvatarManager>.Instance.setAvatar(m_oAvatarPlayerData.Clone());
            SceneSingleton<AvatarManager>.Instance.saveAvatars();
            resetDirty();
        }

        /// <summary>
        /// Confirmation callback: Cancel keeps the editor open, Save saves and then exits, and any
        /// other choice exits without saving.
        /// </summary>
        public void SaveChangesClosed()
        {
            if (!SceneSingleton<ConfirmationMessage>.Instance.GetCancel())
            {
                if (SceneSingleton<ConfirmationMessage>.Instance.GetSave())
                {
                    OnSavePressed();
                }
                backToMainMenu();
            }
        }

        public bool isDirty()
        {
            return m_bDirty;
        }

        public void setDirty()
        {
            m_bDirty = true;
            for (int i = 0; i < m_aoDirtyMarkers.Length; i++)
                m_aoDirtyMarkers[i].SetActive(true);
        }

        public void resetDirty()
        {
            m_bDirty = false;
            for (int i = 0; i < m_aoDirtyMarkers.Length; i++)
                m_aoDirtyMarkers[i].SetActive(false);
        }

        public void updateName()
        {
            m_oNickname.text = m_oAvatarPlayerData.getNickname();

            // A number of -1 is shown as "00".
            if (m_oAvatarPlayerData.m_iNumber == -1)
            {
                m_oNumber.text = "00";
            }
            else
            {
                m_oNumber.text = m_oAvatarPlayerData.m_iNumber.ToString();
            }
        }

        public void onNicknamePressed()
        {
            // Disabling this component makes updateAvatarEditor return early while the picker is
            // open; onNicknameClosed turns it back on and removes both listeners.
            enabled = false;
            enableMainButtons(false);

            SceneSingleton<EventManager>.Instance.StartListening("NicknameSelected", onNicknameSelected);
            SceneSingleton<EventManager>.Instance.StartListening("NicknameClosed", onNicknameClosed);
            SceneSingleton<NicknameSelector>.Instance.show(m_oAvatarPlayerData.m_iNicknameIndex);
        }

        public void onNicknameSelected()
        {
            int newNicknameIndex = SceneSingleton<NicknameSelector>.Instance.m_iSelectedIndex;
            // Marks dirty only when the index actually changes; the picker is closed either way.
            if (newNicknameIndex != m_oAvatarPlayerData.m_iNicknameIndex)
            {
                m_oAvatarPlayerData.m_iNicknameIndex = newNicknameIndex;
                setDirty();
                updateName();
            }
            onNicknameClosed();
        }

        public void onNicknameClosed()
        {
            enabled = true;
            enableMainButtons(true);
            SceneSingleton<EventManager>.Instance.StopListening("NicknameSelected", onNicknameSelected);
            SceneSingleton<EventManager>.Instance.StopListening("NicknameClosed", onNicknameClosed);
        }

        public void onNumberPressed()
        {
            // Turns the model half a turn around Y from its rest rotation while the number editor
            // is open; onNumberClosed restores the rest rotation.
            m_oAvatarPlayer.transform.localRotation = m_oAvatarRotation * Quaternion.Euler(0.0f, 180.0f, 0.0f); ;
            enabled = false;
            enableMainButtons(false);
            SceneSingleton<EventManager>.Instance.StartListening("NumberSelected", onNumberSelected);
            SceneSingleton<EventManager>.Instance.StartListening("NumberChanged", onNumberChanged);
            SceneSingleton<EventManager>.Instance.StartListening("NumberClosed", onNumberClosed);
            SceneSingleton<NumberEditor>.Instance.show(m_oAvatarPlayerData.m_iNumber);
        }

        /// <summary>
        /// Live preview: the model shows the editor's current number, but the working copy keeps
        /// the old one until onNumberSelected, so updateName still shows the stored number.
        /// Invoking the dirty event also calls setDirty through the activate listener.
        /// </summary>
        public void onNumberChanged()
        {
            int favoriteTeam = SaveManager.saveData.m_iFavoriteTeam;
            var team = SceneSingleton<BasketTeamManager>.Instance.getTeam(favoriteTeam);
            var jerseyIndex = team.m_oData.m_iJerseyIndex;
            m_oAvatarPlayer.setPlayerNumber(SceneSingleton<NumberEditor>.Instance.m_iNumber, favoriteTeam, 
				SceneSingleton<BasketTeamManager>.Instance.getTeam(favoriteTeam).m_oData.m_iJerseyIndex, team.m_aoJerseys[jerseyIndex].m_fNumbersSeparation);

            setDirty();
            updateName();
            m_oAvatarPlayer?.m_oOnAvatarDirty?.Invoke();
        }

        public void onNumberSelected()
        {
            // The new number is stored only here. onNumberClosed then redraws the stored number,
            // so closing without selecting reverts the previewed one.
            int newNumber = SceneSingleton<NumberEditor>.Instance.m_iNumber;
            if (newNumber != m_oAvatarPlayerData.m_iNumber)
            {
                m_oAvatarPlayerData.m_iNumber = newNumber;
            }
            onNumberClosed();
        }

        public void onNumberClosed()
        {
            int favoriteTeam = SaveManager.saveData.m_iFavoriteTeam;
            var team = SceneSingleton<BasketTeamManager>.Instance.getTeam(favoriteTeam);
            var jerseyIndex = team.m_oData.m_iJerseyIndex;
            m_oAvatarPlayer.setPlayerNumber(m_oAvatarPlayerData.m_iNumber, favoriteTeam,
                SceneSingleton<BasketTeamManager>.Instance.getTeam(favoriteTeam).m_oData.m_iJerseyIndex, team.m_aoJerseys[jerseyIndex].m_fNumbersSeparation);

            // Marks dirty whether or not the number changed.
            setDirty();
            updateName();
            m_oAvatarPlayer.transform.localRotation = m_oAvatarRotation;
            enabled = true;
            enableMainButtons(true);
            SceneSingleton<EventManager>.Instance.StopListening("NumberSelected", onNumberSelected);
            SceneSingleton<EventManager>.Instance.StopListening("NumberChanged", onNumberChanged);
            SceneSingleton<EventManager>.Instance.StopListening("NumberClosed", onNumberClosed);
        }

        public void OnRandomPressed()
        {
            RandomizeAvatar();
        }

        /// <summary>
        /// Randomizes the model, copies its values into the working copy, picks a random nickname
        /// index and number, then reapplies the jersey and number layout. activate passes false to
        /// skip the animation.
        /// </summary>
        void RandomizeAvatar(bool _bAnimate = true)
        {
            SceneSingleton<AvatarRandomizer>.Instance.randomizeAvatar(m_oAvatarPlayer, _bAnimate);
            m_oAvatarPlayerData.values = m_oAvatarPlayer.GetAllAvatarData().values;

            m_oAvatarPlayerData.m_iNicknameIndex = RandomUtils.getRandomIndex(Localization.getNicknames());
            m_oAvatarPlayerData.m_iNumber = RandomUtils.rangeInt(0, 99);

            // Number 69 on a player's jersey is considered offensive
            if (m_oAvatarPlayerData.m_iNumber == 69)
                m_oAvatarPlayerData.m_iNumber = 24;

            updateName();
            setClothing();

            int favoriteTeam = SaveManager.saveData.m_iFavoriteTeam;
            var selectedTeam = SceneSingleton<BasketTeamManager>.Instance.getTeam(favoriteTeam);
            var jerseyIndex = selectedTeam.m_oData.m_iJerseyIndex;
            m_oAvatarPlayer.setPlayerNumber(m_oAvatarPlayerData.m_iNumber, favoriteTeam,
                SceneSingleton<BasketTeamManager>.Instance.getTeam(favoriteTeam).m_oData.m_iJerseyIndex, selectedTeam.m_aoJerseys[jerseyIndex].m_fNumbersSeparation);
        }

        void updateBack()
        {
            // On a category screen, cancel returns to the main screen and hides the modifiers; on
            // the main screen, it exits or asks about unsaved changes.
            if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UICancel"))
            {
                if (m_bInMainScreen)
                {
                    if (m_bDirty)
                    {
                        // The dialog calls SaveChangesClosed when answered.
                        SceneSingleton<ConfirmationMessage>.Instance.AddMessage(m_oConfirmationMessage.getText(), SaveChangesClosed, ConfirmationMessage.ConfirmationButtons.SaveIgnoreCancel);
                    }
                    else
                    {
                        backToMainMenu();
                    }
                }
                else
                {
                    m_oCurrentPanel.SetActive(false);
                    m_mainScreen.SetActive(true);
                    m_bInMainScreen = true;
                    SetModifiersVisible(false);

                    AudioHelper.PlayUIBack();
                }
            }
        }

        void backToMainMenu()
        {
            // The exit event fires at once, but the show/hide objects go away only after 0.5
            // seconds; the handle lets a quick re-activate cancel that.
            SceneSingleton<EventManager>.Instance.TriggerEvent("AvatarEditorExit");
            m_oTransitionDisabler = StartCoroutine(disableScreenAfterTime(0.5f));
        }
        IEnumerator disableScreenAfterTime(float fTime)
        {
            // With zero or a negative time, the hide runs right away inside StartCoroutine.
            if (fTime > 0.0f)
            {
                yield return new WaitForSeconds(fTime);
            }
            for (int i = 0; i < m_aoShowHide.Length; i++)
            {
                m_aoShowHide[i].SetActive(false);
            }
        }

        void updateAvatarMoveAndRotate()
        {
            // While R3 reports active, the pose is reset every frame.
            if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerAction("R3"))
            {
                m_oAvatarPlayer.transform.localPosition = m_oAvatarPosition;
                m_oAvatarPlayer.transform.localRotation = m_oAvatarRotation;
            }

            // Left alone gives -1 and turns the model +180 degrees per second; right alone gives
            // +1 and turns it -180; both give 0 and no turn. At 60 fps that is 3 degrees per
            // frame.
            float fSpinX = (SceneSingleton<RewiredManager>.Instance.GetActionAnyPlayer("UIPageLeft") ? -1 : 0) + (SceneSingleton<RewiredManager>.Instance.GetActionAnyPlayer("UIPageRight") ? 1 : 0);
            if (Mathf.Abs(fSpinX) > m_fStickThreshold)
            {
                m_oAvatarPlayer.transform.Rotate(0.0f, -180.0f * fSpinX * Time.deltaTime, 0.0f);
            }
        }

        public void GenderChanged()
        {
            setClothing();

            // update Avatar number once sex changed (because diff jerseys)
            int favoriteTeam = SaveManager.saveData.m_iFavoriteTeam;
            var team = SceneSingleton<BasketTeamManager>.Instance.getTeam(favoriteTeam);
            var jerseyIndex = team.m_oData.m_iJerseyIndex;
            m_oAvatarPlayer.setPlayerNumber(m_oAvatarPlayerData.m_iNumber, favoriteTeam,
                SceneSingleton<BasketTeamManager>.Instance.getTeam(favoriteTeam).m_oData.m_iJerseyIndex, team.m_aoJerseys[jerseyIndex].m_fNumbersSeparation);
            // Also refreshes the labels and marks the avatar dirty.
            setDirty();
            updateName();
        }

        void setClothing()
        {
            // Dresses the model in the favorite team's jersey.
            m_oAvatarPlayer.SetTeamData(SceneSingleton<BasketTeamManager>.Instance.getTeam(SaveManager.saveData.m_iFavoriteTeam).getJersey());
        }

        public void updateAvatarEditor()
        {
            // False while a nickname or number picker is open; onNicknamePressed and
            // onNumberPressed clear it.
            if (!enabled)
            {
                return;
            }

            // Category screens update the top buttons, and the main screen allows rotating the
            // model; both check cancel afterwards.
            if (!m_bInMainScreen)
            {
                SceneSingleton<TopButtons>.Instance.update();
            }
            else
            {
                updateAvatarMoveAndRotate();
            }
            updateBack();
        }
    }
}
