/*
 * Shows a pop-up pause button a set time into a practice step, then holds the practice in a fake
 * pause until the player presses a chosen input. update fires the pop-up once and registers an
 * input wait with PracticeManager. PracticeManager later calls changePlayerState, which switches
 * the player into the configured mechanic and hides the button. m_bJumpToNextOnPause decides
 * whether next() runs when the pause starts or when it ends.
 */
using UnityEngine;

namespace bounce
{
    public class PracticeFakePause : PracticeBehavior
    {
        [SerializeField] float m_fTimeToPause;
        [SerializeField] string m_sInputToWait = "action4";
        [SerializeField] string m_sButtonToShow;
        [SerializeField] PracticeManager.eFakePauseToState m_eMachanicToChange;
        [SerializeField] bool m_bJumpToNextOnPause = true;
        [SerializeField] Vector2 m_v2PopUpPosition;

        private PracticePauseButton m_oPauseButton;
        bool m_bEventFired;
        private Animator m_oAnimator;

        public override void activate()
        {
            m_bEventFired = false;

            // The button is fetched from InGameUI only on the first activation and reused after
            // that.
            if (m_oPauseButton == null)
            {
                m_oPauseButton = SceneSingleton<InGameUI>.Instance.PauseButtonUI;
            }

            m_oAnimator = m_oPauseButton.Animator;

            // The ignore list is reset, so afterwards it holds only this button's animator.
            PauseAllAnimators.CleanIgnore();
            PauseAllAnimators.Ignore(m_oPauseButton.Animator);

            base.activate();
        }

        public override void update()
        {
            base.update();

            // Fires on the first update where the state timer reaches m_fTimeToPause, for example
            // the first frame at or past 2 seconds when that is the setting; m_bEventFired stops
            // later frames from firing again.
            if (m_oState.m_fTimer >= m_fTimeToPause && !m_bEventFired)
            {
                m_oPauseButton.gameObject.SetActive(true);
                m_oPauseButton.SetPosition(m_v2PopUpPosition);
                m_oPauseButton.SetText(m_sButtonToShow);
                StateMachineSingleton<PracticeManager>.Instance.WaitPracticePlayerInput(new PracticeManager.PracticeFakePause(m_sInputToWait, changePlayerState));
                m_bEventFired = true;

                m_oAnimator.enabled = true;
                m_oPauseButton.play("show");
                m_oAnimator.enabled = true;

                if (m_bJumpToNextOnPause)
                {
                    next();
                }
            }
        }

        /// <summary>
        /// Called by PracticeManager.updatePracticeInPause once the awaited input is pressed. The
        /// mechanic is looked up through FakePauseMapping, so a value with no mapping entry changes
        /// nothing.
        /// </summary>
        void changePlayerState()
        {
            m_bEventFired = false;
            StateMachineSingleton<PracticeManager>.Instance.m_oFakePauseMapping.playerTo(m_eMachanicToChange);
            m_oPauseButton.play("hide");

            if (!m_bJumpToNextOnPause)
            {
                next();
            }
        }

        public override void deactivate()
        {
            base.deactivate();
        }
    }
}
