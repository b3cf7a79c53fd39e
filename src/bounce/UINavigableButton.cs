/*
 * Button node in a grid that is navigated by direction. Each button holds a neighbor table indexed
 * by the direction's integer parts. Hover picks its Button's selected or normal trigger for
 * Utils.play, and press state is toggled and reported through callbacks. A hovered button reports
 * that it can't be navigated to, so moves pass over it to the next neighbor in the same direction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    public class UINavigableButton : MonoBehaviour, INavigable 
    {
        public MatrixNavigator m_oParentMatrixNavigator;
        public bool m_bGoToEntryPoint;

        private bool m_bAwakeDone;
        private Animator m_oAnimator;
        private Button m_oButton;

        public System.Action<INavigable, bool, bool> OnHovered { get; set; }
        public System.Action<INavigable, bool> OnPressed { get; set; }
        public bool m_bCanHover { get; set; }
        public bool m_bIsPressed { get; set; }
        public INavigable[,] m_aoNeighbors { get; set; }
        public bool m_bBeingHovered { get; set; }

        private void Awake()
        {
            m_bAwakeDone = true;
            m_oAnimator = GetComponent<Animator>();
            m_oButton = GetComponent<Button>();
        }

        /// <summary>
        /// When m_bGoToEntryPoint is set, the direction (0, 1) returns the parent navigator's last
        /// navigable. A null neighbor keeps the current button. A neighbor that can't be navigated
        /// to is asked to continue the same move, so several blocked buttons in a row are skipped.
        /// </summary>
        public INavigable Navigate(Vector2 pos, bool bLeftPlayer = false)
        {
            //special case
            if (m_bGoToEntryPoint && (int)pos.x == 0 && (int)pos.y == 1)
            {
                return m_oParentMatrixNavigator.m_oLastNavigable;
            }
            
            INavigable newNavigableObj = m_aoNeighbors[(int)pos.x, (int)pos.y];
            
            if (newNavigableObj == null)
            {
                return this;
            }

            if(!newNavigableObj.CanNavigate())
            {
                return newNavigableObj.Navigate(pos, bLeftPlayer);
            }
            else
            {
                return newNavigableObj;
            }
        }

        public INavigable Hovered(bool hovered, bool bRightPlayer = true)
        {
            // Hover can arrive before Awake, so the components are fetched on demand.
            if (!m_bAwakeDone) Awake();

            m_bCanHover = !hovered;
            Utils.play(m_oButton.animator, hovered ? m_oButton.animationTriggers.selectedTrigger : m_oButton.animationTriggers.normalTrigger);

            OnHovered?.Invoke(this, hovered, bRightPlayer);

            return this;
        }

        public void Press(bool pressed, bool bWithAudio = true)
        {         
            // The pressed flag flips on every call; the argument only decides whether the pressed
            // animation plays.
            m_bIsPressed = !m_bIsPressed;
            if (pressed)
            {
                Utils.play(m_oButton.animator, m_oButton.animationTriggers.pressedTrigger);
            }

            OnPressed?.Invoke(this, m_bIsPressed);
        }

        public void SetPressed()
        {
            m_bIsPressed = !m_bIsPressed;
            Utils.play(m_oButton.animator, m_oButton.animationTriggers.pressedTrigger);
            OnPressed?.Invoke(this, m_bIsPressed);
        }
        
        public bool CanNavigate()
        {
            return m_bCanHover;
        }

        public void SetNeighbors(INavigable[,] aoNeighbors)
        {
            m_aoNeighbors = aoNeighbors;
        }
    }
}
