/*
 * A behavior that drives ThemesTransitionMixer. Activating it optionally resets the enter theme,
 * then mixes to it using its own fade divider. Deactivating it sets the mixer's init flag, then
 * mixes to the exit theme unless that is None.
 */
using UnityEngine;

namespace bounce
{
    public class TransitionBetweenThemes : Behavior
    {
        [SerializeField]
        private float m_fTransitionSpeedDivider = 2;

        [SerializeField]
        private eMusicThemesType m_oThemeOnEnter;

        [SerializeField]
        private eMusicThemesType m_oThemeOnExit = eMusicThemesType.None;

        [SerializeField]
        private bool m_bComingFromInit;
        
        [SerializeField]
        private bool m_bResetThemesValues;

        public override void activate()
        {
            base.activate();

            if (m_bResetThemesValues)
            {
                SceneSingleton<ThemesTransitionMixer>.Instance.resetThemesValues(m_oThemeOnEnter);
            }
            
            SceneSingleton<ThemesTransitionMixer>.Instance.MixSourceTargetTheme(m_oThemeOnEnter, m_fTransitionSpeedDivider);
        }

        public override void deactivate()
        {
            // Set before the exit mix, so a true value makes the mixer drop this very exit request
            // unless it is the practice mode theme.
            SceneSingleton<ThemesTransitionMixer>.Instance.ComingFromInit(m_bComingFromInit);
            
            if (m_oThemeOnExit == eMusicThemesType.None)
                return; 

            SceneSingleton<ThemesTransitionMixer>.Instance.MixSourceTargetTheme(m_oThemeOnExit);
        }
    } 
}
