/*
 * Supplies narration for rebound events once a random roll against an inspector-set percentage
 * passes. One check always offers the general rebound list. The other offers the no-defense list
 * only when no opponent of the rebounding player is in the state reported by isInJumpBlockDunk().
 */
using UnityEngine;
using System.Linq;

namespace bounce
{
    [CreateAssetMenu(fileName = "ReboundNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/ReboundNarratorBehaviour", order = 1)]
    public class ReboundNarratorBehaviour : NarrationBehaviour<ReboundEvent>
    {
        [SerializeField] private AudioList _reboundNarrationSounds;
        [SerializeField] private AudioList m_oReboundNoDefense;
        [Range(0,100)]
        [SerializeField] private float _chanceToNarrate;
        
        /// <summary>
        /// The roll happens once per event, before any check runs, so a failed roll silences both
        /// the general list and the no-defense list.
        /// </summary>
        public override void EvaluateNarrationEvent(ICommentatorEvent oEvent)
        {
            if (!CanNarrate())
            {
                return;
            }
            
            base.EvaluateNarrationEvent(oEvent);
        }

        private bool CanNarrate()
        {
            // Unity's float Random.Range includes both ends, so a chance of 100 always passes.
            return Random.Range(0f, 100f) <= _chanceToNarrate;
        }

        [NarrationCheck]
        private bool TryReboundEvent(ReboundEvent reboundEvent, out AudioList narrationSound)
        {
            narrationSound = _reboundNarrationSounds;
            return true;
        }
        
        [NarrationCheck]
        private bool TryReboundNoDefenseEvent(ReboundEvent reboundEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            // Any player on a team other than the rebounder's for which isInJumpBlockDunk()
            // returns true counts as defense and cancels this check. Teammates are not considered.
            if (StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers.Where(oPlayer => oPlayer.m_oMyTeam != reboundEvent.PlayerRebound.m_oMyTeam).Any(oPlayer => oPlayer.isInJumpBlockDunk()))
            {
                return false;
            }
            
            narrationSound = m_oReboundNoDefense;
            return true;
        }
    }
}
