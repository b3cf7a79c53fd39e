/*
 * Fills a slider with the display names of all languages known to Localization. It selects the
 * saved language, or the current one when no saved language matches. Whenever the slider moves,
 * the chosen language is applied to Localization, the save data and the commentator. The slider
 * value is an index into m_asLanguages, which is kept parallel to texts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    public class LanguageSlider : SliderPlus
    {
        //--------------------------------------------------------
        //
        // MEMBERS
        //
        //--------------------------------------------------------
        List<string> m_asLanguages = new List<string>();

        //--------------------------------------------------------
        //
        // MonoBehaviour OVERRIDES
        //
        //--------------------------------------------------------
        public override void Awake()
        {
            defaultIndex = -1;

            int iIndex = -1;

            m_asLanguages = Localization.getAllLanguages();
            texts = new string[m_asLanguages.Count];

            for (int i = 0; i < texts.Length; ++i)
            {
                texts[i] = Localization.getLanguageName(m_asLanguages[i]);
                
                // Compares language codes, not display names; if the list held a code twice, the
                // last match would win.
                if(m_asLanguages[i] == SceneSingleton<SaveManager>.Instance.m_oSaveData.m_sLanguage)
                {
                    iIndex = i;
                }
            }

            // If there is no saved language, pick the current one
            if (iIndex == -1)
            {
                // If the current language is missing from the list, IndexOf returns -1 and the
                // clamp turns it into 0, the first language.
                iIndex = m_asLanguages.IndexOf(Localization.getCurrentLanguage());
                iIndex = Mathf.Clamp(iIndex, 0, m_asLanguages.Count - 1);
            }

            base.Awake();

            // Applied after base.Awake, once texts is filled.
            slider.value = iIndex;
        }

        //--------------------------------------------------------
        //
        // SliderPlus OVERRIDES
        //
        //--------------------------------------------------------
        protected override void OnSliderValueChanged()
        {
            base.OnSliderValueChanged();

            // The cast truncates the float value to an index into m_asLanguages.
            int iCurrentLanguage = (int)slider.value;

            Localization.setLanguage(m_asLanguages[iCurrentLanguage]);

            SceneSingleton<SaveManager>.Instance.m_oSaveData.m_sLanguage = m_asLanguages[iCurrentLanguage];

            SceneSingleton<CommentatorManager>.Instance.SwitchAndSetLanguage(m_asLanguages[iCurrentLanguage]);
        }
    }
}
