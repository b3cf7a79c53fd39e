/*
 * Runs a DLC menu with three slots. The selected slot is shown by activating the image at the same
 * index, and Up/Down move the selection without wrapping. Submit records the slot's button,
 * disables the slot buttons and opens a pop-up with two buttons. While the pop-up is open, Update
 * only forwards input to UpdatePopUpDLC, which moves a highlight between the two buttons by
 * playing animator states. Closing the pop-up either way re-enables the slot buttons, selects the
 * remembered button and restores the slot from it.
 */
using UnityEngine;
using UnityEngine.UI;
using bounce;
using System;
using Sirenix.Utilities;

namespace bounce
{
    public class MenuExtrasUI : MonoBehaviour
    {
        /// <summary>
        /// The image and button arrays are parallel: slot i uses image i and button i, and the
        /// Up/Down limits assume three of each.
        /// </summary>
        [SerializeField]
        private Image[] m_aoDLCImages = new Image[3];

        [SerializeField]
        private Button[] m_aoDLCButtons = new Button[3];

        [SerializeField]
        private Button[] m_aoAcceptCancelButtons = new Button[2];

        [SerializeField]
        private GameObject m_oPopUpDLC;

        private Button m_oActualButton;

        private RewiredManager m_oRewiredManager;

        /// <summary>
        /// Remembers the chosen slot's button across the pop-up and across disabling, so OnEnable
        /// and both close actions can restore m_iSelectedSlot from it.
        /// </summary>
        private Button m_oLastDLCButtonSelected;

        int m_iSelectedSlot = 0;

        private void Awake()
        {
            m_oRewiredManager = SceneSingleton<RewiredManager>.Instance;
            // The pop-up and every slot image start hidden. OnEnable, which runs after Awake, then
            // shows the image of the restored slot.
            m_oPopUpDLC.SetActive(false);
            foreach(var image in m_aoDLCImages)
            {
                image.gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            m_iSelectedSlot = m_oLastDLCButtonSelected != null ? Array.IndexOf(m_aoDLCButtons, m_oLastDLCButtonSelected) : 0;
            SetCorrectImage();
        }

        private void Update()
        {
            // While the pop-up is open, the menu's own navigation and UICancel are ignored.
            if(m_oPopUpDLC.gameObject.activeInHierarchy)
            {
                UpdatePopUpDLC();
            }
            else
            {
                if (m_oRewiredManager.GetMenuPlayerActionDown("UICancel"))
                {
                    SceneSingleton<EventManager>.Instance.TriggerEvent("BACK");
                }
                else if (m_oRewiredManager.GetMenuPlayerActionDown("UIUp") && m_oPopUpDLC.gameObject.activeInHierarchy != true)
                {
                    m_iSelectedSlot--;
                    // Selection stops at slot 0 and slot 2 rather than wrapping.
                    if(m_iSelectedSlot<0)
                    {
                        m_iSelectedSlot = 0;
                    }
                    m_oLastDLCButtonSelected = m_aoDLCButtons[m_iSelectedSlot];
                    SetCorrectImage();
                }
                else if (m_oRewiredManager.GetMenuPlayerActionDown("UIDown") && m_oPopUpDLC.gameObject.activeInHierarchy != true)
                {
                    m_iSelectedSlot++;
                    if (m_iSelectedSlot > 2)
                    {
                        m_iSelectedSlot = 2;
                    }
                    m_oLastDLCButtonSelected = m_aoDLCButtons[m_iSelectedSlot];
                    SetCorrectImage();
                }
                else if (m_oRewiredManager.GetMenuPlayerActionDown("UISubmit"))
                {
                    m_oLastDLCButtonSelected = m_aoDLCButtons[m_iSelectedSlot];
                    setButtons(false);
                    m_oPopUpDLC.SetActive(true);
                    // The pop-up opens with the second button highlighted, and Submit on that
                    // button leads to AcceptAction.
                    m_oActualButton = m_aoAcceptCancelButtons[1];
                    m_oActualButton.animator.Play("Highlighted");
                }
            }

        }

        void UpdatePopUpDLC()
        {
            // Left and right come from player 0 here, while Submit comes from the menu player.
            // UIRight moves the highlight from the second button to the first and UILeft moves it
            // back; a press at the end it points to does nothing.
            if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UIRight"))
            {
                if(m_oActualButton == m_aoAcceptCancelButtons[1])
                {
                    m_oActualButton.animator.Play("Normal");
                    m_oActualButton = m_aoAcceptCancelButtons[0];
                    m_oActualButton.animator.Play("Highlighted");
                }
            }
            else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UILeft"))
            {
                if(m_oActualButton == m_aoAcceptCancelButtons[0])
                {
                    m_oActualButton.animator.Play("Normal");
                    m_oActualButton = m_aoAcceptCancelButtons[1];
                    m_oActualButton.animator.Play("Highlighted");
                }
            }
            else if (m_oRewiredManager.GetMenuPlayerActionDown("UISubmit"))
            {
                // The first button runs CancelAction, and any other highlight runs AcceptAction.
                if (m_oActualButton == m_aoAcceptCancelButtons[0])
                {
                    CancelAction();
                }
                else AcceptAction();
            }
        }

        private void AcceptAction()
        {
            m_iSelectedSlot = 0;
            // AcceptAction differs from CancelAction only here: it plays Normal on the second
            // button, which is the highlighted one when it runs.
            m_aoAcceptCancelButtons[1].animator.Play("Normal");
            m_oPopUpDLC.SetActive(false);
            setButtons(true);
            // The slot comes back from the button saved on Submit, so the selection returns to the
            // slot the pop-up was opened for.
            m_iSelectedSlot = Array.IndexOf(m_aoDLCButtons, m_oLastDLCButtonSelected);
            m_oLastDLCButtonSelected.Select();
            SetCorrectImage();
        }

        public void CancelAction()
        {
            m_iSelectedSlot = 0;
            m_oPopUpDLC.SetActive(false);
            setButtons(true);
            m_iSelectedSlot = Array.IndexOf(m_aoDLCButtons, m_oLastDLCButtonSelected);
            m_oLastDLCButtonSelected.Select();
            SetCorrectImage();
        }

        private void setButtons(bool bActive)
        {
            // Turns each slot's Button component on or off while the pop-up holds input.
            m_aoDLCButtons.ForEach(button => button.enabled = bActive);
        }

        private void SetCorrectImage()
        {
            for(int i = 0; i < m_aoDLCImages.Length; i++)
            {
                m_aoDLCImages[i].gameObject.SetActive(i == m_iSelectedSlot);
            }
        }
    }
}
