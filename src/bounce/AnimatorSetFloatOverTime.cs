/*
 * Behavior that drives an Animator float parameter along a curve while active: activate writes the
 * starting value, and each update samples the curve at the state timer divided by m_fTotalTime,
 * scaled by m_fTotalValue.
 */
using UnityEngine;

namespace bounce
{
    public class AnimatorSetFloatOverTime : Behavior
    {
        public FENVERIXComponentAnimator m_oAnimator;
        public string m_sName;
        public float m_fTotalTime;
        public float m_fTotalValue;
        public AnimationCurve m_oNormalizedValueOverTime;

        private int m_iID;

        override protected void initialize()
        {
            base.initialize();
            m_iID = Animator.StringToHash(m_sName);
        }

        public override void activate()
        {
            base.activate();

            // A zero duration jumps straight to the curve sampled far past its end, and update
            // then skips sampling, avoiding a division by zero.
            if (Utils.approximately(m_fTotalTime, 0f))
            {
                m_oAnimator.get().SetFloat(m_iID, m_oNormalizedValueOverTime.Evaluate(float.MaxValue) * m_fTotalValue);
            }
            else
            {
                m_oAnimator.get().SetFloat(m_iID, m_oNormalizedValueOverTime.Evaluate(0f) * m_fTotalValue);
            }
        }

        public override void update()
        {
            base.update();

            if (!Utils.approximately(m_fTotalTime, 0f))
            {
                // Example: total time 2, timer 1 and total value 10 give the curve at 0.5 times
                // 10; the ratio is not clamped.
                m_oAnimator.get().SetFloat(m_iID, m_oNormalizedValueOverTime.Evaluate(m_oState.m_fTimer / m_fTotalTime) * m_fTotalValue);
            }
        }
    }
}
