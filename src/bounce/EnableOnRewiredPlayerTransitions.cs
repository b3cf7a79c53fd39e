/*
 * When played, finds every TransitionOnRewiredPlayerAction on the other state's GameObject and
 * sets enabled to m_bEnable on those whose action name is listed in m_asForActions; other
 * transitions are left untouched.
 */
using System;
using UnityEngine;

namespace bounce
{
    [System.Serializable]
    public class EnableOnRewiredPlayerTransitions : TimedEvent
    {
        public State m_oOtherState;
        public string[] m_asForActions;
        public bool m_bEnable = true;

        override public void play()
        {
            base.play();

            TransitionOnRewiredPlayerAction[] aoTransitions = m_oOtherState.GetComponents<TransitionOnRewiredPlayerAction>();
            for (int i = 0; i < aoTransitions.Length; ++i)
            {
                for (int j = 0; j < m_asForActions.Length; ++j)
                {
                    // One matching name settles a transition, so the inner search stops there.
                    if (aoTransitions[i].m_sAction == m_asForActions[j])
                    {
                        aoTransitions[i].enabled = m_bEnable;
                        break;
                    }
                }
            }
        }
    }
}
