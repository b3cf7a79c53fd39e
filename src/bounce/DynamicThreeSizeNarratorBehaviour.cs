/*
 * Narrates ball size changes, but only on a random roll and while play is calm: no player is in a
 * shoot and the ball is not in its Shot state. Events that pass this gate go on to the base
 * evaluation, where the checks here offer either a grow or shrink list or a generic list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "DynamicThreeSizeNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/DynamicThreeSizeNarratorBehaviour", order = 1)]
    public class DynamicThreeSizeNarratorBehaviour : NarrationBehaviour<DynamicThreeSizeEvent>
    {
        [SerializeField]
        private AudioList m_oGenericSounds;

        [Range(0, 100)]
        [SerializeField]
        private float _chanceToNarrate;

        [SerializeField]
        private DictionaryWrapper<bool> _narrationSoundsByGrowBool = new DictionaryWrapper<bool>();


        #region Properties
        /// <summary>
        /// Each of these properties reads the singletons afresh on every access instead of caching
        /// them.
        /// </summary>
        private GameplayManager m_oGameplayManager
        {
            get { return StateMachineSingleton<GameplayManager>.Instance; }
        }
        private List<PlayerEntity> m_oPlayerEntities
        {
            get { return m_oGameplayManager.m_aoPlayers; }
        }
        private BallEntity m_oBall
        {
            get { return GameUtils.ms_oBall; }
        }
        #endregion
        public override void EvaluateNarrationEvent(ICommentatorEvent oEvent)
        {
            // Short-circuit order keeps it cheap: the player scan and ball check run only after
            // the roll passes, and any shooting player or shot ball drops the event.
            if (!CanNarrate() || CheckAnyPlayerShooting() || CheckBallInShoot())
            {
                return;
            }
            base.EvaluateNarrationEvent(oEvent);
        }

        bool CanNarrate()
        {
            // Returns true when the roll is below the configured value. With 30, about 30% of
            // rolls narrate.
            return Random.Range(0, 100f) < _chanceToNarrate;
        }
        bool CheckAnyPlayerShooting()
        {
            // True as soon as one player in the gameplay manager's list reports being in a shoot;
            // an empty list gives false.
            return m_oPlayerEntities.Any((oPlayerEntity) => oPlayerEntity.isInShoot());
        }

        bool CheckBallInShoot()
        {
            return m_oBall.BallState == eBallState.Shot;
        }

        [NarrationCheck]
        bool TryGrowingBall(DynamicThreeSizeEvent eventParams, out AudioList narrationSound)
        {
            // IsGrowing picks the true or false entry of the grow table.
            narrationSound = _narrationSoundsByGrowBool.GetValue(eventParams.IsGrowing);
            return true;
        }

        [NarrationCheck]
        bool TryGenericSound(DynamicThreeSizeEvent eventParams, out AudioList narrationSound)
        {
            // Always applies, independent of the event's fields.
            narrationSound = m_oGenericSounds;
            return true;
        }
    }
}
