/*
 * Behaviours for the menu state machine, each attached to a State and driven through its activate,
 * update and deactivate calls. Boot, init and rookie checks choose the first screens from the
 * saved favourite team, which is 0 when none is set. Other behaviours handle scrolling text,
 * videos, back input, avatar selection and team selection. Switching happens through changeToMe,
 * changeState or BackToPreviousState, and the targets are usually serialized State references.
 * Several behaviours set a flag in an event callback or in activate and act on it during the next
 * update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

namespace bounce
{
    /// <summary>
    /// A menu screen: its m_screen object shows while the state runs.
    /// </summary>
    public class MenuScreenState : State
    {
        public GameObject m_screen;

        /// <summary>
        /// The screen is shown before the base activation runs, so base logic and behaviours see an
        /// active screen object.
        /// </summary>
        public override void activate()
        {
            m_screen.SetActive(true);
            base.activate();
        }

        public override void deactivate()
        {
            // The base deactivation runs first, and only then is the screen object hidden.
            base.deactivate();
            m_screen.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the boot objects one after another for m_fTransitionTime each, then moves to the next
    /// sibling state. When m_active is false, it moves on at once.
    /// </summary>
    public class BootFlowBehavior : Behavior
    {
        [SerializeField] private bool m_active;
        [SerializeField] private float m_fTransitionTime;
        [SerializeField] private List<GameObject> m_oBootFlowObjets;

        public override void activate()
        {
            base.activate();
            if (m_active)
            {
                StartCoroutine(TransitionBetweenObjects());
            }
            else
            {
                UnityUtils.getNextSibling(this.transform).changeToMe();
            }
        }

        /// <summary>
        /// With three objects and a transition time of 2 s, each object is visible for 2 s. The
        /// sibling state starts after about 6 s.
        /// </summary>
        IEnumerator TransitionBetweenObjects()
        {
            Queue<GameObject> objList = new Queue<GameObject>(m_oBootFlowObjets);
            // The list must hold at least one object, because Dequeue on an empty queue throws.
            GameObject oLastObj = objList.Dequeue();
            oLastObj.SetActive(true);

            while (objList.Count != 0)
            {
                yield return new WaitForSeconds(m_fTransitionTime);
                oLastObj.SetActive(false);
                oLastObj = objList.Dequeue();
                oLastObj.SetActive(true);
            }

            // The last object also gets a full interval before it is hidden and control passes on.
            yield return new WaitForSeconds(m_fTransitionTime);
            oLastObj.SetActive(false);
            UnityUtils.getNextSibling(this.transform).changeToMe();
        }

        public override void deactivate()
        {

        }

    }

    /// <summary>
    /// Sends a player with no saved favourite team (id 0) to the rookie state and everyone else to
    /// the main menu, on the first update after activation.
    /// </summary>
    public class CheckRookiePlayer : Behavior
    {
        [SerializeField] private State m_oRookieState;
        [SerializeField] private State m_oMainMenu;

        public override void activate()
        {
            base.activate();

            //make sure that the controllers are in the default mapping set
            SceneSingleton<GameCommon>.Instance.resetControllerForMenu();
        }

        public override void update()
        {
            
            if (SaveManager.saveData.m_iFavoriteTeam == 0)
            {
                m_oRookieState.changeToMe();
            }
            else
            {
                m_oMainMenu.changeToMe();
            }
        }
    }


    /// <summary>
    /// Auto-scrolls the credits text from top to bottom. Holding UIDown switches to the player
    /// scroll speed.
    /// </summary>
    public class CreditsBehavior : Behavior
    {
        [SerializeField] private ScrollRect m_oScrollRect;
        [SerializeField] private State m_oSettingsState;
        [SerializeField] private float m_fScrollSpeed;
        [SerializeField] private float m_fScrollSpeedByPlayer;
        [SerializeField] private Canvas m_oCanvas;

        [SerializeField] private List<CreditsSettings> m_oaCreditsSettings = new List<CreditsSettings>();

        /// <summary>
        /// Makes update reset the scroll position once more, one frame after the text is filled.
        /// </summary>
        private bool m_bJustCreated;
        /// <summary>
        /// Once set, later activations skip copying the team name assets into the text fields and
        /// only reset the scroll position.
        /// </summary>
        private bool m_bJustLoaded;
        private float m_fActualSpeed;

        [System.Serializable]
        public class CreditsSettings
        {
            public TextAsset m_oTeamNames;
            public RTLTMPro.RTLTextMeshPro m_oCreditsText;
        }

        public override void activate()
        {
            base.activate();
            m_oCanvas.gameObject.SetActive(true);

            LayoutRebuilder.MarkLayoutForRebuild(m_oScrollRect.content);
            m_oScrollRect.verticalNormalizedPosition = 1f;

            // The text fields keep the content copied on the first activation, so copying again is
            // not needed.
            if (m_bJustLoaded)
            {
                return;
            }

            for (int i = 0; i < m_oaCreditsSettings.Count; i++)
            {
                CreditsSettings oSettings = m_oaCreditsSettings[i];
                oSettings.m_oCreditsText.text = oSettings.m_oTeamNames.text;
            }

            m_bJustCreated = true;
            m_bJustLoaded = true;
        }

        public override void update()
        {
            base.update();

            // Setting the top position before and after the layout rebuild keeps the view at the
            // top after the newly filled text changes the content height.
            if (m_bJustCreated)
            {
                m_oScrollRect.verticalNormalizedPosition = 1f;
                LayoutRebuilder.MarkLayoutForRebuild(m_oScrollRect.content);
                m_oScrollRect.verticalNormalizedPosition = 1f;
                m_bJustCreated = false;
            }

            // Reads player 0 only.
            m_fActualSpeed = SceneSingleton<RewiredManager>.Instance.GetAction(0, "UIDown") ? m_fScrollSpeedByPlayer : m_fScrollSpeed;
            // verticalNormalizedPosition runs from 1 at the top to 0 at the bottom. At a speed of
            // 0.05, going from 1 to 0 takes 20 s.
            m_oScrollRect.verticalNormalizedPosition -= m_fActualSpeed * Time.deltaTime;
            // Clamps at the bottom, so the credits stop there instead of scrolling past the end.
            if (m_oScrollRect.verticalNormalizedPosition < 0) m_oScrollRect.verticalNormalizedPosition = 0;

            LayoutRebuilder.MarkLayoutForRebuild(m_oScrollRect.content);
        }

        public override void deactivate()
        {
            base.deactivate();
            m_oScrollRect.verticalNormalizedPosition = 1f;
            LayoutRebuilder.MarkLayoutForRebuild(m_oScrollRect.content);
        }
    }

    /// <summary>
    /// Lets player 0 scroll the EULA text, which starts at the top, up or down at m_fScrollSpeed.
    /// </summary>
    public class EulaBehaviour : Behavior
    {
        [SerializeField] private Transform m_oParent;
        [SerializeField] private ScrollRect m_oScrollRect;
        [SerializeField] private State m_oSettingsState;
        [SerializeField] private RTLTMPro.RTLTextMeshPro m_oEulaText;
        [SerializeField] private float m_fScrollSpeed = 0.2f;

        private GameObject m_oLastEula;
        private bool m_bJustLoaded;
        /// <summary>
        /// The scroll direction for this frame: +1 moves up, -1 moves down, and 0 stays still.
        /// </summary>
        private int m_iMultiplayer;

        public override void activate()
        {
            m_bJustLoaded = true;
            // The view is first placed at the bottom. On the first update, Reset moves it to the
            // top.
            m_oScrollRect.verticalNormalizedPosition = 0f;
            LayoutRebuilder.MarkLayoutForRebuild(m_oScrollRect.content);
            // The speed is reset on each activation, overriding any inspector value after the
            // first one.
            m_fScrollSpeed = 0.2f;
            base.activate();
        }

        public override void update()
        {
            base.update();

            // Runs once per activation, because Reset clears m_bJustLoaded.
            if (m_bJustLoaded)
            {
                Reset();
            }

            // With UIUp held, the position rises here and again in the shared step below through
            // direction +1, so it moves up by twice m_fScrollSpeed * deltaTime per frame.
            if (SceneSingleton<RewiredManager>.Instance.GetAction(0, "UIUp"))
            {
                m_oScrollRect.verticalNormalizedPosition += (m_fScrollSpeed * Time.deltaTime);
                m_iMultiplayer = 1;
                if (m_oScrollRect.verticalNormalizedPosition < 0) m_oScrollRect.verticalNormalizedPosition = 0;
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetAction(0, "UIDown"))
            {
                m_iMultiplayer = -1;
            }
            else
            {
                m_iMultiplayer = 0;
            }

            // At speed 0.2, holding UIDown lowers the position by 0.2 per second, so a full
            // top-to-bottom pass takes 5 s.
            m_oScrollRect.verticalNormalizedPosition += (m_fScrollSpeed * m_iMultiplayer * Time.deltaTime);
            if (m_oScrollRect.verticalNormalizedPosition < 0) m_oScrollRect.verticalNormalizedPosition = 0;

            LayoutRebuilder.MarkLayoutForRebuild(m_oScrollRect.content);
        }

        private void Reset()
        {
            m_oScrollRect.verticalNormalizedPosition = 1f;
            LayoutRebuilder.MarkLayoutForRebuild(m_oScrollRect.content);
            m_bJustLoaded = false;
        }

        public override void deactivate()
        {
            base.deactivate();
        }

    }

    /// <summary>
    /// On activation, tells RewiredManager that the splash screen was reached. It shows m_oScreen
    /// only when there is no menu player yet.
    /// </summary>
    public class InitBehavior : Behavior
    {
        [SerializeField] private GameObject m_oScreen;

        private bool m_bDone;
        

        public override void activate()
        {
            base.activate();

            SceneSingleton<RewiredManager>.Instance.splashScreenReached();

            m_oScreen.SetActive(!SceneSingleton<RewiredManager>.Instance.HasMenuPlayer());
            m_bDone = false;
        }

        public override void update()
        {
            base.update();

            // The narration and team setup run once per activation, on the first update.
            if(!m_bDone)
            {
                m_bDone = true;
                // A saved favourite team gets the first-message narration and is placed on the
                // court. With no favourite (0), the rookie welcome plays instead.
                if(SaveManager.saveData.m_iFavoriteTeam != 0)
                {
                    SignalBus.AbstractFire(new UINarrationEvent(UINarratorBehaviour.UINarratorBehaviourType.FirstMessage));
                    SceneSingleton<CourtManager>.Instance.setTeam(SceneSingleton<BasketTeamManager>.Instance.getTeam(SaveManager.saveData.m_iFavoriteTeam));
                }
                else
                {
                    SignalBus.AbstractFire(new UINarrationEvent(UINarratorBehaviour.UINarratorBehaviourType.WelcomeRookie));
                }
            }
        }
    }

    /// <summary>
    /// Returns the owning state to its previous state on UICancel, UISubmit (when enabled) or a
    /// named event, after an optional delay.
    /// </summary>
    public class MenuBackBehavior : Behavior
    {
        /// <summary>
        /// An empty name means no event listener is registered. A non-empty name is subscribed in
        /// activate and unsubscribed in deactivate.
        /// </summary>
        public string m_listenToEvent = "";
        public bool m_bReadPadCancel = true;
        public bool m_bReadPadAccept = false;
        public float m_fDelay = 0;

        bool m_bBackPressed = false;

        public override void activate()
        {
            base.activate();
            if(m_listenToEvent.Length > 0)
            {
                SceneSingleton<EventManager>.Instance.StartListening(m_listenToEvent, BackPressed);
            }
        }

        public void BackPressed()
        {
            m_bBackPressed = true;
        }

        public override void update()
        {
            // Input is ignored until the state has run for m_fDelay; with the default of 0, it is
            // read at once.
            if(m_oState.m_fTimer < m_fDelay)
            {
                return;
            }

            if(m_bBackPressed || (m_bReadPadCancel && SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UICancel"))
                || (m_bReadPadAccept && SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UISubmit")))
            {
                // The flag is cleared before leaving, so an event received earlier does not fire
                // again on the next activation. The owning state must be a MenuScreenState,
                // otherwise the cast throws.
                m_bBackPressed = false;
                ((MenuScreenState)m_oState).BackToPreviousState();
            }
        }

        public override void deactivate()
        {
            base.deactivate();

            if (m_listenToEvent.Length > 0)
            {
                SceneSingleton<EventManager>.Instance.StopListening(m_listenToEvent, BackPressed);
            }

        }

    }

    /// <summary>
    /// Optionally starts a VideoPlayer on activation and moves to m_oOnVideoEndState when the video
    /// reaches its end (loopPointReached).
    /// </summary>
    public class PlayVideoBehavior : Behavior
    {
        [SerializeField] private VideoPlayer m_oVideoPlayer;
        [SerializeField] private State m_oOnVideoEndState;
        /// <summary>
        /// When false, the player is not started here, but the end handler is still subscribed. A
        /// video started in another way still triggers the transition.
        /// </summary>
        [SerializeField] private bool m_bPlay;

        public override void activate()
        {
            base.activate();
            if (m_bPlay)
            {
                m_oVideoPlayer.gameObject.SetActive(true);
                m_oVideoPlayer.Play();
            }
            m_oVideoPlayer.loopPointReached += OnVideoEnd;
        }

        private void OnVideoEnd(VideoPlayer oVideoPlayer)
        {
            m_oOnVideoEndState.changeToMe();
        }

        public override void deactivate()
        {
            // Unsubscribes the handler added in activate, so an end event after leaving does not
            // change state.
            m_oVideoPlayer.loopPointReached -= OnVideoEnd;
            base.deactivate();
        }
    }

    /// <summary>
    /// Waits for the SELECTED_AVATAR_EVENT. Then it moves to m_oNextState, or fires the "Back"
    /// event when no next state is set.
    /// </summary>
    public class SelectAvatarBehavior : Behavior
    {
        [SerializeField] private State m_oNextState;

        private bool m_bSelectionDone;

        public override void activate()
        {
            base.activate();

            // Cleared on every activation, so a selection from an earlier visit does not cause an
            // immediate switch.
            m_bSelectionDone = false;
            SceneSingleton<EventManager>.Instance.StartListening(SelectAvatarUI.SELECTED_AVATAR_EVENT, onAvatarSelected);
            SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Back | MenuNavigation.Button.Favorite | MenuNavigation.Button.SelectWithA);
        }

        public void onAvatarSelected()
        {
            m_bSelectionDone = true;
        }

        public override void update()
        {
            base.update();
            if (m_bSelectionDone)
            {
                if (m_oNextState != null)
                {
                    m_oState.changeState(m_oNextState);
                }
                else
                {
                    SceneSingleton<EventManager>.Instance.TriggerEvent("Back");
                }
            }
        }

        public override void deactivate()
        {
            SceneSingleton<EventManager>.Instance.StopListening(SelectAvatarUI.SELECTED_AVATAR_EVENT, onAvatarSelected);
        }
    }

    [Serializable]
    public class OptionIndexChangedEvent : UnityEvent<int> { }

    [Serializable]
    public class GroupChangedEvent : UnityEvent<string> { }

    /// <summary>
    /// Team selection screen for quick matches. It reads the players of each side from the match
    /// settings and shows the single-player or multiplayer selection UI to match.
    /// </summary>
    public class SelectTeamBehaviour : Behavior
    {
        [SerializeField] private TeamSelectUI_QuickMatch m_oSinglePlayerSelection;
        [SerializeField] private TeamSelectUI_QuickMatch m_oMultiPlayerSelection;
        [SerializeField] private MatchSettingsUI m_oSettingsPanel;
        [SerializeField] private PartySettingsPanel m_oPartySettingsPanel;
        [SerializeField] private List<GameObject> m_aoHideWhenParty;

        private List<SelectTeamElement> m_aoSelectTeamElements = new List<SelectTeamElement>();
        private List<SelectTeamElement> m_aoClassicTeamElements = new List<SelectTeamElement>();

        private List<int> m_aiPlayersLeft = new List<int>();
        private List<int> m_aiPlayersRight = new List<int>();

        private MatrixNavigator m_oSinglePlayerMatrix = new MatrixNavigator();
        private MatrixNavigator m_oSinglePlayerMatrixClassicTeams = new MatrixNavigator();

        private MatrixNavigator m_oLeftTeamMatrix = new MatrixNavigator();
        private MatrixNavigator m_oRightTeamMultiplayerMatrix = new MatrixNavigator();
        private MatrixNavigator m_oLefttTeamClassicsMatrix = new MatrixNavigator();
        private MatrixNavigator m_oRightTeamClassicsMatrix = new MatrixNavigator();

        [SerializeField] private Image m_oLeftTeamLogo;
        [SerializeField] private Image m_oRightTeamLogo;

        [SerializeField] private State m_oVersus;

        private bool m_bIsMultiplayer;
        /// <summary>
        /// When true, activate keeps the player lists and UI choice from the previous visit.
        /// </summary>
        private bool m_bComingBack;

        protected override void initialize()
        {
            base.initialize();

        }

        public override void activate()
        {
            base.activate();
            if (!m_bComingBack)
            {
                m_aiPlayersLeft.Clear();
                m_aiPlayersRight.Clear();

                var oSettings = SceneSingleton<GameCommon>.Instance.getMatchSettings();
                // Rebuilds both player id lists from the current match settings: team 0 on the
                // left, team 1 on the right.
                for (int i = 0; i < oSettings.m_aoPlayerInputsForTeam0.Length; ++i)
                {
                    m_aiPlayersLeft.Add(oSettings.m_aoPlayerInputsForTeam0[i].m_iPlayerId);
                }

                for (int i = 0; i < oSettings.m_aoPlayerInputsForTeam1.Length; ++i)
                {
                    m_aiPlayersRight.Add(oSettings.m_aoPlayerInputsForTeam1[i].m_iPlayerId);
                }

                m_oLeftTeamLogo.gameObject.SetActive(false);
                m_oRightTeamLogo.gameObject.SetActive(false);
                showUnlockedMascots();
                // Must run after both lists are filled, since isMultiplayerSelection counts them.
                m_bIsMultiplayer = isMultiplayerSelection();
                m_oSinglePlayerSelection.gameObject.SetActive(!m_bIsMultiplayer);
                m_oMultiPlayerSelection.gameObject.SetActive(m_bIsMultiplayer);
            }
            
        }

        public override void update()
        {
            base.update();

            // While a settings panel is open, it receives the update and the rest of the input
            // handling is skipped.
            if (m_oSettingsPanel.gameObject.activeSelf)
            {
                m_oSettingsPanel.update();
                return;
            }

            if (m_oPartySettingsPanel.gameObject.activeSelf)
            {
                m_oPartySettingsPanel.update();
                return;
            }

            // UIRandom from any player opens the quick match settings panel.
            if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UIRandom"))
            {
                if (m_oSettingsPanel != null)
                {
                    m_oSettingsPanel.enable(eGameMode.QUICK_MATCH);
                    return;
                }
            }

            if (SceneSingleton<GameCommon>.Instance.isPartyMode())
            {
                if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UIDelete"))
                {
                    if (m_oPartySettingsPanel != null)
                    {
                        // In party mode, UIDelete hides the objects listed in m_aoHideWhenParty.
                        // closePartySettingsPanel shows them again and saves.
                        UnityUtils.setActive(m_aoHideWhenParty, false);
                        return;
                    }
                }
            }
        }

        private void closePartySettingsPanel()
        {
            UnityUtils.setActive(m_aoHideWhenParty, true);
            updateNavigationButtons();
            SaveManager.save();
        }

        private void closeSettingsPanel()
        {
            m_oSettingsPanel.disable();
        }

        private void updateNavigationButtons()
        {
            // The Penalties flag is added only in party mode. Otherwise 0 adds no flag.
            SceneSingleton<MenuNavigation>.Instance.setButtons(
                MenuNavigation.Button.Back |
                MenuNavigation.Button.SelectWithA |
                (SceneSingleton<GameCommon>.Instance.isPartyMode() ? MenuNavigation.Button.Penalties : 0));
        }

        public void ToVersus()
        {
        }

        public void ToBack()
        {
        }

        public override void deactivate()
        {
            base.deactivate();
        }

        private bool isMultiplayerSelection()
        {
            // True only when both sides have a player. For example, left [0] and right [] give
            // single-player selection.
            return m_aiPlayersLeft.Count > 0 && m_aiPlayersRight.Count > 0;
        }

        private void showUnlockedMascots()
        {
        }
    }

    /// <summary>
    /// Lets the player pick a favourite team, saves it and puts it on the court. A first-time
    /// player then goes to practice; a returning player goes back to settings.
    /// </summary>
    public class UpdateRookiePlayer : Behavior
    {
        [SerializeField] private State m_oSettings;
        [SerializeField] private State m_oPractice;
        [SerializeField] private State m_oMain;
        [SerializeField] private GameObject m_oWelcomeObject;
        [SerializeField] private GameObject m_oSettingsObject;

        private SelectTeamRookie m_oTeamSelect;
        private bool m_bComingFromSettings;
        private bool m_bFirstTime;

        public void SetComingFromSettings()
        {
            m_bComingFromSettings = true;
        }

        protected override void initialize()
        {
            base.initialize();
            m_oTeamSelect = GetComponent<SelectTeamRookie>();
        }

        public override void activate()
        {
            base.activate();
            // A saved favourite team of 0 means this is the first visit, which shows the welcome
            // object instead of the settings object.
            m_bFirstTime = SaveManager.saveData.m_iFavoriteTeam == 0;
            m_oWelcomeObject.SetActive(m_bFirstTime);
            m_oSettingsObject.SetActive(!m_bFirstTime);

            if (m_bFirstTime)
            {
                SignalBus.AbstractFire(new UINarrationEvent(UINarratorBehaviour.UINarratorBehaviourType.SelectFavouriteTeam));
            }
        }

        public override void update()
        {
            base.update();

            // Cancel leads back to settings only when SetComingFromSettings was called first. The
            // flag is cleared so it applies once.
            if(SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UICancel") && m_bComingFromSettings)
            {
                m_bComingFromSettings = false;
                m_oState.changeState(m_oSettings);
                return;
            }

            // The selection is read through SelectTeamRookie, which initialize fetches from the
            // same GameObject.
            if (m_oTeamSelect.m_oSelectedTeam != null)
            {
                var selection = m_oTeamSelect.m_oSelectedTeam;
                SaveManager.saveData.m_iFavoriteTeam = selection.m_oTeam.m_iTeamUniqueId;
                SaveManager.save();
                SceneSingleton<CourtManager>.Instance.setTeam(SceneSingleton<BasketTeamManager>.Instance.getTeam(SaveManager.saveData.m_iFavoriteTeam));

                // First-time players are set up for the rookie practice before the state change.
                if (m_bFirstTime)
                {
                    SceneSingleton<GameCommon>.Instance.setPracticeRookie();
                    m_oState.changeState(m_oPractice);
                }
                else
                {
                    m_oState.changeState(m_oSettings);
                }
            }
        }

        public override void deactivate()
        {
            base.deactivate();
            // Resetting the team selector on exit means the next visit does not act at once on the
            // old selection.
            m_oTeamSelect.reset();
        }

    }

}
