/*
 * Customization slider that also tells the avatar editor about a gender change after each user
 * move. Start wires the listeners and loads the current value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
public class GenderSlider : CustomizationSlider
{
    void Start()
    {
        InitSlider();
        UpdateSliderValue();
    }

    override public void OnSliderValueChanged(float _fValue)
    {
        // Checked here as well, so updates made in code skip GenderChanged along with the base
        // write.
        if (m_bIgnoreValueChange)
        {
            return;
        }

        base.OnSliderValueChanged(_fValue);
        SceneSingleton<AvatarEditor>.Instance.GenderChanged();
    }
}
}
