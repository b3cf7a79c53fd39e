/*
 * A left/right option selector for a Unity Button. It keeps a list of option strings, a selected
 * index and an inclusive clamp range, and updateText shows the selected string and the left/right
 * arrows. While the button is the EventSystem's selected object, Update steps the index on the
 * menu player's left and right actions, and wraps around when cycling is on. A change made through
 * setSelectedOption, through setClamp when asked, or through Update refreshes the text first and
 * then invokes both the string event and the index event.
 */
namespace bounce
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using System.Collections.Generic;
    using System;
    using RTLTMPro;

    [RequireComponent(typeof(Button))]
    public class ButtonSelector : MonoBehaviour
    {

        #region properties
        [SerializeField]
        private string m_sTranslateWithGroup;

        [SerializeField]
        private List<string> m_aoOptions;

        [SerializeField]
        private GameObject m_oArrowLeft;

        [SerializeField]
        private GameObject m_oArrowRight;

        [SerializeField]
        private RTLTextMeshPro m_oText;

        [SerializeField]
        private Button m_oButton;

        /// <summary>
        /// Public and not serialized, so it starts at 0 on each load. Writing it directly from
        /// outside skips updateText and both events.
        /// </summary>
        [NonSerialized]
        public int m_iSelectedOption = 0;

        [SerializeField]
        private bool m_bCycleOptions = true;

        /// <summary>
        /// Lower and upper bounds for the index. Mathf.Clamp treats both as inclusive, and the
        /// default upper bound of int.MaxValue leaves the top limited in Update only by the list
        /// size.
        /// </summary>
        [SerializeField]
        private Vector2Int m_vClamp = new Vector2Int(0, int.MaxValue);

        public GroupChangedEvent m_oOptionChangeEvent = new GroupChangedEvent();
        [SerializeField]
        private OptionIndexChangedEvent m_oOptionIndexChangedEvent = new OptionIndexChangedEvent();
        #endregion

        #region public methods

        /// <summary>
        /// Turns the Button component on or off. Turning it off also sets the animator's Normal
        /// trigger; enabling leaves the animator alone.
        /// </summary>
        public void setButtonEnabled(bool bEnabled)
        {
            m_oButton.enabled = bEnabled;
            if (!bEnabled)
            {
                m_oButton.animator.SetTrigger("Normal");
            }
        }
        public void setInteractive(bool bInteractive, string sText = null)
        {
            m_oButton.interactable = bInteractive;
            // A null sText leaves the label as it is, and the next updateText call replaces any
            // text set here with the selected option.
            if (sText != null) m_oText.text = sText;
        }

        public void setClamp(Vector2Int vClamp, bool bNotifyIfChange = false)
        {
            int prevIndex = m_iSelectedOption;
            m_vClamp = vClamp;
            // Only the current index is pulled into the new range, and nothing else happens unless
            // it moved. Example: index 5 with clamp (0, 3) becomes 3, the text updates and, if
            // bNotifyIfChange is set, both events fire with option 3.
            m_iSelectedOption = Mathf.Clamp(m_iSelectedOption, m_vClamp.x, m_vClamp.y);
            if (m_iSelectedOption != prevIndex)
            {
                updateText();
                if (bNotifyIfChange)
                {
                    m_oOptionChangeEvent.Invoke(m_aoOptions[m_iSelectedOption]);
                    m_oOptionIndexChangedEvent.Invoke(m_iSelectedOption);
                }
            }
        }

        public void setOptions(List<string> aoOptions)
        {
            m_aoOptions = aoOptions;
            // The index is first fitted to the new list through UnityUtils.clampIndex and then to
            // the clamp range; a null list resets it to 0. No events fire here, even when the
            // index changes.
            m_iSelectedOption = (aoOptions != null) ? UnityUtils.clampIndex(aoOptions, m_iSelectedOption) : 0;
            m_iSelectedOption = Mathf.Clamp(m_iSelectedOption, m_vClamp.x, m_vClamp.y);
            updateText();
        }

        public string getSelectedOption()
        {
            // Returns null for a missing or empty list instead of indexing into it.
            if (m_aoOptions == null || m_aoOptions.Count <= 0)
                return null;

            return m_aoOptions[m_iSelectedOption];
        }

        public bool setSelectedOption(string oNewSelected)
        {
            if (m_aoOptions != null)
            {
                // FindIndex yields -1 when no option matches. The index overload below rejects -1,
                // so an unknown string returns false and changes nothing.
                var t = m_aoOptions.FindIndex(oOption => (oOption == oNewSelected));
                return setSelectedOption(t);
            }

            return false;
        }

        public bool setSelectedOption(int iIndex)
        {
            // Accepts only indices inside the list that are at least clamp.x and strictly below
            // clamp.y. The events fire even when iIndex equals the current index.
            if (iIndex >= m_vClamp.x && iIndex < m_vClamp.y && iIndex >= 0 && iIndex < m_aoOptions.Count)
            {
                m_iSelectedOption = iIndex;
                updateText();
            
                m_oOptionChangeEvent.Invoke(m_aoOptions[m_iSelectedOption]);
                m_oOptionIndexChangedEvent.Invoke(m_iSelectedOption);
                
                return true;
            }

            return false;
        }

        #endregion

        #region engine methods
        private void OnEnable()
        {
            // Re-applies the clamp to the serialized list and refreshes the label each time the
            // object is enabled.
            setOptions(m_aoOptions);
            updateText();
        }
        private void Update()
        {
            // Input is read only while this button is the EventSystem's selected object and there
            // is at least one option.
            if (EventSystem.current.currentSelectedGameObject == gameObject && isActiveAndEnabled && m_aoOptions != null && m_aoOptions.Count > 0)
            {
                bool bOptionChanged = false;
                if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("left"))
                {
                    int iPrevOption = m_iSelectedOption;
                    m_iSelectedOption--;
                    // Stepping below 0 or below clamp.x wraps to the last option when cycling; the
                    // clamp then caps it at clamp.y. Without cycling the remainder keeps the
                    // stepped value and the clamp lifts it back to clamp.x. Example: with clamp
                    // (2, max), index 2 steps to 1, 1 % Count stays 1 and the clamp returns 2, so
                    // nothing changes and no event fires.
                    if (m_iSelectedOption < 0 || m_iSelectedOption < m_vClamp.x)
                    {
                        m_iSelectedOption = m_bCycleOptions ? m_aoOptions.Count - 1 : (m_iSelectedOption % m_aoOptions.Count);
                        m_iSelectedOption = Mathf.Clamp(m_iSelectedOption, m_vClamp.x, m_vClamp.y);
                    }

                    bOptionChanged = (m_iSelectedOption != iPrevOption);
                }
                else if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("right"))
                {
                    int iPrevOption = m_iSelectedOption;
                    m_iSelectedOption++;
                    // Cycling wraps to 0, and the clamp then lifts that to clamp.x. Example: with
                    // 4 options and clamp (1, max), index 3 steps to 4, wraps to 0 and is clamped
                    // to 1.
                    if (m_iSelectedOption >= m_aoOptions.Count || m_iSelectedOption > m_vClamp.y)
                    {                     
                        // Without cycling the index stays at the previous option, which the clamp
                        // then keeps within bounds.
                        m_iSelectedOption = m_bCycleOptions ? 0 : iPrevOption;
                        m_iSelectedOption = Mathf.Clamp(m_iSelectedOption, m_vClamp.x, m_vClamp.y);
                    }

                    bOptionChanged = (m_iSelectedOption != iPrevOption);
                }


                // The label refreshes before the events fire. A step that the bounds cancel fires
                // nothing.
                if (bOptionChanged)
                {
                    updateText();
                    m_oOptionChangeEvent.Invoke(m_aoOptions[m_iSelectedOption]);
                    m_oOptionIndexChangedEvent.Invoke(m_iSelectedOption);
                }
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Shows null text when the list is missing or the index lies outside it. Both arrows hide
        /// when there are fewer than two options, and both show when cycling is on. Otherwise each
        /// arrow depends on how the index compares with the list size and the clamp range.
        /// </summary>
        public void updateText()
        {
            var sText = (string)null;

            int iCount = 0;
            if (m_aoOptions != null)
            {
                iCount = m_aoOptions.Count;
                sText = (m_iSelectedOption >= 0 && m_iSelectedOption < iCount) ? m_aoOptions[m_iSelectedOption] : null;
            }

            if (m_oText != null)
            {
                m_oText.text = sText;
            }
            if (m_oArrowRight != null) m_oArrowRight.SetActive(iCount > 1 && (m_bCycleOptions || (m_iSelectedOption < iCount && m_iSelectedOption <= m_vClamp.y)));
            if (m_oArrowLeft != null) m_oArrowLeft.SetActive(iCount > 1 && (m_bCycleOptions || (m_iSelectedOption > 0 && m_iSelectedOption >= m_vClamp.x)));
        }
        #endregion
    }
}
