using System;
using UnityEngine;

namespace bounce
{
    /// <summary>
    /// A change to a state after a delay, run by the machine it sits in; setup replaces a pending
    /// one and clear drops it.
    /// </summary>
    public class ChangeStateDelayed : Behavior
    {
        [NonSerialized] public bool m_bChange;
        [NonSerialized] public State m_oTarget;
        float m_fTimeLeft;

        public void setup(float _fDelay, State _oTarget)
        {
            m_bChange = true;
            m_oTarget = _oTarget;
            m_fTimeLeft = _fDelay;
        }

        public void clear()
        {
            m_bChange = false;
            m_oTarget = null;
        }

        public override void update()
        {
            base.update();
            if (!m_bChange) return;
            m_fTimeLeft -= Time.deltaTime;
            if (m_fTimeLeft > 0f) return;
            State oTarget = m_oTarget;
            clear();
            oTarget.changeToMe();
        }
    }
}
