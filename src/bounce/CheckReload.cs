/*
 * As soon as this behavior activates, it hands control to the serialized next state through
 * changeToMe(false).
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace bounce
{
    public class CheckReload : Behavior
    {
        [SerializeField] private State m_oNextState;

        public override void activate()
        {
            base.activate();
            m_oNextState.changeToMe(false);
        }
    }
}
