/*
 * A state behavior that waits until the court's net animation has finished, then runs a timer and
 * switches to the target state when it expires.
 */
using UnityEngine;
using UnityEngine.UI;

namespace bounce {
    public class OnBallNetReleased : Behavior {
        public float m_fTimer = 1f;
        public State m_oTargetState = null;
        private Timer m_oTimer;
        private bool m_bActivated;

        public override void activate() {
            base.activate();
            m_bActivated = false;
        }

        public override void update() {
            base.update();

            if (SceneSingleton<CourtManager>.Instance.isNetFinished()) {
                if (!m_bActivated) {
                    // Only the first finished frame starts the timer, so the switch comes m_fTimer
                    // seconds later.
                    m_bActivated = !m_bActivated;

                    m_oTimer.start(m_fTimer, false);
                }
                else if (m_oTimer.isFinished()) {
                    m_oTargetState.changeToMe(false);
                }
            }
        }
    }
}
