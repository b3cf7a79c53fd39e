/*
 * Narrates a failed shot after a percentage roll, offering four checks: a random generic mistake,
 * a missed dunk, a normal missed shot and a broken golden streak in party mode. The dunk and
 * normal checks split on the same IsFailedDunk flag, so exactly one of them applies to any event.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "FailedShootNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/FailedShootNarratorBehaviour", order = 1)]
    public class FailedShootNarratorBehaviour : NarrationBehaviour<FailedShootEvent>
    {
        /// <summary>
        /// Percent, 0 to 100, used only by the generic mistake check.
        /// </summary>
        [Range(0, 100)]
        [SerializeField]
        private float _generalMistakeChance;

        [InjectLocalization("shoot_failed")]
        [SerializeField]
        AudioList m_alFailedShootSounds;

        [InjectLocalization("party_mode_golden_break")]
        [SerializeField]
        AudioList m_alGoldenStreakFailedSounds;

        [InjectLocalization("dunk_failed")]
        [SerializeField]
        AudioList m_alFailedDunkSounds;

        [InjectLocalization("mistake")]
        [SerializeField]
        AudioList m_alGenericMistakeSounds;

        /// <summary>
        /// Percent, 0 to 100, that gates the whole event before any check runs.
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
        private bool CanNarrate()
        {
            // Unity's float Random.Range includes both ends, and <= lets a roll equal to the
            // setting pass, so 100 lets every event through.
            return Random.Range(0, 100f) <= _chanceToNarrate;
        }

        [NarrationCheck]
        bool TryGenericMistake(FailedShootEvent shootScoredEvent, out AudioList narrationSound)
        {
            // With a setting of 25, a roll of 10 picks the generic list, while any roll of 25 or
            // above rejects.
            if (Random.Range(0, 100f) >= _generalMistakeChance)
            {
                narrationSound = null;
                return false;
            }

            narrationSound = m_alGenericMistakeSounds;
            return true;
        }

        [NarrationCheck]
        bool TryMissedDunk(FailedShootEvent shootScoredEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            if (!shootScoredEvent.IsFailedDunk)
                return false;

            narrationSound = m_alFailedDunkSounds;
            return true;
        }
        [NarrationCheck]
        bool TryNormalMissedShoot(FailedShootEvent shootScoredEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            if (shootScoredEvent.IsFailedDunk)
                return false;

            narrationSound = m_alFailedShootSounds;
            return true;
        }

        [NarrationCheck]
        bool TryFailedGoldenStreak(FailedShootEvent shootScoredEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            // Needs both party mode and the GoldStreak modifier; otherwise it rejects without
            // reading the party modifier object.
            if (!SceneSingleton<GameCommon>.Instance.isPartyMode() || SceneSingleton<PartyManager>.Instance.GetPartyModifier() != ePartyModifier.GoldStreak)
                return false;

            // The as-cast yields null when the modifier object is not a GoldStreak, and that case
            // returns false.
            GoldStreak _oGoldStreak = SceneSingleton<PartyManager>.Instance.PartyModifier as GoldStreak;
            bool _bGoldenStreakScored = false;

            if (_oGoldStreak == null)
                return _bGoldenStreakScored;

            // Applies only when the player who missed belongs to the golden team.
            _bGoldenStreakScored = shootScoredEvent.PlayerFailed.m_oMyTeam == _oGoldStreak.GoldenTeam;
            narrationSound = m_alGoldenStreakFailedSounds;
            return _bGoldenStreakScored;
        }
    }
}
