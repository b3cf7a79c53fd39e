/*
 * Customization slider that carries a ModifierSliderType; its target float name can be assigned at
 * runtime through SetControlName.
 */
using UnityEngine;

namespace bounce
{
public class ModifierSlider : CustomizationSlider
{
    public ModifierSliderType modifierSliderType;

    public void SetControlName(string _controlName)
    {
        controlName = _controlName;
    }
}
}
