/*
 * Loads the saved color-blind mode and the vibration, controller-speaker and accessibility-bar
 * toggles from SaveManager.saveData into four sliders when the screen activates. It then
 * subscribes handlers that write each later slider change back to the save data. The toggle
 * sliders are read as 0/1, while the color-blind slider is rounded to an integer mode. On
 * deactivation the data is saved and the same handlers are removed, so activate and deactivate
 * must stay paired or handlers would be subscribed twice.
 */
using UnityEngine;
using UnityEngine.UI;

namespace bounce {		
	public class InitOptionsBehavior : Behavior {
		//--------------------------------------------------------
		//
		// MEMBERS
		//
		//--------------------------------------------------------
		
		// Inspector
        [SerializeField] Slider m_oColorBlindSlider;
        [SerializeField] Slider m_oAccessiblityBar;
        [SerializeField] Slider m_oVibration;
        [SerializeField] Slider m_oControllerSpeaker;

        //--------------------------------------------------------
        //
        // Behavior OVERRIDES
        //
        //--------------------------------------------------------
        public override void activate() {
			base.activate();

            m_oColorBlindSlider.value = SaveManager.saveData.m_iColorBlind;

            m_oVibration.value = (SaveManager.saveData.m_bVibrationEnabled) ? 1 : 0;

            m_oControllerSpeaker.value = (SaveManager.saveData.m_bControllerSpeakerEnabled) ? 1 : 0;

            m_oAccessiblityBar.value = (SaveManager.saveData.m_bBarAccessiblityPattern) ? 1 : 0;

            // Listeners are attached only after the sliders hold the saved values; attached
            // earlier, the assignments above would fire them and write the same values straight
            // back.
            m_oColorBlindSlider.onValueChanged.AddListener(setColorBlind);
            m_oVibration.onValueChanged.AddListener(vibrationChanged);
            m_oControllerSpeaker.onValueChanged.AddListener(controllerSpeakerChanged);
            m_oAccessiblityBar.onValueChanged.AddListener(setAccessiblityBar);
        }
        //--------------------------------------------------------
        void setAccessiblityBar(float fValue)
        {
            // Mathf.Approximately against 1 turns the slider float into a bool: 1 means on, 0 or
            // any other value means off.
            SaveManager.saveData.setAccebilityBar(Mathf.Approximately(fValue, 1));
        }
        //--------------------------------------------------------
        void vibrationChanged(float fValue) {
            SaveManager.saveData.setVibration(Mathf.Approximately(fValue, 1));
        }
		//--------------------------------------------------------
		void controllerSpeakerChanged(float fValue) {
            SaveManager.saveData.setControllerSpeaker(Mathf.Approximately(fValue, 1));
        }
        //--------------------------------------------------------
        public override void deactivate() {
            // Persists every change the handlers made to the save data while this screen was
            // active.
            SaveManager.save();
            m_oColorBlindSlider.onValueChanged.RemoveListener(setColorBlind);
            m_oVibration.onValueChanged.RemoveListener(vibrationChanged);
            m_oControllerSpeaker.onValueChanged.RemoveListener(controllerSpeakerChanged);
            m_oAccessiblityBar.onValueChanged.RemoveListener(setAccessiblityBar);
        }
        //--------------------------------------------------------
        void setColorBlind(float fValue) {
			// Rounds the slider float to a mode number, e.g. 2.0 stores mode 2.
			SaveManager.saveData.setColorBlind(Mathf.RoundToInt(fValue));
		}
	}
}
