/*
 * Plays the fixed clean-shot net animation on both the right and left hoops at once.
 */
using UnityEngine;

namespace bounce {
    public class HalfTimeEventHandler : MonoBehaviour {

        [SerializeField] private GoalNetUpdaterMaster m_oRightNet;
        [SerializeField] private GoalNetUpdaterMaster m_oLeftNet;

        public void PlayNetAnimation() {
            m_oRightNet.PlayCleanShoot();
            m_oLeftNet.PlayCleanShoot();
        }
    }
}
