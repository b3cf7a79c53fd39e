using System;
using UnityEngine;

namespace bounce
{
    /// <summary>
    /// The bar of button hints under the menus: setButtons shows the hint of each flag set, and
    /// setEnabled shows or hides the whole bar.
    /// </summary>
    public class MenuNavigation : SceneSingleton<MenuNavigation>
    {
        /// <summary>One hint per flag. NONE, MOVE and SELECT are older names of None, Move and SelectWithA.</summary>
        [Flags]
        public enum Button
        {
            None = 0,
            Back = 1 << 0,
            Continue = 1 << 1,
            SelectWithA = 1 << 2,
            Move = 1 << 3,
            Apply = 1 << 4,
            Random = 1 << 5,
            Favorite = 1 << 6,
            Delete = 1 << 7,
            Change = 1 << 8,
            MatchSettings = 1 << 9,
            PartySettings = 1 << 10,
            SelectLogo = 1 << 11,
            SelectJersey = 1 << 12,
            SeasonDrawGroups = 1 << 13,
            Simulate = 1 << 14,
            Skip = 1 << 15,
            Penalties = 1 << 16,
            WesternConference = 1 << 17,
            EasternConferenceLeft = 1 << 18,
            EasternConferenceRight = 1 << 19,
            TournamentFinals = 1 << 20,
            NONE = None,
            MOVE = Move,
            SELECT = SelectWithA,
        }

        [Serializable]
        public class ButtonHint
        {
            public Button m_eButton;
            public GameObject m_oHint;
        }

        [SerializeField] private ButtonHint[] m_aoHints = new ButtonHint[0];

        private Button m_eButtons;

        // ================================================================ //
        // BUTTONS
        // ================================================================ //

        public void setButtons(Button _eButtons)
        {
            m_eButtons = _eButtons;
            foreach (ButtonHint o in m_aoHints) o.m_oHint.SetActive((_eButtons & o.m_eButton) != 0);
        }

        public Button getButtons() { return m_eButtons; }

        /// <summary>True when the bar is shown and one of the given buttons is set on it.</summary>
        public bool getIsVisible(Button _eButton) { return gameObject.activeInHierarchy && (m_eButtons & _eButton) != 0; }

        public void setEnabled(bool _bEnabled) { gameObject.SetActive(_bEnabled); }
    }
}
