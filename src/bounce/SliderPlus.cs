/*
 * Turns a slider into a picker over the texts array, with the slider running from 0 to the last
 * index. Each value change writes the matching entry, or its translation from the menus_ui table
 * when localized, into every linked text. Enabling refreshes the text without the move sound;
 * later changes play it.
 */
using UnityEngine;
using RTLTMPro;
using System.Collections.Generic;

namespace bounce
{
public class SliderPlus : MonoBehaviour
{
    [SerializeField] protected UnityEngine.UI.Slider slider;
    [SerializeField] private List<RTLTextMeshPro> m_aoTextValue = new List<RTLTextMeshPro>();
    [SerializeField] private RTLTextMeshPro m_oUnSelectedTextValue;
    [SerializeField] private RTLTextMeshPro m_oSelectedTextValue;
    public string[] texts;
    public int defaultIndex;
    public bool m_localized;

    private bool m_justEnabled = true;

    public virtual void Awake()
    {
        if (m_localized)
        {
            // Localized pickers also refresh on language change; OnDestroy removes the listener.
            Gridly.Project.singleton.m_oOnLanguageChanged.AddListener(updateText);
        }

        slider.minValue = 0.0f;
        slider.maxValue = texts.Length - 1;
        slider.onValueChanged.AddListener((float a) => { OnSliderValueChanged(); });
        // A negative defaultIndex keeps the slider's current value.
        if (defaultIndex > -1) slider.value = defaultIndex;        
    }

    public void OnDestroy()
    {
        if(m_localized)
        {
            Gridly.Project.singleton.m_oOnLanguageChanged.RemoveListener(updateText);
        }
    }

    public virtual void OnEnable()
    {
        m_justEnabled = true;
        // Invoking the event directly refreshes the text even when the value hasn't changed;
        // m_justEnabled makes this refresh silent.
        slider.onValueChanged.Invoke(slider.value);
    }

    protected virtual void OnSliderValueChanged()
    {
        if(m_localized)
        {
            updateText();
        }
        else
        {
            m_oUnSelectedTextValue.text = texts[(int)slider.value];
            m_oSelectedTextValue.text = texts[(int)slider.value];

            foreach (RTLTextMeshPro textmeshpro in m_aoTextValue)
            {
                textmeshpro.text = texts[(int)slider.value];
            }
        }
        
        // Only the first change after enabling is silent; the flag is cleared whether or not the
        // text was localized.
        if (m_justEnabled)
        {
            m_justEnabled = false;
            return;
        }

        AudioHelper.PlayUIMove();
    }

    private void updateText()
    {
        m_oUnSelectedTextValue.text = Localization.getTranslation("menus_ui", texts[(int)slider.value]);
        m_oSelectedTextValue.text = Localization.getTranslation("menus_ui", texts[(int)slider.value]);

        foreach (RTLTextMeshPro textmeshpro in m_aoTextValue)
        {
            textmeshpro.text = Localization.getTranslation("menus_ui", texts[(int)slider.value]);
        }
    }
}
}
