/*
 * Narrates a live-ball event with one of two lists chosen by whether the ball is in someone's
 * hands; the check always applies.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "LiveBallNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/LiveBallNarratorBehaviour", order = 1)]
    public class LiveBallNarratorBehaviour : NarrationBehaviour<LiveBallEvent>
    {
        [SerializeField]
        private DictionaryWrapper<bool> _liveBallNarrationSoundsByIsInHands = new DictionaryWrapper<bool>();

        [NarrationCheck]
        bool TryLiveBall(LiveBallEvent liveBallEvent, out AudioList narrationSound)
        {
            // The return ignores whether the lookup found an entry for the IsInHands key.
            _liveBallNarrationSoundsByIsInHands.TryGetAudioList(liveBallEvent.IsInHands, out narrationSound);
            return true;
        }
    }
}
