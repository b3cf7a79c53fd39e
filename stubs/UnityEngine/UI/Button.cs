// Stand-in for UnityEngine.UI's Selectable, Button, Navigation and AnimationTriggers: they keep
// their flags, neighbours and listeners; selecting goes through the EventSystem; nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>The neighbours that moving from a selectable leads to.</summary>
    [Serializable]
    public struct Navigation
    {
        public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
    }

    /// <summary>The names of the animator states a selectable plays.</summary>
    [Serializable]
    public class AnimationTriggers
    {
        public string normalTrigger = "Normal";
        public string selectedTrigger = "Selected";
        public string pressedTrigger = "Pressed";
        public string disabledTrigger = "Disabled";
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        [SerializeField] Navigation m_oNavigation;
        [SerializeField] AnimationTriggers m_oAnimationTriggers = new AnimationTriggers();

        public Navigation navigation { get { return m_oNavigation; } set { m_oNavigation = value; } }
        public AnimationTriggers animationTriggers { get { return m_oAnimationTriggers; } }
        public Animator animator { get { return GetComponent<Animator>(); } }

        public bool IsInteractable() { return interactable; }

        public void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>Moving selects the neighbour on that side, if there is an active one.</summary>
        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable oNext = eventData.moveDir == MoveDirection.Up ? m_oNavigation.selectOnUp
                : eventData.moveDir == MoveDirection.Down ? m_oNavigation.selectOnDown
                : eventData.moveDir == MoveDirection.Left ? m_oNavigation.selectOnLeft
                : eventData.moveDir == MoveDirection.Right ? m_oNavigation.selectOnRight : null;
            if (oNext != null && oNext.IsActive()) oNext.Select();
        }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
