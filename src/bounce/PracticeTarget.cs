using UnityEngine;

namespace bounce
{
    /// <summary>
    /// The floor marker a practice step asks the player to reach.
    /// </summary>
    public class PracticeTarget : MonoBehaviour
    {
        [SerializeField] Animator m_oAnimator;

        public void PlayAnimation(string _sAnimation)
        {
            Utils.play(m_oAnimator, _sAnimation);
        }
    }
}
