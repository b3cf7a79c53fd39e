/*
 * Looks up season narration from two serialized tables, one keyed by eSeasonGamesType and one by
 * eSeasonNotificationType, each driven by its own field of the SeasonNarrationEvent. Each check
 * treats its enum's Empty value as no request and returns false without a lookup. A single event
 * can therefore match a game-type list, a notification list, both or neither.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "SeasonNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/SeasonNarratorBehaviour", order = 1)]
    public class SeasonNarratorBehaviour : NarrationBehaviour<SeasonNarrationEvent>
    {
        public enum eSeasonTypes
        {
            Playing,
            PlayingFinals,
            PlayOffsFinals,
            InSeasonTournament,
            InSeasonTournamentQuarters,
            InSeasonTournamentSemiFinals,
            InSeasonTournamentFinals
        }

        /// <summary>
        /// Both tables are filled in the inspector. Each check returns the result of its table's
        /// lookup unchanged.
        /// </summary>
        [SerializeField] private DictionaryWrapper<eSeasonNotificationType> m_oSeasonNotificationType =
            new DictionaryWrapper<eSeasonNotificationType>();

        [SerializeField] private DictionaryWrapper<eSeasonGamesType> m_oSeasonAudioGameType =
            new DictionaryWrapper<eSeasonGamesType>();

        [NarrationCheck]
        private bool TrySeasonGameType(SeasonNarrationEvent seasonEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            // Empty means no game type, so that lookup is skipped.
            if (seasonEvent.eSeasonType == eSeasonGamesType.Empty)
            {
                return false;
            }
            return m_oSeasonAudioGameType.TryGetAudioList(seasonEvent.eSeasonType, out narrationSound);
        }

        [NarrationCheck]
        private bool TrySeasonNotificationType(SeasonNarrationEvent seasonEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            // Applies the same Empty guard as TrySeasonGameType, to the notification field.
            if (seasonEvent.eSeasonNotificationType == eSeasonNotificationType.Empty)
            {
                return false;
            }
            return m_oSeasonNotificationType.TryGetAudioList(seasonEvent.eSeasonNotificationType, out narrationSound);
        }
     
    }
}
