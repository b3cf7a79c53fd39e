/*
 * Plays a localized end-of-match sound list for every match-ended event through a single check
 * that ignores the event data and always applies.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "MatchEndedNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/MatchEndedNarratorBehaviour", order = 1)]
    public class MatchEndedNarratorBehaviour : NarrationBehaviour<MatchEndedEvent>
    {
        [InjectLocalization("end_match")]
        [SerializeField]
        private AudioList _matchEndedNarrationSounds;

        [NarrationCheck]
        bool TryGetMatchEnded(MatchEndedEvent eventData, out AudioList narrationSound)
        {
            narrationSound = _matchEndedNarrationSounds;
            return true;
        }
    }
}
