/*
 * Edits one BasketMatchSettings through a vertical list of selectors and hands it to a callback
 * when the last entry is pressed. Awake wraps each selector in a SliderNavigable, builds a linear
 * navigation matrix and attaches the accept handler to the final entry only. setUp, called after
 * Awake, saves the current menu buttons, gives every selector the same settings object and
 * subscribes the callback. Each frame Update moves through the matrix. Cancel closes without
 * calling back, and submit presses the current entry. disable restores the saved buttons and drops
 * the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;

namespace bounce {
    public class SeasonSettingsPanel : MonoBehaviour {

        [SerializeField]
        private SideSelectorPlus[] m_aoSelectors;

        private BasketMatchSettings m_oModifyingSettings;

        private MatrixNavigator m_oMatrixNavigator;

        private MenuNavigation.Button m_iNavigationButtonsBeforeSettings;
        private Action<BasketMatchSettings> m_oOnSettingsAccepted;

        #region Unity events
        private void Awake() {
            var asNavigables = new List<INavigable>();
            for (int i = 0; i < m_aoSelectors.Length; i++) {
                asNavigables.Add(new SliderNavigable(m_aoSelectors[i]));
            }
            // Last() throws if no selectors are assigned. Only the final row accepts the settings,
            // so pressing any other row just plays the select sound.
            var oLastNavigable = asNavigables.Last();
            oLastNavigable.OnPressed += AcceptSettings;

            m_oMatrixNavigator = new MatrixNavigator().setUpLinearMatrix(asNavigables).SetUpAllHoveredEvents(OptionHovered);
        }

        #endregion

        /// <summary>
        /// The callback receives the same settings instance that setUp was given, and disable then
        /// clears it, so each accept reaches the callback at most once.
        /// </summary>
        private void AcceptSettings(INavigable arg1, bool arg2) {
            m_oOnSettingsAccepted?.Invoke(m_oModifyingSettings);
            disable();
        }
        #region Seasons Settings
        public void setUp(BasketMatchSettings oSettings, Action<BasketMatchSettings> onSettings)
        {
            m_iNavigationButtonsBeforeSettings = SceneSingleton<MenuNavigation>.Instance.getButtons();

            gameObject.SetActive(true);
            // The delegate is combined rather than replaced, so calling setUp twice without a
            // disable in between makes both callbacks fire on accept.
            m_oOnSettingsAccepted += onSettings;
            m_oMatrixNavigator.WithFirstSelected(0);
            m_oModifyingSettings = oSettings;
            for (int i = 0; i < m_aoSelectors.Length; i++) {
                m_aoSelectors[i].setup(oSettings, eGameMode.QUICK_MATCH);
            }
        }

        private void OptionHovered(INavigable oNavigable, bool bHovered, bool bRightPlayer) {
            int iIndex = m_oMatrixNavigator.getNavigableIndex(oNavigable);
            // The matrix index doubles as the selector index, which holds because Awake adds the
            // navigables in the same order as m_aoSelectors.
            m_aoSelectors[iIndex].Animator.SetTrigger(bHovered ? "Selected" : "Normal");
            if(bHovered) {
                AudioHelper.PlayUISelect();
                // The Apply hint is shown only on the last row, matching the only entry that
                // accepts the settings.
                SceneSingleton<MenuNavigation>.Instance.setButtons(iIndex == m_aoSelectors.Length - 1 ? MenuNavigation.Button.Back | MenuNavigation.Button.Apply : MenuNavigation.Button.Back);
            }
        }

        public void Update() {
            // Navigation runs before the buttons are checked, so a hover change and a submit in
            // the same frame act on the newly hovered entry.
            m_oMatrixNavigator.UpdateMatrixNavigation();
            if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UICancel")) {
                disable();
            } else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UISubmit")) {
                m_oMatrixNavigator.currentNavigable.Press(true);
            }
        }

        private void disable() {
            SceneSingleton<MenuNavigation>.Instance.setButtons(m_iNavigationButtonsBeforeSettings);
            m_oOnSettingsAccepted = null;
            gameObject.SetActive(false);
        }

        #endregion

        /// <summary>
        /// Adapts one SideSelectorPlus to INavigable. Horizontal input changes the selector's value
        /// and keeps focus, and other directions move to the neighbour stored in m_aoNeighbors.
        /// </summary>
        private class SliderNavigable : INavigable {

            private SideSelectorPlus m_oSlider;
            public SliderNavigable(SideSelectorPlus oSlider) { m_oSlider = oSlider; }

            #region INavigable methods
            public Action<INavigable, bool, bool> OnHovered { get; set; }
            public Action<INavigable, bool> OnPressed { get; set; }
            public bool m_bCanHover { get; set; }
            public bool m_bIsPressed { get; set; }
            public bool m_bBeingHovered { get; set; }
            public INavigable[,] m_aoNeighbors { get; set; }

            public INavigable Navigate(Vector2 pos, bool bLeftPlayer = false) {
                // A pos with x 1 and y 0 calls changeValue(false), and one with x 1 and y 2 calls
                // changeValue(true). In both cases focus stays on this entry. Every other pos
                // falls through to the neighbour lookup.
                if ((int)pos.x == 1) {
                    if ((int)pos.y == 0) {
                        m_oSlider.changeValue(false);
                        return this;
                    } else if ((int)pos.y == 2) {
                        m_oSlider.changeValue(true);
                        return this;
                    }
                }
                INavigable oNewNavigable = m_aoNeighbors[(int)pos.x, (int)pos.y];
                if (oNewNavigable != null && !oNewNavigable.CanNavigate()) { return oNewNavigable.Navigate(pos, bLeftPlayer); }
                // A missing neighbour at the edge of the matrix keeps focus on the current entry.
                return oNewNavigable ?? this;
            }
            public INavigable Hovered(bool hovered, bool bRightPlayer = true) {
                OnHovered?.Invoke(this, hovered, bRightPlayer);
                return this;
            }
            /// <summary>
            /// Both arguments are ignored. The sound always plays and OnPressed is always invoked
            /// with true.
            /// </summary>
            public void Press(bool pressed, bool bWithAudio = true) {
                AudioHelper.PlayUISelect();
                OnPressed?.Invoke(this, true);
            }
            public void SetPressed() { }
            public bool CanNavigate() { return true; }
            public void SetNeighbors(INavigable[,] aoNeighbors) { m_aoNeighbors = aoNeighbors; }
            #endregion
        }


    }
}
