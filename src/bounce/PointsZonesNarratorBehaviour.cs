/*
 * Narrates scoring zones opening or closing, but only when a percentage roll passes, at least one
 * player is in a shoot and the ball is not in its Shot state. Its one check maps the event's
 * IsOpening flag to the Open or Close entry of the state table.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "PointsZonesNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/PointsZonesNarratorBehaviour", order = 1)]
    public class PointsZonesNarratorBehaviour : NarrationBehaviour<ScoringZonesEvent>
    {
        enum State
        {
            Open,
            Close
        }

        /// <summary>
        /// Keys are the two State values, Open and Close.
        /// </summary>
        [SerializeField]
        private DictionaryWrapper<State> _narrationSoundsByBool;

        [Range(0, 100)]
        [SerializeField]
        private float chanceToNarrate;

        #region Properties
        /// <summary>
        /// Each property reads the singletons afresh on every access.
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

            // This gate requires a shooting player; with no one in a shoot the event is dropped.
            // The roll runs first, so the player scan happens only after it passes.
            if (!CanNarrate() || !CheckAnyPlayerShooting() || CheckBallInShoot())
            {
                return;
            }
            base.EvaluateNarrationEvent(oEvent);
        }

        bool CheckAnyPlayerShooting()
        {
            // Any stops at the first player in a shoot; an empty player list gives false and so
            // blocks narration.
            return m_oPlayerEntities.Any((oPlayerEntity) => oPlayerEntity.isInShoot());
        }

        bool CheckBallInShoot()
        {
            return m_oBall.BallState == eBallState.Shot;
        }

        [NarrationCheck]
        bool TryOpenCloseZones(ScoringZonesEvent scoringZonesEvent, out AudioList narrationSound)
        {
            State _eState = scoringZonesEvent.IsOpening ? State.Open : State.Close;
            // Returns true whatever the lookup reports for the chosen state.
            _narrationSoundsByBool.TryGetAudioList(_eState, out narrationSound);
            return true;
        }

        private bool CanNarrate()
        {
            // Returns true when the roll is below the value. With 30, about 30% of rolls narrate,
            // and 100 lets every roll through except an exact 100.
            return Random.Range(0, 100f) < chanceToNarrate;
        }
    }

}
