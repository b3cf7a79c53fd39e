/*
 * Narrates rim opening or closing events only when a random roll passes, at least one player is
 * shooting and the ball is not in the Shot state. Otherwise the base evaluation is never reached.
 * The single check turns the event's IsOpening flag into an Open or Close key and reads the
 * matching list from a serialized table. The gameplay manager, players and ball are read through
 * properties on each use, so they reflect the current singletons.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace bounce
{
    [CreateAssetMenu(fileName = "RimChangeNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/RimChangeNarratorBehaviour", order = 1)]
    public class RimChangeNarratorBehaviour : NarrationBehaviour<RimChangeEvent>
    {
        private enum State
        {
            Open, Close
        }
            
        [SerializeField] private DictionaryWrapper<State> _rimCloseOpen;
        
        /// <summary>
        /// FormerlySerializedAs keeps inspector values that were saved under the previous field
        /// name.
        /// </summary>
        [FormerlySerializedAs("_chanceToNarrate")]
        [Range(0,100)]
        [SerializeField] private float m_fChanceToNarrate;
        
        private GameplayManager m_oGameplayManager => StateMachineSingleton<GameplayManager>.Instance;
        private List<PlayerEntity> m_oPlayerEntities => m_oGameplayManager.m_aoPlayers;
        private BallEntity m_oBall => GameUtils.ms_oBall;

        public override void EvaluateNarrationEvent(ICommentatorEvent oEvent)
        {
            // The checks short-circuit left to right, so the random roll is made first and the
            // player and ball state are read only if it passes.
            if (!CanNarrate() || !CheckAnyPlayerShooting() || CheckBallInShoot())
            {
                return;
            }
            base.EvaluateNarrationEvent(oEvent);
        }
        
        private bool CanNarrate()
        {
            return Random.Range(0f, 100f) <= m_fChanceToNarrate;
        }
        
        private bool CheckAnyPlayerShooting()
        {
            return m_oPlayerEntities.Any(oPlayerEntity => oPlayerEntity.isInShoot());
        }

        private bool CheckBallInShoot()
        {
            return m_oBall.BallState == eBallState.Shot;
        }

        [NarrationCheck]
        private bool TryRimChangeEvent(RimChangeEvent rimChangeEvent, out AudioList narrationSound)
        {
            State rimState = rimChangeEvent.IsOpening ? State.Open : State.Close;
            // The method returns true whatever the lookup yields, so the result depends on the
            // list the lookup leaves in narrationSound.
            _rimCloseOpen.TryGetAudioList(rimState, out narrationSound);
            return true;
        }
    }
}
