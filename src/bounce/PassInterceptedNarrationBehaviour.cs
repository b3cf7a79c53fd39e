/*
 * Narrates an intercepted pass either with a generic list on a random roll or by the ball's travel
 * timer, as short or long, from a table keyed by intercept type. A timer between the two
 * thresholds gives no long or short match.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "PassInterceptedNarrationBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/PassInterceptedNarrationBehaviour", order = 1)]
    public class PassInterceptedNarrationBehaviour : NarrationBehaviour<BallInterceptedEvent>
    {
        enum PassInterceptedType
        {
            Short,
            Long,
            Generic
        }

        [SerializeField]
        private DictionaryWrapper<PassInterceptedType> _passInterceptedNarrationSoundsByType = new DictionaryWrapper<PassInterceptedType>();

        /// <summary>
        /// Compared against the event's BallTimer; a timer at or below it counts as short.
        /// </summary>
        [Range(0, 1)]
        [SerializeField]
        private float m_fShortPassDistance;

        /// <summary>
        /// A timer at or above it counts as long; this threshold is tested before the short one.
        /// </summary>
        [Range(0, 1)]
        [SerializeField]
        private float m_fLongPassDistance;

        [Range(0, 100)]
        [SerializeField]
        private float m_fGenericPassChance;

        [NarrationCheck]
        bool TryGenericIntercept(BallInterceptedEvent shootScoredEvent, out AudioList narrationSound)
        {
            narrationSound = null;

            // Inclusive roll with <=: a setting of 40 passes rolls from 0 to 40.
            if(Random.Range(0f, 100f) <= m_fGenericPassChance)
            {
                narrationSound = _passInterceptedNarrationSoundsByType.GetValue(PassInterceptedType.Generic);
                return true;
            }

            return false;
        }

        [NarrationCheck]
        bool TryLongShortIntercept(BallInterceptedEvent shootScoredEvent, out AudioList narrationSound)
        {
            narrationSound = null;

            // With short 0.3 and long 0.7, a timer of 0.8 gives Long, 0.2 gives Short and 0.5
            // rejects. If the thresholds overlap, Long wins because it is checked first.
            if (shootScoredEvent.BallTimer >= m_fLongPassDistance)
            {
                narrationSound = _passInterceptedNarrationSoundsByType.GetValue(PassInterceptedType.Long);
                return true;
            }

            if (shootScoredEvent.BallTimer <= m_fShortPassDistance)
            {
                narrationSound = _passInterceptedNarrationSoundsByType.GetValue(PassInterceptedType.Short);
                return true;
            }

            narrationSound = null;
            return false;
        }
    }
}
