/*
 * Base for state transitions that need the owning player, which is found among the parents at
 * Awake.
 */
using UnityEngine;

namespace bounce {
    public class PlayerTransition : StateTransition {

        protected PlayerEntity m_oPlayer;

        //--------------------------------------------------------------------
        public void Awake() {
            m_oPlayer = transform.GetComponentInParent<PlayerEntity>();
        }
    }
}
