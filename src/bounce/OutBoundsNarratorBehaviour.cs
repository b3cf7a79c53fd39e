/*
 * Answers every out-of-bounds event with one serialized sound list through a single check that
 * always applies.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "OutBoundsNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/OutBoundsNarratorBehaviour", order = 1)]
    public class OutBoundsNarratorBehaviour : NarrationBehaviour<OutBoundsEvent>
    {
        [SerializeField]
        AudioList _outBoundsNarrationSounds;
        [SerializeField]
        AudioList m_oOutBoundsNarrationSounds;

        [NarrationCheck]
        bool TryOutOfBounds(OutBoundsEvent outBoundsEvent, out AudioList narrationSound)
        {
            // The event's fields play no part; the result depends only on the serialized list.
            narrationSound = _outBoundsNarrationSounds;
            return true;
        }

    }
}
