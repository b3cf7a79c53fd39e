/*
 * Picks a commentator sound list for a blocked-ball event from an inspector-set table keyed by
 * block kind. Each check reads flags on the event, looks up the matching list through its out
 * parameter and returns whether it applies.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "BlockNarrationBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/BlockNarrationBehaviour", order = 1)]
    public class BlockNarrationBehaviour : NarrationBehaviour<BallBlockedEvent>
    {
        /// <summary>
        /// Keys into the block sound table; the checks here look up AirSmackBlock, AirBlock and
        /// DunkBlock.
        /// </summary>
        private enum BlockTypes
        {
            AirBlock,
            AirSmackBlock,
            GroundBlock,
            DunkBlock
        }

        [SerializeField]
        private DictionaryWrapper<BlockTypes> _narrationSoundsByBlockType = new DictionaryWrapper<BlockTypes>();

        [NarrationCheck]
        bool TrySmackBlock(BallBlockedEvent blockedEvent, out AudioList narrationSound)
        {
            narrationSound = null;

            if (!blockedEvent.IsSmackBlock)
                return false;

            // The return ignores the lookup result, so the check reports a match whenever
            // IsSmackBlock is set.
            _narrationSoundsByBlockType.TryGetAudioList(BlockTypes.AirSmackBlock, out narrationSound);
            return true;
        }

        [NarrationCheck]
        bool TryJumpBlock(BallBlockedEvent blockedEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            if (!blockedEvent.IsJumpBlock)
                return false;

            // A dunk block is treated as a kind of jump block: IsJumpBlock must be set before
            // IsDunkBlock is read, and a dunk then gets the DunkBlock list instead of AirBlock.
            if(blockedEvent.IsDunkBlock)
                _narrationSoundsByBlockType.TryGetAudioList(BlockTypes.DunkBlock, out narrationSound);
            else
                _narrationSoundsByBlockType.TryGetAudioList(BlockTypes.AirBlock, out narrationSound);
            return true;
        }
    }
}
