/*
 * Supplies one inspector-set audio list for every time-left event, with no condition.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "TimeLeftNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/TimeLeftNarratorBehaviour", order = 1)]
    public class TimeLeftNarratorBehaviour : NarrationBehaviour<TimeLeftNarrationEvent>
    {
        [SerializeField] private AudioList m_oTimeLeftAudioList;
        
        [NarrationCheck]
        private bool TryGetMatchEnded(TimeLeftNarrationEvent eventData, out AudioList narrationSound)
        {
            // Returns true for every event, so the outcome depends only on the assigned list.
            narrationSound = m_oTimeLeftAudioList;
            return true;
        }
    }
}
