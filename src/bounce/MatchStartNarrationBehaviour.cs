/*
 * Chooses match-start commentary when a quarter begins. One check covers the game mode: outside
 * party mode it uses the None-modifier entry only in period 0, and in party mode it looks up the
 * event's party modifier. The other runs only at match start and picks the finals or semifinals
 * list from the season playoff state or from the playoff bracket data.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "MatchStartNarrationBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/MatchStartNarrationBehaviour", order = 1)]
    public class MatchStartNarrationBehaviour : NarrationBehaviour<QuarterStartedEvent>
    {
        /// <summary>
        /// Keyed by party modifier; ePartyModifier.None holds the list for matches outside party
        /// mode.
        /// </summary>
        [SerializeField]
        DictionaryWrapper<ePartyModifier> _narrationSoundsByPartyModifier = new DictionaryWrapper<ePartyModifier>();
        [SerializeField]
        AudioList m_oFinalsMatchStartNarrations;
        [SerializeField]
        AudioList m_oSemiFinalsMatchStartNarrations;

        [NarrationCheck]
        bool TryConcreteModeStart(QuarterStartedEvent quarterStartedEvent, out AudioList narrationSound)
        {
            narrationSound = null;

            if (!SceneSingleton<GameCommon>.Instance.isPartyMode())
            {
                // Outside party mode only period 0 qualifies; any later period rejects.
                if (StateMachineSingleton<GameplayManager>.Instance.m_oMatchState.m_iPeriod != 0)
                {
                    return false;
                }
                else
                {
                    // Returns true whatever the lookup found for None.
                    _narrationSoundsByPartyModifier.TryGetAudioList(ePartyModifier.None, out narrationSound);
                    return true;
                }
            }

            if (SceneSingleton<PartyManager>.Instance.PartyModifier == null || !SceneSingleton<GameCommon>.Instance.isPartyMode())
                return false;

            // Unlike the branch above, the result follows the lookup, so a modifier with no entry
            // rejects.
            return _narrationSoundsByPartyModifier.TryGetAudioList(quarterStartedEvent.PartyModifier, out narrationSound);
        }

        [NarrationCheck]
        bool TryFinalsMatch(QuarterStartedEvent quarterStartedEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            // Only the quarter flagged as match start can get a playoff intro.
            if (!quarterStartedEvent.IsMatchStart)
                return false;

            // Season matches are checked first; the playoff manager is read only when no season
            // match is playing.
            if (SceneSingleton<SeasonManager>.Instance.IsPlayingSeasonMatch)
            {
                SeasonTournament seasonTournament = SceneSingleton<SeasonManager>.Instance.PlayingSeasonTournament;

                // Final1 to Final3 all map to the semifinal list and True_Final to the finals
                // list; any other state rejects.
                switch (seasonTournament.GetPlayOffsState)
                {
                    case (int)eSeasonTournamentPlayOffsState.Final1:
                    case (int)eSeasonTournamentPlayOffsState.Final2:
                    case (int)eSeasonTournamentPlayOffsState.Final3:
                        narrationSound = m_oSemiFinalsMatchStartNarrations;
                        return true;
                    case (int)eSeasonTournamentPlayOffsState.True_Final:
                        narrationSound = m_oFinalsMatchStartNarrations;
                        return true;
                    default:
                        return false;
                }
            }
            else if (SceneSingleton<PlayOffsManager>.Instance.IsPlayingPlayOffs)
            {
                // Both conferences' brackets are read before the finals flag is tested, so both
                // bracket arrays are indexed even in a finals match.
                bool _bIsFinals = SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.m_bFinals;
                PlayOffsBracket[] _eastBracket = SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.m_PlayOffsTournamentSaveData.m_oPlayOffsEasternBrackets;
                // The last element of each conference's bracket array holds the bracket compared
                // below.
                int[] _eastWinnerBracket = _eastBracket[_eastBracket.Length - 1].Bracket;

                PlayOffsBracket[] _westBracket = SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.m_PlayOffsTournamentSaveData.m_oPlayOffsWesternBrackets;
                int[] _westWinnerBracket = _westBracket[_westBracket.Length - 1].Bracket;

                if (_bIsFinals)
                {
                    narrationSound = m_oFinalsMatchStartNarrations;
                    return true;
                }

                // Semifinal narration needs neither side's last bracket to contain 0; a 0 on
                // either side rejects.
                if (!_westWinnerBracket.contains(0) && !_eastWinnerBracket.contains(0))
                {
                    narrationSound = m_oSemiFinalsMatchStartNarrations;
                    return true;
                }

                // Playoff matches that are neither finals nor pass the bracket test end here.
                return false;

            }
            else
            {
                return false;
            }
        }
    }
}
