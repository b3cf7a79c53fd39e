/*
 * Couples a master slider with a group of related sliders. The master shows the average of the
 * group, and moving the master scales each related slider proportionally toward 1 or toward 0. A
 * shared flag stops the two listeners from triggering each other while values are written in code.
 * Listeners are added once, on the first enable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
public class RelatedSlider : MonoBehaviour
{
    public Slider[] relatedSliders;
    private Slider m_oSlider;
    bool m_bIgnoreChange;
    float m_fLastValue;

    public void OnEnable()
    {
        if ( m_oSlider == null )
        {
            InitSlider();
        }

        OnRelatedSliderValueChanged();
    }

    private void InitSlider()
    {
        m_oSlider = GetComponent<Slider>();
        m_fLastValue = m_oSlider.value;
        m_oSlider.onValueChanged.AddListener((float a) => { OnSliderValueChanged(); });
        foreach (Slider slider in relatedSliders)
        {
            slider.onValueChanged.AddListener((float a) => { OnRelatedSliderValueChanged(); });
        }
    }

    public void OnSliderValueChanged()
    {
        if (m_bIgnoreChange)
        {
            return;
        }
        m_bIgnoreChange = true;

        // The change is divided by the remaining room. Moving from 0.5 up to 0.75 gives 0.25 / (1
        // - 0.5) = 0.5, so a related slider at 0.2 moves halfway to 1 and ends at 0.6. Moving down
        // from 0.5 to 0.25 gives -0.5, which takes 0.2 to 0.1.
        float fChange = m_oSlider.value - m_fLastValue;
        if (fChange > 0)
        {
            fChange /= 1 - m_fLastValue;
        }
        else if (fChange < 0)
        {
            fChange /= m_fLastValue;
        }
        foreach (Slider slider in relatedSliders)
        {
            if (fChange > 0)
            {
                slider.value += (1 - slider.value) * fChange;
            }
            else
            {
                slider.value += slider.value * fChange;
            }
        }

        m_fLastValue = m_oSlider.value;
        m_bIgnoreChange = false;
    }

    public void OnRelatedSliderValueChanged()
    {
        if (m_bIgnoreChange)
        {
            return;
        }
        m_bIgnoreChange = true;
        // The master is rebuilt as the mean of the related sliders, and m_fLastValue stores that
        // mean as the baseline for the next master move.
        m_oSlider.value = 0;
        foreach (Slider slider in relatedSliders)
        {
            m_oSlider.value += slider.value / relatedSliders.Length;
        }
        m_fLastValue = m_oSlider.value;

        m_bIgnoreChange = false;
    }
}
}
