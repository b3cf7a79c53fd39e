/*
 * On-screen name entry keyboard built from the characters in m_asLetters, one per letter button,
 * which accepts both button clicks and physical keys. ShowKeyboard opens it, keeps a backup of the
 * text and registers a one-shot close callback. Enter, Cancel or Escape raise a NameEntered or
 * NameCancel event through EventManager and set m_bExit, and the next Update then closes the
 * keyboard. A three-state shift (off, one letter, held) controls letter case and the button
 * labels, and AppendText limits what can be typed.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using RTLTMPro;
using Rewired;

namespace bounce
{
    public class VirtualKeyboard : SceneSingleton<VirtualKeyboard>
    {
        /// <summary>
        /// Maximum length when appending digits; letters and spaces stop at two characters, as
        /// AppendText shows.
        /// </summary>
        public int m_iNameLengthAllowed = 4;

        public Animator m_aAnimator;

        // Buttons
        public Button[] m_aoLetters;

        public Button m_oSpacebar;
        public Button m_oBackspace;
        public Button m_oShift;
        public Button m_oEnter;

        // Other stuff
        public RTLTextMeshPro m_oInputText;

        /// <summary>
        /// Indexed by eShiftState value; the image at index i shows only while the state equals i.
        /// </summary>
        public GameObject[] m_aoShiftImages;

        public enum eShiftState
        {
            OFF = 0,
            ONE,
            DOWN,
            NUM_STATES
        };

        /// <summary>
        /// One character per button; its order must match m_aoLetters and also fixes the order of
        /// m_keys.
        /// </summary>
        public string m_asLetters;
        /// <summary>
        /// Starts at ONE, which matches the uppercase labels Awake sets.
        /// </summary>
        private eShiftState m_eShiftState = eShiftState.ONE;
        private string m_sText;
        private string m_sTextBackup;

        private bool m_bExit = false;
        private bool m_bActive = false;
        /// <summary>
        /// Set when the keyboard opens and cleared at the end of Update, so one Update pass after
        /// opening handles no keys.
        /// </summary>
        private bool m_justEntered = false;

        /// <summary>
        /// Physical key for each character, filled in Awake in the same index order as m_asLetters.
        /// </summary>
        private List<KeyCode> m_keys = new List<KeyCode>();

        private UnityEvent m_oOnClosedEvent = new UnityEvent();

        public override void Awake()
        {
            base.Awake();
            SetInputText("");

            // Stops at the shorter of the string and the button array; any extra buttons are
            // hidden after the loop.
            for (int i = 0; i < m_asLetters.Length && i < m_aoLetters.Length; i++)
            {
                Button oLetter = m_aoLetters[i];
                // Declared inside the loop, so each click listener captures its own character.
                string letter = m_asLetters.Substring(i, 1);

                oLetter
                    .GetComponentInChildren<RTLTextMeshPro>()
                    .text = letter.ToUpper();

                oLetter.onClick.AddListener(
                    () => OnLetterPressed(letter)
                );

                oLetter.gameObject.SetActive(true);

                // Exactly one key is added per character, keeping m_keys aligned with m_asLetters.
                // Any character that is not special-cased and not a digit must name a KeyCode once
                // uppercased, or Enum.Parse throws.
                if (letter.ToUpper() == "Ñ")
                    m_keys.Add(KeyCode.Semicolon);
                else if (letter == ".")
                    m_keys.Add(KeyCode.Period);
                else if (letter == ",")
                    m_keys.Add(KeyCode.Comma);
                else if (letter == "_")
                    m_keys.Add(KeyCode.Underscore);
                else if (letter == "/")
                    m_keys.Add(KeyCode.Slash);
                else
                {
                    int n;
                    if (Int32.TryParse(letter, out n))
                        m_keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), "Alpha" + letter));
                    else
                        m_keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), letter.ToUpper()));
                }
            }

            if (m_aoLetters.Length > m_asLetters.Length)
            {
                for (int i = m_asLetters.Length; i < m_aoLetters.Length; i++)
                {
                    m_aoLetters[i].gameObject.SetActive(false);
                }
            }
        }

        public void ShowKeyboard(bool value, UnityAction _oOnClosedAction)
        {
            // The listener fires once, when the keyboard next closes, and is then removed along
            // with all others.
            m_oOnClosedEvent.AddListener(_oOnClosedAction);
            ShowKeyboard(value);
        }

        public void ShowKeyboard(bool value)
        {
            if (value)
            {
                // Saved so Cancel, or Enter with empty text, can restore the previous name.
                m_sTextBackup = m_sText;
                // An empty name starts with a capital letter; an existing one continues in
                // lowercase.
                SetShiftState(Utils.isNullOrEmpty(m_sText) ? eShiftState.ONE : eShiftState.OFF);

                m_aAnimator.SetTrigger("keyboardIn");
                EventSystem.current.SetSelectedGameObject(m_oEnter.gameObject);

                m_justEntered = true;
            }
            else
            {
                m_aAnimator.SetTrigger("keyboardOut");
                // Invoke runs before RemoveAllListeners, so every registered callback fires
                // exactly once.
                m_oOnClosedEvent.Invoke();
                m_oOnClosedEvent.RemoveAllListeners();
            }

            m_bActive = value;
        }

        public string GetInputText()
        {
            return m_sText;
        }

        public void SetInputText(string text)
        {
            m_sText = text;
            m_oInputText.text = m_sText;
        }

        private void AppendText(string _sText)
        {
            int iCurrentVal = 0;

            // Non-digit text is added only while the text is shorter than two characters, and
            // digits only while it is shorter than m_iNameLengthAllowed. With the default 4, AB
            // plus C is refused, AB plus 7 gives AB7, and AB79 plus 1 is refused.
            if (m_sText.Length < 2 && !int.TryParse(_sText, out iCurrentVal))
            {
                SetInputText(m_sText + _sText);
            }
            else if (m_sText.Length < m_iNameLengthAllowed && int.TryParse(_sText, out iCurrentVal))
            {
                SetInputText(m_sText + _sText);
            }
        }

        public void OnLetterPressed(string letter) 
        {
            // ONE and DOWN type uppercase, OFF types lowercase.
            AppendText(m_eShiftState == eShiftState.OFF ? letter.ToLower() : letter.ToUpper());
            
            // Reset shift state
            if (m_eShiftState == eShiftState.ONE)
            {
                SetShiftState(eShiftState.OFF);
            }
        }

        public void OnShiftPressed() 
        {
            // Cycles OFF, ONE, DOWN and back to OFF, since NUM_STATES is 3.
            SetShiftState((eShiftState)(((int)m_eShiftState + 1) % (int)eShiftState.NUM_STATES));
        }

        public void SetShiftState(eShiftState newState)
        {
            if (m_eShiftState != newState)
            {
                // Labels only change when leaving or entering OFF, because ONE and DOWN both show
                // uppercase.
                if (m_eShiftState == eShiftState.OFF)
                {
                    for (int i = 0; i < m_asLetters.Length && i < m_aoLetters.Length; i++)
                    {
                        Button oLetter = m_aoLetters[i];
                        string letter = m_asLetters.Substring(i, 1);

                        oLetter
                            .GetComponentInChildren<RTLTextMeshPro>()
                            .text = letter.ToUpper();
                    }
                }
                else if (newState == eShiftState.OFF)
                {
                    for (int i = 0; i < m_asLetters.Length && i < m_aoLetters.Length; i++)
                    {
                        Button oLetter = m_aoLetters[i];
                        string letter = m_asLetters.Substring(i, 1);

                        oLetter
                            .GetComponentInChildren<RTLTextMeshPro>()
                            .text = letter.ToLower();
                    }
                }

                m_eShiftState = newState;

                for (int i = 0; i < m_aoShiftImages.Length; i++)
                {
                    m_aoShiftImages[i].SetActive(m_eShiftState == (eShiftState)i);
                }
            }
        }

        public void OnSpacePressed()
        {
            // Refuses a leading space and two spaces in a row; AppendText may still refuse it by
            // length.
            if (m_sText.Length > 0 && !m_sText.EndsWith(" "))
            {
                AppendText(" ");

                // If shift is not pressed, change to single, and then next state will be OFF
                if (m_eShiftState == eShiftState.OFF)
                {
                    SetShiftState(eShiftState.ONE);
                }
            }
        }

        public void OnBackspacePressed() 
        {
            if (m_sText.Length > 0)
            {
                SetInputText(m_sText.Substring(0, m_sText.Length - 1));

                // Emptying the text re-arms the single capital letter, as at the start of a name.
                if (m_oInputText.text.Length == 0)
                {
                    if (m_eShiftState == eShiftState.OFF)
                        SetShiftState(eShiftState.ONE);
                }
            }
        }

        public void OnEnterPressed()
        {
            // Update keeps Enter interactable only while the text is non-empty and no exit is
            // pending, which blocks a second press before the close.
            if (!m_oEnter.interactable)
                return;

            if (m_sText.Length == 0)
            {
                m_sText = m_sTextBackup;
            }

            SceneSingleton<EventManager>.Instance.TriggerEvent("NameEntered");
            // Closing is left to the next Update, which sees m_bExit.
            m_bExit = true;
        }

        public void OnCancelPressed()
        {
            m_sText = m_sTextBackup;
            SceneSingleton<EventManager>.Instance.TriggerEvent("NameCancel");
            m_bExit = true;
        }

        void Update()
        {
            // Recomputed every frame, before the exit check, so Enter is disabled while closing.
            m_oEnter.interactable = !m_bExit && m_sText.Length > 0;

            if (m_bExit)
            {
                m_bExit = false;
                ShowKeyboard(false);
            }
            else
            {
                if (m_bActive && !m_justEntered)
                {
                    bool keyPressed = false;

                    #region Shift State
                    // Holding either shift key forces DOWN each frame; on release the state falls
                    // back to ONE for empty text, else OFF.
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {
                        SetShiftState(eShiftState.DOWN);
                    }
                    else if (Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.RightShift))
                    {
                        SetShiftState(m_sText.Length == 0 ? eShiftState.ONE : eShiftState.OFF);
                    }
                    #endregion

                    #region UI controls
                    if (Input.GetKeyDown(KeyCode.Space))
                    {
                        OnSpacePressed();
                    }
                    else if (Input.GetKeyDown(KeyCode.Backspace) ||
                                Input.GetKeyDown(KeyCode.Delete) ||
                                SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UIDelete"))
                    {
                        keyPressed = true;
                        OnBackspacePressed();
                    }
                    else if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UIStart") &&
                                !Input.GetKeyDown(KeyCode.KeypadEnter) &&
                                !Input.GetKeyDown(KeyCode.Return))
                    {
                        OnEnterPressed();
                    }
                    #endregion

                    #region Letters
                    else
                    {
                        // Every letter key pressed this frame is appended, in m_asLetters order
                        // rather than press order.
                        for (int i = 0; i < m_keys.Count; i++)
                        {
                            if (Input.GetKeyDown(m_keys[i]))
                            {
                                OnLetterPressed(m_asLetters.Substring(i, 1));
                                keyPressed = true;
                            }
                        }
                    }
                    #endregion

                    #region Cancel
                    // Cancel is ignored in a frame where a letter or delete was handled; space
                    // does not set keyPressed.
                    if (!keyPressed)
                    {
                        if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UICancel") || 
                            Input.GetKeyDown(KeyCode.Escape))
                        {
                            // Same steps as OnCancelPressed.
                            m_sText = m_sTextBackup;
                            SceneSingleton<EventManager>.Instance.TriggerEvent("NameCancel");
                            m_bExit = true;
                        }
                    }
                    #endregion
                }
            }

            // Cleared every time, so only one Update after opening is skipped.
            m_justEntered = false;
        }
    }
}
