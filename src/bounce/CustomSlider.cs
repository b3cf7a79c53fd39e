/*
 * Limits keyboard or gamepad moves on an active, interactable slider to up and down, so left and
 * right never change its value here.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace bounce
{
public class CustomSlider : Slider
{
    public override  void OnMove(AxisEventData eventData) 
    {
        if (!IsActive() || !IsInteractable())
        {
            base.OnMove(eventData);
            return;
        }
        if (eventData.moveDir == MoveDirection.Up || eventData.moveDir == MoveDirection.Down)
        {
            base.OnMove(eventData);
        }
    }
}
}
