/*
 * Plays m_oUnit with arguments 1.0 and true while enabled and destroys the returned audio object
 * when disabled.
 */
using UnityEngine;

namespace bounce
{
    public class LoopSoundUnitByTime : MonoBehaviour
    {
        public SoundUnit m_oUnit;

        private AudioSource m_oUnitInstanced;

        private void OnEnable()
        {
            m_oUnitInstanced    = m_oUnit.play(1.0f, true);
        }

        private void OnDisable()
        {
            // Skipped when play returned no AudioSource.
            if (m_oUnitInstanced != null)
            {
                Utils.destroy(m_oUnitInstanced.gameObject, 0);
            }
        }
    }
}
