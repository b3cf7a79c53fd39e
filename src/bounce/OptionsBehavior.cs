/*
 * Drives an options screen. activate copies SaveData into sliders and labels, and the public
 * change handlers write slider edits back through SaveData setters. update watches for cancel,
 * remap and favorite-team requests, saving and then switching to another state. m_bActivating is
 * raised while activate assigns slider values so that the handlers return early instead of writing
 * the loaded values back. Resolution and fullscreen have no handler; update_windows polls them
 * every frame and applies them when they differ from the cached values.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace bounce {		
	public class OptionsBehavior : Behavior {
		//--------------------------------------------------------
		//
		// MEMBERS
		//
		//--------------------------------------------------------
		
		// Inspector
		[SerializeField] Slider m_musicSlider;
		[SerializeField] Slider m_soundSlider;
        [SerializeField] Slider m_commentatorSlider;
        [SerializeField] Slider m_oCommentatorOnOff;
		[SerializeField] Slider m_oVibration;
        [SerializeField] Slider m_oControllerSpeaker;

        [SerializeField] Slider m_oColorBlind;
        [SerializeField] Slider m_oAccessiblityBar;



        [SerializeField] Slider m_resolutions;

        [SerializeField] Slider m_fullscreen;

        [SerializeField] Slider m_qualityLevel;

        [SerializeField] Slider m_oFPS;
        [SerializeField] Slider m_oVSync;


        [SerializeField] State m_oChangeFavoriteTeamState = null;
		[SerializeField] State m_oCreditsState = null;
        [SerializeField] State m_oEulaState = null;
		[SerializeField] State m_oMainState = null;

		[SerializeField] TMP_Text m_oFavoriteTeamName = null;
		[SerializeField] TMP_Text m_oFavoriteTeamNameSelected = null;
		[SerializeField] State m_oRemapState = null;
		[SerializeField] UpdateRookiePlayer m_oUpdateRookiePlayer = null;
		
		// Privates
		bool m_bRemapPressed = false;
		bool m_bChangeFavoriteTeamPressed = false;
		/// <summary>
		/// True only while activate runs; every change handler checks it and returns early.
		/// </summary>
		bool m_bActivating = false;
        /// <summary>
        /// Last applied fullscreen flag and resolution index; update_windows compares the sliders
        /// against these.
        /// </summary>
        bool m_bFullScreen = false;
        int m_iResoutionIndex = 0;

        //--------------------------------------------------------
        //
        // Behavior OVERRIDES
        //
        //--------------------------------------------------------
        public override void activate() {
			base.activate();

			m_bActivating = true;
			
			SaveData oSaveData = SaveManager.saveData;
			
			int iFavoriteTeam = oSaveData.m_iFavoriteTeam;
			m_oFavoriteTeamName.text = SceneSingleton<BasketTeamManager>.Instance.getTeam(iFavoriteTeam).m_sName;
			
			m_oFavoriteTeamNameSelected.text = m_oFavoriteTeamName.text;
			
			// Sliders show volumes times ten, e.g. a stored 0.7 appears as 7; the handlers
			// multiply by 0.1 to convert back.
			m_musicSlider.value = oSaveData.m_fVolumeMusic * 10;
			m_soundSlider.value = oSaveData.m_fVolumeSound * 10;
			m_commentatorSlider.value = oSaveData.m_fVolumeCommentator * 10;
            m_oCommentatorOnOff.value = (oSaveData.m_bCommentatorOnOff)? 1 : 0;

            m_oVibration.value = (oSaveData.m_bVibrationEnabled) ? 1 : 0 ;

            m_oControllerSpeaker.value = (oSaveData.m_bControllerSpeakerEnabled) ? 1 : 0;

            m_oColorBlind.value = oSaveData.m_iColorBlind;
            m_oAccessiblityBar.value = (oSaveData.m_bBarAccessiblityPattern) ? 1 : 0;

            // Runs inside the activating window, so its slider assignments also skip the quality,
            // FPS and VSync handlers.
            activate_windows();

			m_bRemapPressed = false;
			m_bChangeFavoriteTeamPressed = false;

            SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Back | MenuNavigation.Button.SelectWithA);
            
            m_bActivating = false;
		}

		//--------------------------------------------------------
		public override void update() {
			base.update();

			// Cancel takes priority over any pending remap or favorite-team request.
			if( SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UICancel") ) {
				Back();
			}
			else if(m_bRemapPressed) {
				// The remap flag is cleared here; the favorite-team flag is reset only by
				// activate.
				m_bRemapPressed = false;
				exit();
				m_oState.changeState(m_oRemapState);
			}
			else if(m_bChangeFavoriteTeamPressed) {
				exit();
				m_oState.changeState(m_oChangeFavoriteTeamState);
			}
			else {
				// Window settings are polled only on frames where no other branch ran.
				update_windows();
			}
		}
        
        //--------------------------------------------------------
        void exit() {
			// Every state change from this screen goes through here, so changes are saved before
			// leaving.
			SaveManager.save();
		}

		//--------------------------------------------------------
		void Back() {
			exit();
			m_oState.changeState(m_oMainState);
		}

		//--------------------------------------------------------
		public void onMusicVolumeChanged() {
			if (m_bActivating) {
				return;
			}

			// E.g. a slider value of 7 stores a music volume of 0.7.
			SaveManager.saveData.setMusicVolume(m_musicSlider.value * 0.1f);
		}
		
		//--------------------------------------------------------
		public void onSoundVolumeChanged() {
			if (m_bActivating) {
				return;
			}

			SaveManager.saveData.setSoundVolume(m_soundSlider.value * 0.1f);
		}
		
		//--------------------------------------------------------
		public void onCommentatorVolumeChanged() {
			if (m_bActivating) {
				return;
			}
			
			SaveManager.saveData.setCommentatorVolume(m_commentatorSlider.value * 0.1f);
		}

        //--------------------------------------------------------
        public void onCommentatorOnOffChanged() {
            if (m_bActivating) {
                return;
            }
            // Maps the 0/1 slider to a bool; only a value of 1 counts as on.
            SaveManager.saveData.setCommentatorOnOff(Mathf.Approximately(m_oCommentatorOnOff.value, 1));
        }

        //--------------------------------------------------------
        public void onVibrationChanged() {
			if (m_bActivating) {
				return;
			}
			SaveManager.saveData.setVibration(Mathf.Approximately(m_oVibration.value, 1));
		}
		
		//--------------------------------------------------------
		public void onControllerSpeakerChanged() {
			if (m_bActivating) {
				return;
			}
			SaveManager.saveData.setControllerSpeaker(Mathf.Approximately(m_oControllerSpeaker.value, 1));
		}

        //--------------------------------------------------------
        public void onColorBlindChanged() {
            if (m_bActivating) {
                return;
            }

            // Rounds the slider float to an integer color-blind mode.
            SaveManager.saveData.setColorBlind(Mathf.RoundToInt(m_oColorBlind.value));
        }

        //--------------------------------------------------------
        public void onAccessiblityBarChanged()
        {
            if (m_bActivating)
            {
                return;
            }
            SaveManager.saveData.setAccebilityBar(Mathf.Approximately(m_oAccessiblityBar.value, 1));
        }
        //--------------------------------------------------------
        public void creditsPressed() {
			exit();
			m_oState.changeState(m_oCreditsState);
		}
        public void eulaPressed()
        {
            exit();
            m_oState.changeState(m_oEulaState);
        }
		
		//--------------------------------------------------------
		public void remapPressed() {
			// Only sets the flag; the save and the switch to the remap state happen in the next
			// update.
			m_bRemapPressed = true;
		}

		//--------------------------------------------------------
		public void changeFavoriteTeam() {			
			// Called before the flag is raised, so it runs before the next update saves and
			// switches to the favorite-team state.
			m_oUpdateRookiePlayer.SetComingFromSettings();			
			m_bChangeFavoriteTeamPressed = true;
		}

		//--------------------------------------------------------	
		void activate_windows()
        {
            SaveData oSaveData = SaveManager.saveData;

            m_bFullScreen = oSaveData.m_bFullscreen_pc;
            m_iResoutionIndex = oSaveData.getCurrentResolutionIndex();
            
            m_fullscreen.value = (m_bFullScreen) ? 1 : 0;
            


            m_qualityLevel.value = oSaveData.m_iQualityLevelIndex_pc;

            // The range is set before the value, because a slider clamps its value to the current
            // range; e.g. with 12 available resolutions maxValue is 11.
            m_resolutions.maxValue = Screen.resolutions.Length - 1;
            m_resolutions.value = m_iResoutionIndex;


            int iFPS = oSaveData.m_iFPS_pc;
            // Saved 90 maps to option 1, 60 to option 0, and any other rate to option 2, which
            // onFPSChanged turns back into 120.
            m_oFPS.value = (iFPS == 90) ? 1 : (iFPS == 60) ? 0 : 2;            
            m_oVSync.value = oSaveData.m_bVSync_pc ? 1 : 0;
            // The FPS choice is disabled while VSync is on.
            m_oFPS.interactable = !oSaveData.m_bVSync_pc;            
            // The true argument also finds the component on inactive children; navigation is
            // refreshed because FPS interactability may have changed.
            UpdateNavigationSettings oUpdateNav = GetComponentInChildren<UpdateNavigationSettings>(true);

            oUpdateNav?.updateNavigation();
        }

        //--------------------------------------------------------
        void update_windows()
        {
            // A non-zero fullscreen slider means fullscreen; the branch runs when either the mode
            // or the resolution index differs from the cache.
            if (m_bFullScreen != !(m_fullscreen.value == 0) || m_iResoutionIndex != (int)m_resolutions.value)
            {
                applyGraphicsOptions();
            }
        }




        //--------------------------------------------------------
        void applyGraphicsOptions()
        {
            // The cache is updated first, so the next update does not apply the same settings
            // again.
            m_bFullScreen = m_fullscreen.value > 0 ? true : false;
            m_iResoutionIndex = (int)m_resolutions.value;
            
           SaveManager.saveData.setResolutionIndex(m_iResoutionIndex, m_bFullScreen);
            
        }

        //--------------------------------------------------------
        public void onQualityChanged()
        {
            if (m_bActivating)
            {
                return;
            }

            // Stores the index in the save data and also passes it to the setter.
            SaveManager.saveData.m_iQualityLevelIndex_pc = (int)m_qualityLevel.value;
            SaveManager.saveData.setQualityLevel((int)m_qualityLevel.value);
        }

        //--------------------------------------------------------
        public void onFPSChanged()
        {
            if (m_bActivating)
            {
                return;
            }

            int iOption = (int)m_oFPS.value;
            // Inverse of the mapping in activate_windows: option 1 gives 90, 0 gives 60, anything
            // else 120.
            int iFPS = (iOption == 1) ?  90 :  (iOption == 0) ?  60 : 120;

            SaveManager.saveData.setFPS(iFPS);
        }

        //--------------------------------------------------------
        public void onVSyncChanged()
        {
            if (m_bActivating)
            {
                return;
            }

            // Values above 0.5 count as VSync on.
            bool bVSync = m_oVSync.value > 0.5f;
            SaveManager.saveData.setVSync(bVSync);
            m_oFPS.interactable = !bVSync;

            // Unlike activate_windows, this search skips inactive children.
            UpdateNavigationSettings oUpdateNav = GetComponentInChildren<UpdateNavigationSettings>();

            oUpdateNav?.updateNavigation();
        }
    }
}
