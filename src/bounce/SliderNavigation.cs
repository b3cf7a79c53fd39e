/*
 * Moves the value of the selected CustomSlider with the menu player's left and right actions,
 * which that slider ignores as navigation moves. Whole-number sliders step by one on the press
 * frame and move by a share of their range while held. Other sliders move at a fixed rate while
 * held.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace bounce
{
public class SliderNavigation : MonoBehaviour
{
    public float sliderSpeed = 2.0f;
    
    void Update()
    {
        GameObject gObject = EventSystem.current.currentSelectedGameObject;
        if (gObject != null)
        {
            CustomSlider slider = gObject.GetComponent<CustomSlider>();
            if (slider != null)
            {
                if(slider.wholeNumbers)
                {
                    // On press or release frames the held-movement branch is skipped; the value is
                    // truncated toward zero, and a press then adds or subtracts exactly one.
                    if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UILeft") || SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UIRight") ||
                    SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionUp("UILeft") || SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionUp("UIRight"))
                    {                        
                        slider.value = (int)slider.value;
                        if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UILeft"))
                        {
                            slider.value--;
                        }
                        else if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UIRight"))
                        {
                            slider.value++;
                        }                        
                    }
                    else
                    {                                                
                        if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerAction("UILeft"))
                        {
                            // Held movement scales with the range: sliderSpeed 2 on a 0 to 10
                            // slider asks for 20 units per second.
                            slider.value -= sliderSpeed * Time.deltaTime * (slider.maxValue - slider.minValue);
                            
                        }
                        else if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerAction("UIRight"))
                        {                            
                            slider.value += sliderSpeed * Time.deltaTime * (slider.maxValue - slider.minValue);
                        }                        
                    }
                }
                else
                {                    
                    if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerAction("UILeft"))
                    {
                        // Here the rate is sliderSpeed units per second regardless of range, e.g.
                        // 2 per second at the default.
                        slider.value -= sliderSpeed * Time.deltaTime;
                    }
                    else if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerAction("UIRight"))
                    {
                        slider.value += sliderSpeed * Time.deltaTime;
                    }
                   
                }
            }
        }
    }
}
}
