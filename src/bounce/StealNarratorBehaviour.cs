/*
 * Picks steal narration by whether the steal succeeded, using a serialized table keyed by a
 * private two-value enum.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "StealNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/StealNarratorBehaviour", order = 1)]
    public class StealNarratorBehaviour : NarrationBehaviour<BallStoleEvent>
    {
        private enum BallStealType
        {
            BallStole, BallStealFailed
        }

        [SerializeField] private DictionaryWrapper<BallStealType> _stealNarrationSoundsByType = new DictionaryWrapper<BallStealType>();

        [NarrationCheck]
        private bool TryBallStealSuccess(BallStoleEvent ballStoleEvent, out AudioList narrationSound)
        {
            // The success flag becomes the key. The method returns true whatever the lookup
            // yields, so the result depends on the list the lookup leaves in narrationSound.
            BallStealType stealType = ballStoleEvent.StealSuccess ? BallStealType.BallStole : BallStealType.BallStealFailed;
            _stealNarrationSoundsByType.TryGetAudioList(stealType, out narrationSound);
            return true;
        }
    }
}
