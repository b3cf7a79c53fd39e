/*
 * Exposes a character's animator and its ball and trail attachment transforms to other components.
 */
using UnityEngine;

namespace bounce {
    public class PlayerVisualCharacter : MonoBehaviour {
        public Animator m_oAnimator;
        public Transform m_oBallLink;
        public Transform m_oTrailLink;       
    }
}
