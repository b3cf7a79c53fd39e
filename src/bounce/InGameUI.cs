/*
 * Runs the in-match heads-up display: the scoreboard, per-player charge bars, arrows that track
 * human players at the screen edge, practice-mode widgets, extra score zones, team boost bars, and
 * the half-time and victory camera shows. initialize must run first, because it caches the 3D and
 * UI cameras that worldToScreenPointPosition divides by. Each frame, update computes every
 * player's normalized screen position and then turns those positions into clamped, rotated arrows.
 * Victory happens in two steps: showVictory starts a transition and sets a flag, and
 * transitionOpaque shows the victory scene later. setAnimationCamera and restoreCamera share one
 * saved copy of the camera's parent and field of view.
 */
using RTLTMPro;
using Sirenix.OdinInspector;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace bounce
{
    /// <summary>
    /// Reached through SceneSingleton&lt;InGameUI&gt;.Instance. update and lateUpdate are lowercase
    /// public methods, not Unity's Update/LateUpdate messages, so Unity does not call them by
    /// itself; some other code has to drive them every frame.
    /// </summary>
    public class InGameUI : SceneSingleton<InGameUI>
    {
        public const int                LINE_RENDERER_SEGMENTS = 128;

        /// <summary>
        /// World-space offset from a player's position to the anchor of that player's charge,
        /// stamina and zone widgets. Each ChargeBarUI also receives it, and its x is mirrored for
        /// players whose team has m_bLeftOrRightSide false.
        /// </summary>
        [SerializeField]                Vector2                     m_vChargeBarOffset = new Vector2(0, 0);

        /// <summary>
        /// Its active state gates all of update. Its rect size turns normalized screen positions
        /// into canvas-local arrow positions in setPlayerArrowAt.
        /// </summary>
        public RectTransform                    m_oCanvas;
        /// <summary>
        /// Parent for the copies of the practice move target that showPracticeMoveTarget creates.
        /// </summary>
        public RectTransform                    m_oCanvas3D;

        /// <summary>
        /// Kept non-interactable by update while RewiredManager reports missing required players.
        /// </summary>
        [SerializeField]                private Button                          m_oResumeButton;
        /// <summary>
        /// These three pause-menu entries are toggled together by updatePauseButtons: controls and
        /// abandon appear outside practice, and quit appears only in practice.
        /// </summary>
        [SerializeField]                private GameObject                      m_oControls;
        [SerializeField]                private GameObject                      m_oQuit;
        [SerializeField]                private GameObject                      m_oAbandon;
        

        [SerializeField]                private GameObject                      m_oScoreBoardParent;
        [SerializeField]                private RTLTextMeshPro                  m_oTime;
        [SerializeField]                private RTLTextMeshPro                  m_oPeriod;
        [SerializeField]                private RTLTextMeshPro                  m_oPossessionTime;
        [SerializeField]                private RTLTextMeshPro                  m_oScoreLeft;
        [SerializeField]                private RTLTextMeshPro                  m_oCutNameLeft;
        [SerializeField]                private RTLTextMeshPro                  m_oCutNameRight;
        [SerializeField]                private RTLTextMeshPro                  m_oScoreRight;
        [SerializeField]                private Image                           m_oLeftLogo;
        [SerializeField]                private Image                           m_oRightLogo;

        [SerializeField]                private GameObject                      m_oPartyIconCanvas;
        [SerializeField]                private Image                           m_oPartyIcon;


        [SerializeField]                private GameObject                      m_oPlayerMarginMarkers;
        [SerializeField]                private RTLTextMeshPro                  m_oPlayerNameLeft;
        [SerializeField]                private RTLTextMeshPro                  m_oPlayerNameRight;
        /// <summary>
        /// Indexed by PlayerEntity.m_iPlayerId. Entry i is active only when bit i is set in the
        /// mask that updateOffscreenInputs builds.
        /// </summary>
        [SerializeField]                private GameObject[]                    m_aoOffscreenInputs;
        /// <summary>
        /// Margin in normalized screen units that keeps arrows inside the screen. For example, x =
        /// 0.05 limits the arrow's horizontal position to the range 0.05 to 0.95.
        /// </summary>
        [SerializeField]                private Vector2                         m_vOffscreenInputOffset;

        [SerializeField]                private Transform                       m_oChargeBarsParent;
        [SerializeField]                private GameObject                      m_oChargeBarUITemplate;
        
        [SerializeField]                private List<PlayerMarkerIndicator>          m_aoPlayerMarkers;
        [SerializeField]                private PlayerMarkerIndicator           m_oPracticeMarker;

        [SerializeField]                private GameObject                      m_oPracticeRoot;
        [SerializeField]                private GameObject                      m_oPracticeHelpGeneric;
        [SerializeField]                private GameObject                      m_oPracticeSuccesCounter;
        [SerializeField]                private GameObject                      m_oPracticeArea;
        [SerializeField]                private GameObject                      m_oPlayerHeadMarker;
        [SerializeField]                private RTLTextMeshPro                  m_oPracticeCounterTypeText;
        [SerializeField]                private RTLTextMeshPro                  m_oPracticeCounterCountsText;

        [SerializeField]                private RTLTextMeshPro                  m_oPracticeTitle;
        [SerializeField]                private RTLTextMeshPro                  m_oPracticeHelpGenericText;
        /// <summary>
        /// Template for move targets. showPracticeMoveTarget clones it on every call, while
        /// GetPracticeTarget returns the template itself and not a clone.
        /// </summary>
        [SerializeField]                private PracticeTarget                  m_oPracticeMoveTarget;
        
        [SerializeField]                private PracticePauseButton             m_oPauseButton;

        [SerializeField]                public Animator                         m_oAreaTargetAnimator;
        [SerializeField]                public GameObject                       m_oPracticeMainMenuPopUp;
        [SerializeField]                public GameObject                       m_oPracticeGoProPopUp;

        [SerializeField]                private GameObject                      m_oExtraScoreZonesRoot;
        [SerializeField]                private List<ExtraScoreZoneUI>          m_aoExtraScoreZones; 

        [SerializeField]                private GameObject                      m_oGolden_Left;
        [SerializeField]                private RTLTextMeshPro                  m_oGoldenText_Left;
        [SerializeField]                private GameObject                      m_oGolden_Right;
        [SerializeField]                private RTLTextMeshPro                  m_oGoldenText_Right;

        /// <summary>
        /// The boost lists are indexed by team. The two star lists are parallel, so index i of
        /// m_aoBoost_starsHide is the hide effect for star i.
        /// </summary>
        [SerializeField] private List<GameObject> m_aoBoost;
        [SerializeField] private List<RTLTextMeshPro> m_aoBoost_text;
        [SerializeField] private List<Transform> m_aoBoost_scale;

        [SerializeField] private List<GameObject> m_aoBoost_stars;
        [SerializeField] private List<GameObject> m_aoBoost_starsHide;

        [SerializeField]                private Transform                       m_oFakeShadow;

        [SerializeField]                public GameObject                       m_oHalfMatch_Camera;
        [SerializeField]                private Transform                       m_oHalfMatch_CameraParent;
        [SerializeField]                public Animator                         m_oHalfMatch_CameraAnimator;
        [SerializeField]                private string                          m_sHalfMatch_Animation;
        [SerializeField]                private string                          m_sHalfMatch_AnimationCamera;
        /// <summary>
        /// Mascot avatar shown during the half-time show. Its Animator is scrubbed by hand in
        /// update.
        /// </summary>
        [SerializeField]                public SuperAvatar                      m_oHalfMatch_Mascot1;
        [SerializeField]                public string                           m_sHalfMatch_Anim1;

        [SerializeField]                public GameObject                       m_oVictoryCamera;
        [SerializeField]                public Transform                        m_oVictoryPlayersParent;
        [SerializeField]                private Transform                       m_oCameraParent;
        [SerializeField]                public Animator                         m_oCameraAnimator;
        [SerializeField]                private string                          m_sVictoryAnimation;
        [SerializeField]                private string                          m_sVictoryAnimationCamera;
        /// <summary>
        /// Indexed by the slot of each player in the winning team, so it needs at least as many
        /// entries as that team has players.
        /// </summary>
        public List<string> m_asVictoryAnimationsPlayers = new List<string>();
        public SpriteRenderer m_oVictoryIcon;
        /// <summary>
        /// setAnimationCamera and restoreCamera treat a non-null value here as the sign that the
        /// camera is currently moved under an animation parent.
        /// </summary>
        Transform m_oCameraParentBackup;
        float m_fCameraFOVBackup;
        /// <summary>
        /// Set by showVictory(true) and cleared by transitionOpaque once that method has shown the
        /// victory scene.
        /// </summary>
        bool m_bVictoryQueued;


        public GameObject m_oTransitionStart;

        /// <summary>
        /// Becomes false when a transition starts and true when transitionOpaque is called.
        /// </summary>
        bool m_bTransitionOpaque;

        /// <summary>
        /// Pool of charge bars. initializeChargeBars adds to it but never removes, so the bars are
        /// reused when initialize runs again.
        /// </summary>
        List<ChargeBarUI>                       m_aoChargeBarUI = new List<ChargeBarUI>();
        Camera                                  m_oCamera3D;
        Camera                                  m_oCameraUI;

        /// <summary>
        /// Reused every frame as the output list that getPlayersWithInputs fills for each team.
        /// </summary>
        private List<PlayerEntity>              m_aoTmpPlayers = new List<PlayerEntity>();

        private string[]                        m_aoLastPlayerWithBallName;

        public Camera Get3DCamera()
        {
            return m_oCamera3D;
        }

        public List<PlayerMarkerIndicator>         GetPlayerMarkerIndicators()
        {
            return m_aoPlayerMarkers;
        }

        
        public GameObject GetPracticeTarget()
        {
            return m_oPracticeMoveTarget.gameObject;
        }

        public PracticePauseButton PauseButtonUI
        {
            get {return m_oPauseButton;}
        }

        public PlayerMarkerIndicator         GetPracticePlayerMarkerIndicator()
        {
            return m_oPracticeMarker;
        }

        /// <summary>
        /// The order matters here. The cameras are cached before any later per-frame work needs
        /// m_oCameraUI, the period label is reset to the first quarter, and the scoreboard starts
        /// hidden.
        /// </summary>
        public void initialize()
        {
            show(true);

            StateMachineSingleton<GameplayMessages>.Instance.activate();

            m_oCamera3D = SceneSingleton<CameraManager>.Instance.getCamera();
            // If no object carries the "Camera2d" tag, FindGameObjectWithTag returns null and the
            // GetComponent call throws.
            m_oCameraUI = GameObject.FindGameObjectWithTag("Camera2d").GetComponent<Camera>();

            setPeriod(0);

            updateTeamNames();

            initializeChargeBars();

            setScoreBoardVisibility(false);
            updatePauseButtons();
            showFakeShadow(true);
        }

        public void show(bool _bValue)
        {
            m_oCanvas.gameObject.SetActive(_bValue);
        }

        /// <summary>
        /// Publishes both teams' display names and abbreviations as localization globals, then
        /// fills the scoreboard. When a team slot is null, its abbreviation text becomes null and
        /// its logo gets no sprite.
        /// </summary>
        private void updateTeamNames()
        {
            BasketMatchSettings oSettings       = SceneSingleton<GameCommon>.Instance.getMatchSettings();
            Localization.setGlobalVariable("TEAM_1_NAME", oSettings.m_oTeam0.DisplayName);
            Localization.setGlobalVariable("TEAM_2_NAME", oSettings.m_oTeam1.DisplayName);
            Localization.setGlobalVariable("TEAM_1_CUT_NAME", oSettings.m_oTeam0.getAbreviation());
            Localization.setGlobalVariable("TEAM_2_CUT_NAME", oSettings.m_oTeam1.getAbreviation());

            TeamEntity oLeftTeam                = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[0];
            TeamEntity oRightTeam               = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[1];
            m_oCutNameLeft.text                 =    oLeftTeam != null ? oLeftTeam.MyTeam.getAbreviation() : null;
            m_oCutNameRight.text                =    oRightTeam != null ? oRightTeam.MyTeam.getAbreviation() : null;

            m_oLeftLogo.sprite                  = oLeftTeam != null ? oLeftTeam.MyTeam.getIcon() : null;
            m_oRightLogo.sprite                 = oRightTeam != null ? oRightTeam.MyTeam.getIcon() : null;
        }

        /// <summary>
        /// Binds one charge bar to each player, in the same order as the players. A bar is cloned
        /// only when the pool is shorter than the player list: with 2 pooled bars and 4 players, 2
        /// new bars are cloned. Bars beyond the player count are left as they are. Each player gets
        /// a back-reference to its bar through m_oChargeBarUI.
        /// </summary>
        private void initializeChargeBars()
        {
            for (int i = 0; i < StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers.Count; ++i)
            {
                if (m_aoChargeBarUI.Count <= i)
                {
                    m_aoChargeBarUI.Add(Utils.clone(m_oChargeBarUITemplate).GetComponent<ChargeBarUI>());
                    m_aoChargeBarUI.Last().transform.SetParent(m_oChargeBarsParent);
                }

                PlayerEntity player = StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers[i];
                m_aoChargeBarUI[i].setPlayer(player);
                m_aoChargeBarUI[i].setOffest( m_vChargeBarOffset );
                // The accessibility pattern comes from the saved settings every time, so any value
                // set on the template earlier is overwritten here.
                m_aoChargeBarUI[i].setAccessiblityPattern(SaveManager.saveData.m_bBarAccessiblityPattern);

                player.m_oChargeBarUI = m_aoChargeBarUI[i];
            }
        }

        private void hideBars()
        {
            for (int i = 0; i < m_aoChargeBarUI.Count; i++)
            {
                m_aoChargeBarUI[i].setOffVisibility();
            }
        }

        /// <summary>
        /// If no bars exist yet, for example before initialize, the setting goes onto the
        /// template's ChargeBarUI. Otherwise it goes onto every pooled bar.
        /// </summary>
        public void changeBarAccesibilityPattern(bool bSet)
        {
            if (m_aoChargeBarUI.Count == 0)
            {
                m_oChargeBarUITemplate.GetComponent<ChargeBarUI>().setAccessiblityPattern(bSet);
                return;
            }
            for (int i = 0; i < m_aoChargeBarUI.Count; i++)
            {
                m_aoChargeBarUI[i].setAccessiblityPattern(bSet);
            }
        }
        
        public void update()
        {
            // While the canvas is inactive, nothing below runs, including the controller checks
            // and the half-time animation scrub.
            if (!m_oCanvas.gameObject.activeSelf)
            {
                return;
            }

            StateMachineSingleton<GameplayMessages>.Instance.update();
            
            var bHasMissingPlayers = SceneSingleton<RewiredManager>.Instance.MissingRequiredPlayers();
            m_oResumeButton.interactable = !bHasMissingPlayers;

            // This must run before updateOffscreenInputs, which reads the m_vScreenPosition values
            // written here.
            updatePlayerScreenPositions();
            updateTimeAndPlayerNames();
            // During the intro the arrows are not repositioned, so they keep whatever state they
            // were last given.
            if (!StateMachineSingleton<GameplayManager>.Instance.isInIntro())
            {
                updateOffscreenInputs();
            }
            
            SceneSingleton<RewiredManager>.Instance.CheckPlayersAndControllers();

            // Plays the half-time show by setting the camera and mascot animations to the same
            // normalized time, which loops every m_fAnimationDuration seconds. For example, at
            // m_fTime = 15.0665 both animations play at 0.5.
            if (m_oHalfMatch_Camera.activeSelf)
            {
                m_fTime += Time.deltaTime;
                if (m_fTime >= m_fAnimationDuration)
                {
                    // Wraps to zero instead of subtracting the duration, so any time past the loop
                    // end is dropped.
                    m_fTime = 0f;
                }
                m_oHalfMatch_CameraAnimator.Play(m_sHalfMatch_Animation, 0, m_fTime / m_fAnimationDuration);
                m_oHalfMatch_Mascot1.GetComponentInChildren<Animator>(false).Play(m_sHalfMatch_Anim1, 0, m_fTime / m_fAnimationDuration);
            }
            else
            {
                m_fTime = 0f;
            }
        }

        /// <summary>
        /// Optional ball that overrides the default one. When null, updateFakeShadow follows
        /// GameUtils.ms_oBall.
        /// </summary>
        Transform m_oBall;

        /// <summary>
        /// _oBall defaults to null, so a call that only hides or shows the shadow also clears any
        /// ball override.
        /// </summary>
        public void showFakeShadow(bool _bValue, Transform _oBall = null)
        {
            m_oFakeShadow.gameObject.SetActive(_bValue);
            m_oBall = _oBall;
            m_oFakeShadow.GetComponentInChildren<ShadowBallController>().setBall(m_oBall);
        }

        public void lateUpdate()
        {
            updateFakeShadow();
        }

        public void updateFakeShadow()
        { 
            // Falls back to the global ball when no override is set, which means
            // GameUtils.ms_oBall must exist whenever lateUpdate runs without an override.
            Transform oBall = m_oBall == null ? GameUtils.ms_oBall.transform : m_oBall;
            m_oFakeShadow.position = oBall.position.toYAt(0.1f);
        }

        /// <summary>
        /// Periods 0 to 3 map to the 1st through 4th quarter labels. Higher values use the overtime
        /// label followed by a 1-based count: 4 gives overtime + "1" and 5 gives overtime + "2". A
        /// negative value also takes the overtime branch, so -1 gives "-4".
        /// </summary>
        public void setPeriod(int _iPeriod)
        {
            m_oPeriod.text = _iPeriod == 0 ? Localization.getTranslation("menus_ui", "quarter_name_1st") : 
                            (_iPeriod == 1 ? Localization.getTranslation("menus_ui", "quarter_name_2nd") :
                            (_iPeriod == 2 ? Localization.getTranslation("menus_ui", "quarter_name_3rd") : 
                            (_iPeriod == 3 ? Localization.getTranslation("menus_ui", "quarter_name_4th") :
                            Localization.getTranslation("menus_ui", "quarter_name_overtime") + (_iPeriod - 3).ToString())));
        }
        /// <summary>
        /// The head point is 2 units above the player, or the gameplay camera's arrow offset when
        /// the active camera is the cached 3D camera. When getCamera returns null, no positions are
        /// updated and the previous values stay.
        /// </summary>
        public void updatePlayerScreenPositions()
        {
            Camera         oCamera             = SceneSingleton<CameraManager>.Instance.getCamera();
            Vector3 v3PlayerOffset             = Vector3.up * 2.0f;

            if (oCamera == m_oCamera3D)
            {
                v3PlayerOffset = SceneSingleton<CameraManager>.Instance.m_oGameplayCamera.m_vPlayerArrowOffset;
            }
            
            if (oCamera != null)
            { 
                List<PlayerEntity> aoPlayers    = StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers;
                for (int i = 0; i < aoPlayers.Count; ++i)
                {
                    PlayerEntity oPlayer        = aoPlayers[i];
                    Vector3 v3PlayerWorldPosition = oPlayer.transform.position + v3PlayerOffset;
                    worldToScreenPointPosition(v3PlayerWorldPosition, out oPlayer.m_vScreenPosition, oCamera);
                    
                    
                    // Mirrors the bar offset for players whose team has m_bLeftOrRightSide false.
                    // With an offset of (1.5, 2), a true side gives (1.5, 2, 0) and a false side
                    // gives (-1.5, 2, 0).
                    Vector2 v2Offest = m_vChargeBarOffset;
                    v2Offest.x *= -1;

                    v3PlayerWorldPosition = oPlayer.transform.position + (oPlayer.m_oMyTeam.m_bLeftOrRightSide?m_vChargeBarOffset.toVector3xy() : (Vector3)v2Offest);
                    
                    // The same anchor point is written to all three widget positions.
                    worldToScreenPointPosition(v3PlayerWorldPosition, out oPlayer.m_vScreenPositionChargeBar , oCamera);
                    worldToScreenPointPosition(v3PlayerWorldPosition, out oPlayer.m_vScreenPositionStaminaBar, oCamera);
                    worldToScreenPointPosition(v3PlayerWorldPosition, out oPlayer.m_vScreenPositionZoneIndicator, oCamera);
                }
            }

        
        }

        /// <summary>
        /// Projects a point to pixels with the given camera, or with the current camera when none
        /// is given. It then divides by the UI camera's pixel size, so points on screen fall
        /// roughly between 0 and 1. For example, pixel (960, 540) on a 1920x1080 UI camera gives
        /// (0.5, 0.5). The projected depth is dropped, and initialize must have set m_oCameraUI
        /// before this runs.
        /// </summary>
        public void worldToScreenPointPosition(Vector3 _v3PlayerPosition, out Vector2 _v2ScreenPositionObject, Camera _oCamera = null)
        {
            if (_oCamera == null)
            {
                _oCamera = SceneSingleton<CameraManager>.Instance.getCamera();
            }

            _v2ScreenPositionObject = _oCamera.WorldToScreenPoint(_v3PlayerPosition).toVector2xy();
            _v2ScreenPositionObject.x /= m_oCameraUI.pixelWidth;
            _v2ScreenPositionObject.y /= m_oCameraUI.pixelHeight;
        }

        /// <summary>
        /// Clamps the point into the margin box. The point counts as visible only if clamping
        /// changed nothing. The clamped point is then centered and scaled to canvas units. For
        /// example, with a 0.05 margin and a 1920x1080 canvas, the point (1.2, 0.5) clamps to
        /// (0.95, 0.5), which becomes (0.45, 0) and then (864, 0), and is marked not visible.
        /// </summary>
        public void setPlayerArrowAt(GameObject oArrow, Vector2 vPlayerPositionAtScreen)
        {
            Vector2 vPositionAtScreen = vPlayerPositionAtScreen;


            vPositionAtScreen.x = Mathf.Clamp(vPositionAtScreen.x, m_vOffscreenInputOffset.x, 1.0f - m_vOffscreenInputOffset.x);
            vPositionAtScreen.y = Mathf.Clamp(vPositionAtScreen.y, m_vOffscreenInputOffset.y, 1.0f - m_vOffscreenInputOffset.y);
            bool bVisible = (vPositionAtScreen == vPlayerPositionAtScreen);

            vPositionAtScreen -= new Vector2(0.5f, 0.5f);
            vPositionAtScreen.x *= m_oCanvas.rect.width;
            vPositionAtScreen.y *= m_oCanvas.rect.height;

            Quaternion qRotation = Quaternion.identity;
            // Off-screen arrows point toward the dominant edge. For the point (1.2, 0.5), Clamp01
            // gives (1, 0.5), centering gives (0.5, 0), and keeping only the larger axis gives (1,
            // 0). Rotating down onto that vector turns the arrow's downward side to face right.
            // When both axes are equal, the vertical axis wins.
            if (!bVisible)
            {
                Vector2 vRotation = vPlayerPositionAtScreen;
                vRotation.x = Mathf.Clamp01(vRotation.x);
                vRotation.y = Mathf.Clamp01(vRotation.y);

                vRotation -= new Vector2(0.5f, 0.5f);

                if (Mathf.Abs(vRotation.x) > Mathf.Abs(vRotation.y))
                {
                    vRotation.y = 0.0f;
                }
                else
                {
                    vRotation.x = 0.0f;
                }
                vRotation.Normalize();

                qRotation = Quaternion.FromToRotation(Vector3.down, vRotation);
            }

            oArrow.transform.localPosition = vPositionAtScreen;
            oArrow.transform.localRotation = qRotation;
        }

        /// <summary>
        /// Collects a bitmask of the human players found on every team and positions each one's
        /// arrow. Arrows whose id bit is not set are then hidden. For example, humans with ids 0
        /// and 2 produce the mask 0b101, so only arrows 0 and 2 stay active. Each id must be below
        /// the length of m_aoOffscreenInputs.
        /// </summary>
        private void updateOffscreenInputs()
        {
            List<TeamEntity> aoTeams = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams;
            int iShow = 0;
            for (int e = 0 ; e < aoTeams.Count; ++e)
            {
                aoTeams[e].getPlayersWithInputs(ref m_aoTmpPlayers);

                for (int i = 0; i < m_aoTmpPlayers.Count; ++i)
                {
                    PlayerEntity oPlayer = m_aoTmpPlayers[i];

                    bool isHuman = oPlayer.isHuman();
                    if (isHuman)
                    {
                        int iPlayer = oPlayer.m_iPlayerId;
                        
                        iShow |= 1 << iPlayer;                        
                        setPlayerArrowAt(m_aoOffscreenInputs[iPlayer], oPlayer.m_vScreenPosition);
                    }
                }
            }

           for (int i = 0; i < m_aoOffscreenInputs.Length; i++)
            {
                m_aoOffscreenInputs[i].SetActive((1<<i & iShow) != 0);
            }
        }

        public void setScoreBoardVisibility(bool _bValue)
        {
            m_oScoreBoardParent?.SetActive(_bValue);
        }

        public void setPlayerMarkersVisibility(bool value)
        { 
            m_oPlayerMarginMarkers.SetActive(value);
        }

        /// <summary>
        /// The left team must exist, because its score is read directly. A null right team shows
        /// "0". m_aoTeams needs at least two entries.
        /// </summary>
        private void updateTimeAndPlayerNames()
        {
            GameplayManager oGameplayManager        = StateMachineSingleton<GameplayManager>.Instance;

            TeamEntity oLeftTeam                    = oGameplayManager.m_aoTeams[0];
            TeamEntity oRightTeam                   = oGameplayManager.m_aoTeams[1];
            m_oTime.text                            = oGameplayManager.m_oMatchState.m_sTime;
            m_oPossessionTime.text                  = oGameplayManager.m_oMatchState.getPossessionTimeLeftFormatted();
            m_oScoreLeft.text                       = oLeftTeam.m_iScore.ToString();
            m_oScoreRight.text                      = oRightTeam != null ? oRightTeam.m_iScore.ToString(): "0";
        }

        /// <summary>
        /// Sends the same event name through SignalBus first and then through EventManager.
        /// </summary>
        public void TriggerEvent(string eventName)
        {
            SignalBus.FireWithArgs<SignalBusStringEvent>(new SignalBusStringEvent(eventName));
            SceneSingleton<EventManager>.Instance.TriggerEvent(eventName);
        }

        public void FireUnPauseSignal()
        {
            SignalBus.FireWithArgs<OnGamePause>(new OnGamePause(true));
        }

        /// <summary>
        /// Hiding the half-time show at the end also reactivates every player and the ball, and it
        /// restores the camera if the camera was moved.
        /// </summary>
        public void resetUI()
        {
            setScoreBoardVisibility(false);
            hideBars();
            for (int i = 0; i < m_aoOffscreenInputs.Length; i++)
            {
                m_aoOffscreenInputs[i].gameObject.SetActive(false);
            }
            showFakeShadow(false);

            showHalfMatchShow(false);
        }

        /// <summary>
        /// The sprite changes only when the icon is shown, so hiding keeps the last sprite.
        /// </summary>
        public void showPartyIcon(bool _bValue, Sprite _oIcon = null)
        {
            m_oPartyIconCanvas.gameObject.SetActive(_bValue);
            if (_bValue)
            {
                m_oPartyIcon.sprite = _oIcon;
            }
        }

        public void showPractice(bool _bValue)
        {
            m_oPracticeRoot.SetActive(_bValue);
        }

        /// <summary>
        /// The title and body text are replaced only when the panel is shown. Hiding leaves the
        /// previous text in place.
        /// </summary>
        public void showPracticeHelp(bool _bValue, string _sText="", string _sTextTitle="")
        {
            m_oPracticeHelpGeneric.SetActive(_bValue);
            if (_bValue)
            {
                m_oPracticeTitle.text          = _sTextTitle;
                m_oPracticeHelpGenericText.text = _sText;            
            }
        }


        /// <summary>
        /// Activates the panel first if it is inactive, because an Animator on an inactive
        /// GameObject does not play.
        /// </summary>
        public void playPracticeHelpAnimation(string sAnim)
        {
            if (!m_oPracticeHelpGeneric.activeSelf)
            {
                m_oPracticeHelpGeneric.SetActive(true);
            }
            Utils.play(m_oPracticeHelpGeneric.GetComponent<Animator>(), sAnim);
        }

        /// <summary>
        /// The counter label is set only when the counter is shown.
        /// </summary>
        public void updateSuccesCounter(bool _bValue, string _sText="", bool bAnimation=false)
        {
            m_oPracticeSuccesCounter.SetActive(_bValue);
            if (_bValue)
            {
                m_oPracticeCounterTypeText.text = _sText;
            }
        }

        public void setSuccesCounterAnimation(string sAnimation)
        {
            Utils.play(m_oPracticeSuccesCounter.GetComponent<Animator>(), sAnimation);
        }

        public void addSuccesCounterEvent(string sEventText)
        {
            m_oPracticeCounterCountsText.text = sEventText;
        }

        /// <summary>
        /// Creates a new copy of the template under the 3D canvas on every call, even when _bValue
        /// is false, and returns it to the caller. The 2D target is used as a ground-plane x/z
        /// position.
        /// </summary>
        public PracticeTarget showPracticeMoveTarget(bool _bValue, Vector2 _v2Target = default(Vector2)) 
        {
            PracticeTarget oTarget = Instantiate(m_oPracticeMoveTarget, m_oCanvas3D);
            oTarget.gameObject.SetActive(_bValue);
            oTarget.transform.position = _v2Target.toVector3xz().toYAt(0.1f);
            return oTarget;
        }

        /// <summary>
        /// The position is applied even when hiding. Its height is fixed at 0.01, so (4, 7) becomes
        /// (4, 0.01, 7).
        /// </summary>
        public void showPracticeAreaTarget(bool _bValue, Vector2 _v2Pos = default(Vector2))
        {
            m_oPracticeArea.gameObject.SetActive(_bValue);
            m_oPracticeArea.GetComponent<RectTransform>().position = new Vector3(_v2Pos.x, 0.01f, _v2Pos.y);
        }

        public void playAreaAnimation(string sAnimation)
        {
            Utils.play(m_oPracticeArea.GetComponent<Animator>(), sAnimation);
        }

        /// <summary>
        /// Works through the singleton instance rather than this object. It hides the pause button,
        /// the area target, the success counter and both popups. It does not touch cloned move
        /// targets or the help panel.
        /// </summary>
        public void CleanPracticeObjects()
        {
            SceneSingleton<InGameUI>.Instance.PauseButtonUI.gameObject.SetActive(false);
            SceneSingleton<InGameUI>.Instance.showPracticeAreaTarget(false);
            SceneSingleton<InGameUI>.Instance.updateSuccesCounter(false, "");
            SceneSingleton<InGameUI>.Instance.m_oPracticeGoProPopUp.SetActive(false);
            SceneSingleton<InGameUI>.Instance.m_oPracticeMainMenuPopUp.SetActive(false);
        }

        public PracticeAreaCollider getPracticeArea()
        {
            return m_oPracticeArea.GetComponent<PracticeAreaCollider>();
        }

        /// <summary>
        /// When showing, only x and z change. The marker keeps its current height.
        /// </summary>
        public void ShowPracticePlayerHeadMarker(bool _bValue, Vector2 _v2Pos = default(Vector2))
        {
            m_oPlayerHeadMarker.SetActive(_bValue);
            if (!_bValue) return;            
            float Y = m_oPlayerHeadMarker.transform.position.y;
            m_oPlayerHeadMarker.transform.position = new UnityEngine.Vector3(_v2Pos.x, Y, _v2Pos.y);
        }

        public void updatePauseButtons()
        {
            m_oControls.SetActive(!SceneSingleton<GameCommon>.Instance.isPractice());
            m_oQuit.SetActive(SceneSingleton<GameCommon>.Instance.isPractice());
            m_oAbandon.SetActive(!SceneSingleton<GameCommon>.Instance.isPractice());
        }

        /// <summary>
        /// The extra score zone methods forward to the zone at _iIndex, which must be below
        /// getExtraScoreZonesCount.
        /// </summary>
        public void hideExtraScoreZone(int _iIndex)
        {
            m_aoExtraScoreZones[_iIndex].hideExtraScoreZone();
        }
        public void showExtraScoreZone(int _iIndex, Vector2 _v2Position)
        {
            m_aoExtraScoreZones[_iIndex].showExtraScoreZone(_v2Position);
        }
        public void setExtraScoreZoneBonus(int _iIndex, string _sBonus)
        {
            m_aoExtraScoreZones[_iIndex].setExtraScoreZoneBonus(_sBonus);
        }
        public void setExtraScoreZoneScale(int _iIndex, float _fScale)
        {
            m_aoExtraScoreZones[_iIndex].setExtraScoreZoneScale(_fScale);
        }

        public void extraScoreZonePlayerEnter(int _iIndex)
        {
            m_aoExtraScoreZones[_iIndex].playerEnter();
        }
        public void extraScoreZonePlayerExit(int _iIndex)
        {
            m_aoExtraScoreZones[_iIndex].playerExit();
        }

        public int getExtraScoreZonesCount()
        {
            return m_aoExtraScoreZones.Count;
        }

        /// <summary>
        /// Team index 0 selects the left widgets, and any other value selects the right ones. The
        /// bonus is shown with a plus sign, so 3 becomes "+3".
        /// </summary>
        public void showGolden(int _iTeamIndex, int _iBonus)
        {
            (_iTeamIndex == 0 ? m_oGolden_Left : m_oGolden_Right).SetActive(true);
            (_iTeamIndex == 0 ? m_oGoldenText_Left : m_oGoldenText_Right).text = "+" + _iBonus;
        }
        public void hideGolden(int _iTeamIndex)
        {
            (_iTeamIndex == 0 ? m_oGolden_Left : m_oGolden_Right).SetActive(false);
        }

        public void showBoost(int _iTeamIndex, bool _bValue)
        {
            m_aoBoost[_iTeamIndex].SetActive(_bValue);
        }
        public void setBoostBonus(int _iTeamIndex, string _sBonus)
        {
            m_aoBoost_text[_iTeamIndex].text = _sBonus;
        }
        /// <summary>
        /// Only the x scale changes, so the bar stretches horizontally. For example, 0.25 gives a
        /// quarter width with the height unchanged.
        /// </summary>
        public void setBoostScale(int _iTeamIndex, float _fScale)
        {
            Vector3 v3Scale    = m_aoBoost_scale[_iTeamIndex].localScale;
            v3Scale.x       = _fScale;
            m_aoBoost_scale[_iTeamIndex].localScale = v3Scale;
        }

        public void showStar(int _iIndex, Vector2 _v2Position)
        {
            m_aoBoost_stars[_iIndex].SetActive(true);
            m_aoBoost_stars[_iIndex].transform.localPosition = _v2Position;
        }
        /// <summary>
        /// Plays the parallel hide effect instead of deactivating the star. hideStars, by contrast,
        /// deactivates every star at once.
        /// </summary>
        public void hideStar(int _iIndex)
        {
            m_aoBoost_starsHide[_iIndex].playEvents();
        }
        public void hideStars()
        {
            for(int st=0;st<m_aoBoost_stars.Count;++st)
            {
                m_aoBoost_stars[st].SetActive(false);
            }
        }

        public int getBoostStarCount()
        {
            return m_aoBoost_stars.Count;
        }

        /// <summary>
        /// Showing the victory is deferred: the transition starts, and transitionOpaque shows the
        /// victory scene later. Hiding happens immediately.
        /// </summary>
        public void showVictory(bool _bValue)
        {
            if (_bValue)
            {
                startTransition();
                m_bVictoryQueued = true;
            }
            else
            {
                showVictoryScene(_bValue);
            }
        }
        public void showVictoryScene(bool _bValue)
        {
            m_oVictoryCamera.SetActive(_bValue);
            
            setScoreBoardVisibility(false);
            
            if (_bValue)
            {
                SceneSingleton<MenuNavigation>.Instance.setEnabled(true);

                MatchState oMatchState = StateMachineSingleton<GameplayManager>.Instance.m_oMatchState;
                // Team 0 wins only with a strictly higher score. A tie, such as 80 to 80, picks
                // team 1.
                TeamEntity oWinnerTeam = oMatchState.m_aiScore[0] > oMatchState.m_aiScore[1] ? StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[0]:StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[1];

                for (int p = 0; p < oWinnerTeam.m_aoPlayers.Length; ++p)
                {
                    PlayerEntity oPlayer = oWinnerTeam.m_aoPlayers[p];
                    oPlayer.toGameStopped();
                    oPlayer.setUpdateFacing(false);
                    // Each winner's original parent is saved on the player before the player is
                    // moved under the victory parent at zero local position and rotation.
                    oPlayer.m_oParentBackup = oPlayer.transform.parent;
                    oPlayer.transform.parent = SceneSingleton<InGameUI>.Instance.m_oVictoryPlayersParent;
                    oPlayer.transform.localPosition = Vector3.zero;
                    oPlayer.transform.localRotation = Quaternion.identity;
                    oPlayer.m_oVisual.localRotation = Quaternion.identity;
                    oPlayer.m_oLookAt.SetActive(false);
                    // Player slot p selects entry p of m_asVictoryAnimationsPlayers.
                    oPlayer.m_oAnimator.Play(m_asVictoryAnimationsPlayers[p], 0, 0);
                    oPlayer.blink(true);
                }

                // Only the first player of the winning team shows the awards ball, and the match
                // ball is hidden.
                oWinnerTeam.m_aoPlayers[0].m_oPlayerVisual.showAwardsBall(true);
                GameUtils.ms_oBall.gameObject.SetActive(false);

                // Update VictoryIcon
                m_oVictoryIcon.sprite = oWinnerTeam.MyTeam.getIcon();

                setAnimationCamera(m_oCameraParent, m_sVictoryAnimationCamera);
                m_oCameraAnimator.Play(m_sVictoryAnimation, 0, 0);
                SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Skip);
            }
            else
            {
                MatchState oMatchState = StateMachineSingleton<GameplayManager>.Instance.m_oMatchState;
                // Picks the winner with the same rule as the show branch, so the awards ball and
                // blinking are cleared on the same team that received them.
                TeamEntity oWinnerTeam = oMatchState.m_aiScore[0] > oMatchState.m_aiScore[1] ? StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[0] : StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[1];
                oWinnerTeam.m_aoPlayers[0].m_oPlayerVisual.showAwardsBall(false);
                for (int p = 0; p < oWinnerTeam.m_aoPlayers.Length; ++p)
                {
                    oWinnerTeam.m_aoPlayers[p].blink(false);
                }
                GameUtils.ms_oBall.gameObject.SetActive(true);
                restoreCamera();
            }
        }

        /// <summary>
        /// While the show is active, every player and the ball are deactivated. Hiding reactivates
        /// them and restores the camera.
        /// </summary>
        public void showHalfMatchShow(bool _bValue)
        {
            m_oHalfMatch_Camera.SetActive(_bValue);
            for (int p = 0; p < StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers.Count; ++p)
            {
                StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers[p].gameObject.SetActive(!_bValue);
            }
            GameUtils.ms_oBall.gameObject.SetActive(!_bValue);

            if (_bValue)
            {
                MatchState oMatchState = StateMachineSingleton<GameplayManager>.Instance.m_oMatchState;
                setAnimationCamera(m_oHalfMatch_CameraParent, m_sHalfMatch_AnimationCamera);
                m_oHalfMatch_CameraAnimator.Play(m_sHalfMatch_Animation, 0, 0);

                // The mascot is always chosen for the second team in the match settings.
                BasketTeam oTeam = SceneSingleton<GameCommon>.Instance.getMatchSettings().m_oTeam1;

                GameUtils.ms_oBall.transform.position = Vector3.up * 100;
                GameUtils.ms_oBall.gameObject.SetActive(false);
                // Takes the first avatar that matches the mascot or superfan filter for that team,
                // so that list must not be empty.
                m_oHalfMatch_Mascot1.SetAvatarData(SceneSingleton<AvatarManager>.Instance.getAvatars(eAvatarFilter.MASCOTS | eAvatarFilter.SUPERFANS, oTeam.m_iTeamUniqueId)[0]);
                m_oHalfMatch_Mascot1.GetComponentInChildren<Animator>(false).Play(m_sHalfMatch_Anim1, 0, 0);
                // The ball label uses the absolute team id, so id -7 gives "BALL_TEAM_7".
                m_oHalfMatch_Mascot1.GetComponent<PlayerVisual>().showAwardsBall(true, true, "BALL_TEAM_" + Mathf.Abs(oTeam.m_iTeamUniqueId));
            }
            else
            {
                restoreCamera();
            }
        }

        /// <summary>
        /// Only the first call saves the camera and moves it, until restoreCamera runs. A second
        /// call while the camera is already moved is ignored. For example, a victory shown during
        /// an active half-time show leaves the camera under the half-time parent.
        /// </summary>
        private void setAnimationCamera(Transform _oParent, string _sAnim)
        {
            if (m_oCameraParentBackup == null)
            {
                Camera cam = SceneSingleton<CameraManager>.Instance.getCamera();
                m_fCameraFOVBackup = cam.fieldOfView;
                m_oCameraParentBackup = cam.transform.parent;
                cam.transform.setParent(_oParent, true, true, false);
                cam.transform.localPosition = Vector3.zero;
                cam.GetComponent<Animator>().enabled = true;
                cam.GetComponent<Animator>().Play(_sAnim);
            }
        }

        /// <summary>
        /// Puts back the saved field of view and parent. It plays "idle" before disabling the
        /// Animator, then clears the saved parent so the next setAnimationCamera can save again. If
        /// nothing was saved, it does nothing.
        /// </summary>
        private void restoreCamera()
        {
            if (m_oCameraParentBackup != null)
            {
                Camera cam = SceneSingleton<CameraManager>.Instance.getCamera();
                cam.fieldOfView = m_fCameraFOVBackup;
                cam.transform.setParent(m_oCameraParentBackup, true, true, false);
                cam.transform.localPosition = Vector3.zero;
                cam.GetComponent<Animator>().Play("idle");
                cam.GetComponent<Animator>().enabled = false;
                m_oCameraParentBackup = null;
            }
        }

        /// <summary>
        /// The opaque flag is cleared before the transition's events play.
        /// </summary>
        public void startTransition()
        {
            m_bTransitionOpaque = false;
            m_oTransitionStart.playEvents();
        }

        /// <summary>
        /// Marks the screen as covered. If a victory was queued, the flag is cleared before
        /// showVictoryScene runs, so the queued scene is shown only once.
        /// </summary>
        public void transitionOpaque()
        {
            m_bTransitionOpaque = true;
            if (m_bVictoryQueued)
            {
                m_bVictoryQueued = false;
                showVictoryScene(true);
            }
        }

        public bool isTransitionOpaque()
        {
            return m_bTransitionOpaque;
        }

        /// <summary>
        /// Seconds elapsed in the current half-time loop. update resets it to zero while the
        /// half-time camera is inactive.
        /// </summary>
        float m_fTime = 0f;
        /// <summary>
        /// Loop length in seconds that is shared by both half-time animations.
        /// </summary>
        const float m_fAnimationDuration = 30.133f;
    }
}
