/*
 * Chooses narration for scored shots through many independent checks. Each check reads the
 * ShootScoredEvent plus global match state (period, party mode and its modifier) and returns an
 * audio list when its condition passes, and for some checks a percentage roll as well. The asset
 * holds per-game state: each team's running total per quarter, used to work out points scored
 * within the current quarter, plus which quarters and which golden team have already been
 * narrated. RefreshDataForGame must run before a match so this state is reset and both teams have
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "ScoreNarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/ScoreNarratorBehaviour", order = 1)]
    public class ScoreNarratorBehaviour : NarrationBehaviour<ShootScoredEvent>
    {
        /// <summary>
        /// Buzzer-beater alternatives. CheckScoredOnBuzzer picks one of the two at even odds.
        /// </summary>
        [SerializeField] private AudioList m_oScoreOnBuzzer;
        [SerializeField] private AudioList m_oShootOnBuzzer;
        /// <summary>
        /// Integer-keyed tables. In order, the keys are the event's extra points, its boost-shot
        /// points, the team's running total, the current period, and the points scored within the
        /// current period.
        /// </summary>
        [SerializeField] private DictionaryWrapper<int> _narrationSoundsByExtraPointsWrapper = new DictionaryWrapper<int>();
        [SerializeField] private DictionaryWrapper<int> _narrationSoundsByBoostShootExtraPointsWrapper = new DictionaryWrapper<int>();
        [SerializeField] private DictionaryWrapper<int> _specificMarker = new DictionaryWrapper<int>();
        [SerializeField] private DictionaryWrapper<int> m_oNarrationsForQuarters = new DictionaryWrapper<int>();
        [SerializeField] private DictionaryWrapper<int> m_oNarrationsForSpecificPointsInAQuarter = new DictionaryWrapper<int>();

        /// <summary>
        /// Periods whose quarter narration has already played. An entry is added only on success,
        /// and the table is cleared for each game.
        /// </summary>
        private Dictionary<int, bool> m_oNarratedQuarters = new Dictionary<int, bool>();
        /// <summary>
        /// Per team, the team's total score as last recorded in each period. Periods 0 to 4 are
        /// seeded with 0, so a period with no scoring stays at 0.
        /// </summary>
        private Dictionary<TeamEntity, Dictionary<int, int>> m_oTeamsQuarterPoints = new Dictionary<TeamEntity, Dictionary<int, int>>();

        [SerializeField] private AudioList _scoreShort2p;
        [SerializeField] private AudioList _scoreLong2p;
        [SerializeField] private AudioList _scoreShort3p;
        [SerializeField] private AudioList _scoreLong3p;
        [SerializeField] private AudioList _scoreGeneric;
        [SerializeField] private AudioList _scoreTriple;
        [SerializeField] private AudioList _scoreDunk;
        [SerializeField] private AudioList _scoreDunkNoDefense;
        [SerializeField] private AudioList m_oScoreDunkDefended;
        [SerializeField] private AudioList _scoreDouble;
        [SerializeField] private AudioList _genericGoldenStreak;
        [SerializeField] private AudioList _goldenStreakFirstScore;
        [SerializeField] private AudioList _goldenStreakBreak;
        [SerializeField] private AudioList m_oAlleyOop;
        [SerializeField] private AudioList _genericBoostShoot;
        [SerializeField] private AudioList _hurryUp;
        [SerializeField] private AudioList _genericPraise;
        
        /// <summary>
        /// Percent chances, each compared with a roll between 0 and 100 in the check that uses it.
        /// </summary>
        [Range(0f, 100f), SerializeField] private float _genericGoldenStreakSoundChance;
        [Range(0f, 100f), SerializeField] private float _genericBoostShootSoundChance;
        [Range(0f, 100f), SerializeField] private float _genericScoreSoundChance;
        [Range(0f, 100f), SerializeField] private float _scoreByPointSoundChance;
        [Range(0f, 100f), SerializeField] private float _generalPraiseChance;
        [Range(0f, 100f), SerializeField] private float _hurryUpChance;
        [Range(0f, 100f), SerializeField] private float m_fQuarterScoreChance;

        /// <summary>
        /// Distance thresholds for classifying 2- and 3-point shots. The 2-point long band is an
        /// inclusive First-to-Second range, and the other values are single cut-offs.
        /// </summary>
        [Range(0f, 15f), SerializeField] private float _shortScoreDistance2p;
        [SerializeField] private Pair<float, float> _longScoreDistance2p;
        [Range(0f, 15f), SerializeField] private float _shortScoreDistance3p;
        [Range(0f, 15f), SerializeField] private float _longScoreDistance3p;
        
        

        private bool m_bTeamAFirstGoldenScore;
        private bool m_bTeamBFirstGoldenScore;
        private PlayerEntity m_oLastPlayerScored;
        private TeamEntity m_oLastTeamOnGolden;

        /// <summary>
        /// Resets per-game state. It clears the narrated quarters, seeds both current teams with
        /// zero totals for periods 0 to 4, and forgets the last golden team so a new game's first
        /// golden score can be narrated. Teams are read from the gameplay manager at call time, so
        /// the match's teams must already exist.
        /// </summary>
        public override void RefreshDataForGame()
        {
            m_oNarratedQuarters.Clear();
            m_oTeamsQuarterPoints.Clear();
            m_oTeamsQuarterPoints.Add(StateMachineSingleton<GameplayManager>.Instance.getLeftTeam(), new Dictionary<int, int>()
            {
                { 0,0 },
                { 1,0 },
                { 2,0 },
                { 3,0 },
                { 4,0 }
            });
            
            m_oTeamsQuarterPoints.Add(StateMachineSingleton<GameplayManager>.Instance.getRightTeam(), new Dictionary<int, int>()
            {
                { 0,0 },
                { 1,0 },
                { 2,0 },
                { 3,0 },
                { 4,0 }
            });
            m_oLastTeamOnGolden = null;
        }
        
     
        [NarrationCheck]
        private bool CheckSpecificQuarterPoints(ShootScoredEvent shootScoredEvent, out AudioList narrationSound)
        {
            int currentQuarter = StateMachineSingleton<GameplayManager>.Instance.m_oMatchState.m_iPeriod;
            int pointsInAquarter = 0;

            narrationSound = null;
            
            Dictionary<int, int> teamPointsByQuarter = m_oTeamsQuarterPoints[shootScoredEvent.ScoringPlayer.m_oMyTeam];
            // Overwrites rather than adds, since TeamPoints is already the running total. A period
            // above 4 gets a new entry here.
            teamPointsByQuarter[currentQuarter] = shootScoredEvent.TeamPoints;

            if (currentQuarter == 0)
            {
                // In the first period, the whole total was scored within it.
                pointsInAquarter = shootScoredEvent.TeamPoints;
            }
            else if (teamPointsByQuarter.TryGetValue(currentQuarter - 1, out pointsInAquarter) && pointsInAquarter > 0)
            {
                pointsInAquarter = teamPointsByQuarter[currentQuarter] - pointsInAquarter;
            }
            else
            {
                // The previous period stored 0, meaning no scoring there, so the loop walks back
                // to the latest period with a nonzero total. If none exists, every point was
                // scored in this period.
                int previousQuarter = -1;
                for (int i = currentQuarter - 1; i >= 0; --i)
                {
                    if (teamPointsByQuarter.TryGetValue(i, out int lastPoints) && lastPoints > 0)
                    {
                        previousQuarter = i;
                        pointsInAquarter = teamPointsByQuarter[currentQuarter] - lastPoints;
                        break;
                    }
                }

                if (previousQuarter == -1)
                {
                    pointsInAquarter = teamPointsByQuarter[currentQuarter];
                }
            }

            return m_oNarrationsForSpecificPointsInAQuarter.TryGetAudioList(pointsInAquarter, out narrationSound);
        }

        [NarrationCheck]
        private bool CheckQuarterScore(ShootScoredEvent shootScoredEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            int currentQuarter = StateMachineSingleton<GameplayManager>.Instance.m_oMatchState.m_iPeriod;
            
            // Only the key's presence matters: once a period has been narrated, it is not narrated
            // again this game.
            if (m_oNarratedQuarters.TryGetValue(currentQuarter, out bool isNarrated))
            {
                return false;
            }

            // The roll is an integer from 0 to 99 because both bounds are ints. The period is
            // marked only when the roll passes and a list exists for it, so a failed roll is
            // retried on the next score.
            bool narrated = Random.Range(0, 100) <= m_fQuarterScoreChance && m_oNarrationsForQuarters.TryGetAudioList(currentQuarter, out narrationSound);
            if (narrated)
            {
                m_oNarratedQuarters[currentQuarter] = true;
            }

            return narrated;
        }
        
        
        [NarrationCheck]
        private bool CheckHurryUpPoints(ShootScoredEvent shootScoredEvent, out AudioList narrationSound)
        {
            // Applies only in party mode with the HurryUp modifier active.
            if (!SceneSingleton<GameCommon>.Instance.isPartyMode() ||
                SceneSingleton<PartyManager>.Instance.GetPartyModifier() != ePartyModifier.HurryUp)
            {
                narrationSound = null;
                return false;
            }

            if (Random.Range(0f, 100f) >= _hurryUpChance)
            {
                narrationSound = null;
                return false;
            }

            narrationSound = _hurryUp;
            return true;
        }

        [NarrationCheck]
        private bool CheckScoredOnBuzzer(ShootScoredEvent shootScoredEvent, out AudioList narrationSound)
        {
            if (!shootScoredEvent.ScoredOnBuzzerBeater)
            {
                narrationSound = null;
                return false;
            }
            // Integer Random.Range excludes its upper bound, so the roll is 0 or 1 and each list
            // is chosen half the time.
            narrationSound = Random.Range(0, 2) == 1 ? m_oScoreOnBuzzer : m_oShootOnBuzzer;
            return true;
        }
        
        [NarrationCheck]
        private bool CheckBoostShootExtraPoints(ShootScoredEvent shootScoredEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            
            // Outside party mode the check goes on. Inside party mode, only the BoostTheShot
            // modifier lets it go on.
            if (SceneSingleton<GameCommon>.Instance.isPartyMode() && SceneSingleton<PartyManager>.Instance.GetPartyModifier() != ePartyModifier.BoostTheShot)
            {
                return false;
            }
            
            float randomNumber = Random.Range(0f, 100f);
            if (shootScoredEvent.BoostShootPoints < 1)
            {
                narrationSound = null;
                return false;
            }

            // When there is at least one boost point and this roll passes, the generic list is
            // used. Otherwise the list for that exact point count is looked up; for example, 2
            // boost points with a failed roll reads key 2.
            if (randomNumber <= _genericBoostShootSoundChance)
            {
                narrationSound = _genericBoostShoot;
                return true;
            }

            return _narrationSoundsByBoostShootExtraPointsWrapper.TryGetAudioList(shootScoredEvent.BoostShootPoints,
                out narrationSound);
        }

        [NarrationCheck]
        private bool CheckGoldenStreakBreakByPlayer(ShootScoredEvent shootScoredEvent, out AudioList narrationSound)
        {
            if (shootScoredEvent.IsEnemyOnGoldenStreak)
            {
                narrationSound = _goldenStreakBreak;
                return true; 
            }

            narrationSound = null;
            return false;
        }

        [NarrationCheck]
        private bool CheckGoldenStreak(ShootScoredEvent shootScoredEvent, out AudioList narrationSound)
        {
            narrationSound = null;       
            
            if(!SceneSingleton<GameCommon>.Instance.isPartyMode())
                return false;
            
            if(SceneSingleton<PartyManager>.Instance.GetPartyModifier() != ePartyModifier.GoldStreak)
                return false;

            // The cast depends on the modifier check above. Narration is only for scores by the
            // team that currently holds the gold streak.
            if (((GoldStreak) SceneSingleton<PartyManager>.Instance.PartyModifier).GoldenTeam !=
                shootScoredEvent.ScoringPlayer.m_oMyTeam)
            {
                return false;
            }
            
            narrationSound = _genericGoldenStreak;
            return true;
        }

        [NarrationCheck]
        private bool CheckExtraPoints(ShootScoredEvent shootScoredEvent, out AudioList narrationSound)
        {
            return _narrationSoundsByExtraPointsWrapper.TryGetAudioList(shootScoredEvent.mIExtraPoints, out narrationSound);
        }

        [NarrationCheck]
        private bool CheckFirstScoreOnGolden(ShootScoredEvent shootScoredEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            
            if(!SceneSingleton<GameCommon>.Instance.isPartyMode())
                return false;
            
            if(SceneSingleton<PartyManager>.Instance.GetPartyModifier() != ePartyModifier.GoldStreak)
                return false;

            var goldStreak = (GoldStreak)SceneSingleton<PartyManager>.Instance.PartyModifier;
            // Narrates once each time the golden team changes, whichever team scored.
            // RefreshDataForGame clears m_oLastTeamOnGolden, so the first golden team of each game
            // counts.
            if (goldStreak.GoldenTeam == m_oLastTeamOnGolden)
            {
                return false;
            }
            
            m_oLastTeamOnGolden = goldStreak.GoldenTeam;
            narrationSound = _goldenStreakFirstScore;
            return true;
        }

        [NarrationCheck]
        private bool TryGeneralPraise(ShootScoredEvent shootScoredEvent, out AudioList narrationSound)
        {
            if(Random.Range(0f, 100f) >= _generalPraiseChance)
            {
                narrationSound = null;
                return false;
            }

            narrationSound = _genericPraise;
            return true;
        }

        [NarrationCheck]
        private bool TryScoreDunkSounds(ShootScoredEvent shootScoredEvent, out AudioList narrationSound)
        {
            if (!shootScoredEvent.mBIsDunk)
            {
                narrationSound = null;
                return false;
            }

            // Among dunks, alley-oops use their own list instead of the plain dunk list.
            narrationSound = shootScoredEvent.IsAlleyOop ? m_oAlleyOop : _scoreDunk;
            return true;
        }
        
        [NarrationCheck]
        private bool TryScoreDunkWithDefenders(ShootScoredEvent shootScoredEvent, out AudioList narrationSound)
        {
            if (!shootScoredEvent.mBIsDunk)
            {
                narrationSound = null;
                return false;
            }

            // Uses the same dunk gate as TryScoreDunkSounds, but the list depends on whether the
            // event reports any defenders.
            narrationSound = shootScoredEvent.AnyDefenders ? m_oScoreDunkDefended : _scoreDunkNoDefense;
            return true;
        }

        [NarrationCheck]
        private bool TryScoreMarkerSounds(ShootScoredEvent shootScoredEvent, out AudioList narrationSound)
        {
            // Keyed by the team's total after the score, so a list plays when the team reaches
            // that exact score.
            return _specificMarker.TryGetAudioList(shootScoredEvent.TeamPoints, out narrationSound);
        }
        
        [NarrationCheck]
        private bool TryGenericScoreSound(ShootScoredEvent shootScoredEvent, out AudioList narrationSound)
        {
            if (Random.Range(0f, 100f) < _genericScoreSoundChance)
            {
                narrationSound = _scoreGeneric;
                return true;
            }

            narrationSound = null;
            return false;
        }

        [NarrationCheck]
        private bool TryScoreByPointsSounds(ShootScoredEvent shootScoredEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            // Party mode disables this check. Any ScorePoints value other than 3 gets the double
            // list.
            if (SceneSingleton<GameCommon>.Instance.isPartyMode())
            {
                return false;
            }
            
            if (Random.Range(0f, 100f) >= _scoreByPointSoundChance)
            {
                return false;
            }

            narrationSound = shootScoredEvent.ScorePoints == 3 ? _scoreTriple : _scoreDouble;
            return true;
        }
        
        [NarrationCheck]
        private bool TryLongOrShortShoot2p(ShootScoredEvent shootScoredEvent, out AudioList narrationSound)
        {
            if (shootScoredEvent.ScorePoints != 2)
            {
                narrationSound = null;
                return false;
            }

            // Short is tested first, so a distance inside both the short and long ranges counts as
            // short. Example: with a short cut-off of 3 and a long band of 6 to 9, a distance of 4
            // gives nothing and 7 gives long.
            if (shootScoredEvent.ShootDistance <= _shortScoreDistance2p)
            {
                narrationSound = _scoreShort2p;
                return true;
            }

            if (IsBetween(shootScoredEvent.ShootDistance, _longScoreDistance2p.First, _longScoreDistance2p.Second))
            {
                narrationSound = _scoreLong2p;
                return true;
            }

            narrationSound = null;
            return false;
        }

        [NarrationCheck]
        private bool TryLongOrShortShoot3p(ShootScoredEvent shootScoredEvent, out AudioList narrationSound)
        {
            if (shootScoredEvent.ScorePoints != 3 || SceneSingleton<GameCommon>.Instance.isPartyMode())
            {
                narrationSound = null;
                return false;
            }
            
            // Long is tested first, so if the cut-offs overlap, a distance meeting both counts as
            // long. Distances strictly between the short and long cut-offs give nothing.
            if(shootScoredEvent.ShootDistance >= _longScoreDistance3p)
            {
                narrationSound = _scoreLong3p;
                return true;
            }
            
            if(shootScoredEvent.ShootDistance <= _shortScoreDistance3p)
            {
                narrationSound = _scoreShort3p;
                return true;
            }
            
            narrationSound = null;
            return false;
        }

        /// <summary>
        /// Inclusive at both ends.
        /// </summary>
        private bool IsBetween(float value, float min, float max)
        {
            return value >= min && value <= max;
        }
    }
}
