/*
 * Drives the in-game pause panel. It mirrors saved audio settings onto sliders, writes slider
 * changes back to the save data, labels the control hints from the current Rewired keyboard
 * bindings, and handles cancel or pause presses. Start hooks each slider to its setter. OnEnable
 * refreshes the slider values, and rebuilds the input labels only when the saved language has
 * changed. Update either closes the sound settings sub-panel, restoring the pause buttons that
 * EnabledAudioSettings disabled, or asks the event manager to unpause.
 */
using RTLTMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    public class InGameUIPause : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_oSoundSettings;

        /// <summary>
        /// Labels for the control hints. Entry i is filled from entry i of m_asInputs, m_asKeys and
        /// m_aoInputAxis, so this array must not have more entries than those 15-entry arrays.
        /// </summary>
        public RTLTextMeshPro[] m_oInputTexts;

        [SerializeField]
        private Button[] m_oPauseButtons;

        [SerializeField]
        private Slider m_musicSlider;
        [SerializeField]
        private Slider m_soundSlider;
        [SerializeField]
        private Slider m_commentatorSlider;

        [SerializeField]
        private Slider m_oCommentatorOnOff;
        [SerializeField]
        private Slider m_oControllerSpeakerOnOff;

        [SerializeField]
        private List<PlatformDependantGameObject> m_aoControllers = new List<PlatformDependantGameObject>();
        private string m_sLastLanguage = "";

        /// <summary>
        /// Rewired action names, one per label. An axis action appears twice, paired with opposite
        /// ranges in m_aoInputAxis, so that both directions of one axis get a label.
        /// </summary>
        private string[] m_asInputs = new string[]
        {
            "left vertical",
            "left vertical",
            "left horizontal",
            "left horizontal",
            "sprint",
            "action1",
            "action3",
            "action4",
            "left vertical",
            "left vertical",
            "left horizontal",
            "left horizontal",
            "sprint",
            "action1",
            "action3",
        };

        /// <summary>
        /// Localization keys, one per label. An empty entry makes UpdateTexts show the bound
        /// element's own name instead of a translated string.
        /// </summary>
        private string[] m_asKeys = new string[]
        {
            "keyboard_upArrow",
            "keyboard_downArrow",
            "keyboard_leftArrow",
            "keyboard_rightArrow",
            "",
            "",
            "",
            "keyboard_spacebar",
            "keyboard_upArrow",
            "keyboard_downArrow",
            "keyboard_leftArrow",
            "keyboard_rightArrow",
            "",
            "",
            "",
        };

        /// <summary>
        /// The axis half wanted for each label; UpdateTexts matches it against each binding's axis
        /// contribution.
        /// </summary>
        private Rewired.AxisRange[] m_aoInputAxis = new Rewired.AxisRange[]
        {
            Rewired.AxisRange.Positive,
            Rewired.AxisRange.Negative,
            Rewired.AxisRange.Negative,
            Rewired.AxisRange.Positive,
            Rewired.AxisRange.Positive,
            Rewired.AxisRange.Positive,
            Rewired.AxisRange.Positive,
            Rewired.AxisRange.Positive,
            Rewired.AxisRange.Positive,
            Rewired.AxisRange.Negative,
            Rewired.AxisRange.Negative,
            Rewired.AxisRange.Positive,
            Rewired.AxisRange.Positive,
            Rewired.AxisRange.Positive,
            Rewired.AxisRange.Positive,
        };

        void Start()
        {
            m_musicSlider.onValueChanged.AddListener(SetMusicVolume);
            m_soundSlider.onValueChanged.AddListener(SetSoundVolume);
            m_commentatorSlider.onValueChanged.AddListener(SetCommentatorVolume);
            m_oCommentatorOnOff.onValueChanged.AddListener(SetCommentatorOnOff);
            m_oControllerSpeakerOnOff.onValueChanged.AddListener(SetControllerSpeakerOnOff);
        }

        void OnEnable()
        {
            if (m_sLastLanguage != SaveManager.saveData.m_sLanguage)
            {
                m_sLastLanguage = SaveManager.saveData.m_sLanguage;
                UpdateTexts();
            }

            // Sliders work in tenths of the saved volume: a saved 0.7 shows as 7, and the setters
            // below multiply by 0.1 to convert back. Once Start has added the listeners, setting a
            // different value here also fires them, which writes the same volume back.
            m_musicSlider.value = SceneSingleton<SaveManager>.Instance.m_oSaveData.m_fVolumeMusic * 10;
            m_soundSlider.value = SceneSingleton<SaveManager>.Instance.m_oSaveData.m_fVolumeSound * 10;

            m_commentatorSlider.value = SceneSingleton<SaveManager>.Instance.m_oSaveData.m_fVolumeCommentator * 10; ;
            // The on/off settings use a slider where 1 means on and 0 means off.
            m_oCommentatorOnOff.value = SceneSingleton<SaveManager>.Instance.m_oSaveData.m_bCommentatorOnOff ? 1 : 0; ;
            m_oControllerSpeakerOnOff.value = SceneSingleton<SaveManager>.Instance.m_oSaveData.m_bControllerSpeakerEnabled ? 1 : 0;

            // re-validate for platform availability
            foreach(var g in m_aoControllers)
            {
                // Each entry is switched on before evaluate is called, so a controller hidden on
                // an earlier enable starts out active again.
                g.gameObject.SetActive(true);
                g.evaluate();
            }

        }

        void SetMusicVolume(float value)
        {
            SceneSingleton<SaveManager>.Instance.m_oSaveData.setMusicVolume(value * 0.1f);
        }
        void SetSoundVolume(float value)
        {
            SceneSingleton<SaveManager>.Instance.m_oSaveData.setSoundVolume(value * 0.1f);
        }
        void SetCommentatorVolume(float value)
        {
            SaveManager.saveData.setCommentatorVolume(value * 0.1f);
        }

        void SetCommentatorOnOff(float fValue)
        {
            // Only a value approximately equal to 1 counts as on; any other slider position saves
            // off.
            SaveManager.saveData.setCommentatorOnOff(Mathf.Approximately(fValue, 1));
        }

        void SetControllerSpeakerOnOff(float fValue)
        {
            SaveManager.saveData.setControllerSpeaker(Mathf.Approximately(fValue, 1));
        }

        /// <summary>
        /// Rebuilds each hint label from the "Default" keyboard map. For every binding of the
        /// label's action whose pole matches the wanted range, the label gets either the translated
        /// key name or the element's own name. When several bindings match, the last one visited
        /// wins.
        /// </summary>
        private void UpdateTexts()
        {
            for (int i = 0; i < m_oInputTexts.Length; i++)
            {
                foreach (Rewired.ActionElementMap aemap in RemapKeyboardBehavior.GetControllerMap("Default").GetElementMapsWithAction(m_asInputs[i]))
                {
                    if (aemap.axisContribution == Rewired.Pole.Positive && m_aoInputAxis[i] == Rewired.AxisRange.Positive || 
                        aemap.axisContribution == Rewired.Pole.Negative && m_aoInputAxis[i] == Rewired.AxisRange.Negative)
                    {
                        m_oInputTexts[i].text = m_asKeys[i] == "" ? aemap.elementIdentifierName : Localization.getTranslation("menus_ui", m_asKeys[i]);
                    }
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            // While the sound settings sub-panel is open, cancel or pause only closes it; the
            // else-if keeps that same press from also unpausing.
            if(m_oSoundSettings.activeSelf)
            {
                if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UICancel") || SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("pause"))
                {
                    m_oSoundSettings.SetActive(false);
                    for (int i = 0; i < m_oPauseButtons.Length; i++)
                    {
                        m_oPauseButtons[i].enabled = true;
                    }

                    // Selection returns to the fourth pause button, so m_oPauseButtons needs at
                    // least four entries.
                    m_oPauseButtons[3].Select();
                }
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UICancel") || SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("pause"))
            {
                // Unpausing is held back while RewiredManager reports missing required players.
                if (!SceneSingleton<RewiredManager>.Instance.MissingRequiredPlayers())
                {
                    SceneSingleton<EventManager>.Instance.TriggerEvent("unpause");
                }
            }
        }

        /// <summary>
        /// Opens the sound settings sub-panel and disables every pause button, so they stay
        /// inactive until Update closes the panel and turns them back on.
        /// </summary>
        public void EnabledAudioSettings()
        {
            m_oSoundSettings.SetActive(true);
            for (int i = 0; i < m_oPauseButtons.Length; i++)
            {
                m_oPauseButtons[i].enabled = false;
            }
        }
    }

}
