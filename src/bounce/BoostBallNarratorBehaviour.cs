/*
 * Answers every boost-shot event with the same localized sound list; its one check ignores the
 * event and always applies.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "BoostBallNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/BoostBallNarratorBehaviour", order = 1)]
    public class BoostBallNarratorBehaviour : NarrationBehaviour<BoostShootEvent>
    {
        [InjectLocalization("party_mode_boost_times")]
        [SerializeField]
        private AudioList _doublePointsNarrationSounds;


        [NarrationCheck]
        bool TryDoublePoints(BoostShootEvent shootScoredEvent, out AudioList narrationSound)
        {
            // The event parameter is unused; only the serialized list decides what plays.
            narrationSound = _doublePointsNarrationSounds;
            return true;
        }
    }
}
