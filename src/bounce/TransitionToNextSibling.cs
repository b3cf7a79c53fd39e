/*
 * Once the state timer reaches m_fWaitTime, switches to the next sibling of this transform through
 * changeToMe(false); a wait of 0 switches on the first update.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace bounce
{
    public class TransitionToNextSibling : Behavior
    {
        public float m_fWaitTime;

        public override void update()
        {
            base.update();

            if (m_oState.m_fTimer >= m_fWaitTime)
            {
                UnityUtils.getNextSibling(transform).changeToMe(false);
            }
        }
    }
}
