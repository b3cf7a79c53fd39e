/*
 * Narrates ball movement after a percentage roll, choosing the sprint list or the ordinary
 * movement list. The two checks split on the FullSprint flag, so for any event that passes the
 * roll exactly one of them applies.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace bounce
{
    [CreateAssetMenuAttribute(fileName = "MoveBallNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/MoveBallNarratorBehaviour", order = 1)]
    public class MoveBallNarratorBehaviour : NarrationBehaviour<MoveBallEvent>
    {
        [InjectLocalization("movement")]
        [SerializeField]
        AudioList _moveBallNarrationSounds;
        [InjectLocalization("sprint")]
        [SerializeField]
        AudioList _moveBallFullSprintSounds;

        /// <summary>
        /// Percent, 0 to 100; compared with &lt;= against an inclusive roll, so 100 passes every
        /// event.
        /// </summary>
        [Range(0, 100)]
        [SerializeField]
        private float _chanceToNarrate;

        public override void EvaluateNarrationEvent(ICommentatorEvent oEvent)
        {
            if (!CanNarrate())
            {
                return;
            }
            base.EvaluateNarrationEvent(oEvent);
        }

        [NarrationCheck]
        bool TryFullSprint(MoveBallEvent moveBallEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            // Rejects ordinary movement so the sprint list is offered only for a full sprint.
            if (!moveBallEvent.FullSprint)
                return false;
            narrationSound = _moveBallFullSprintSounds;
            return true;
        }

        [NarrationCheck]
        bool TryNormalMove(MoveBallEvent moveBallEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            if (moveBallEvent.FullSprint)
                return false;
            narrationSound = _moveBallNarrationSounds;
            return true;
        }

        private bool CanNarrate()
        {
            return Random.Range(0, 100f) <= _chanceToNarrate;
        }
    }
}
