/*
 * Maps practice events to narration audio lists, using one of two serialized enum-keyed tables
 * depending on whether the event is a rookie or a pro practice. The two checks split on IsRookie
 * in opposite directions, so for any event at most one of them can supply a list. The rookie path
 * also rejects None before any lookup.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "PracticeRookieBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/PracticeRookieBehaviour", order = 1)]
    public class PracticeRookieBehaviour : NarrationBehaviour<PracticeEvent>
    {
        /// <summary>
        /// Rookie practice kinds that serve as keys of m_oRookiePracticeDictionary. None marks an
        /// event with no rookie practice and is never looked up.
        /// </summary>
        public enum eRookiePractice
        {
            Dunk,
            End,
            Intercept,
            Jump,
            Movement,
            Passing,
            PickUp,
            Rebound,
            Shoot,
            Steal,
            None
        }
        
        /// <summary>
        /// Pro practice kinds that serve as keys of m_oProPracticeDictionary. Unlike the rookie
        /// path, every value here, End included, goes to the lookup.
        /// </summary>
        public enum eProPractice
        {
            Smack,
            AlleyOop,
            AlleyOopJumper,
            JumpPass,
            End
        }

        [SerializeField] private DictionaryWrapper<eRookiePractice> m_oRookiePracticeDictionary = new DictionaryWrapper<eRookiePractice>();
        [SerializeField] private DictionaryWrapper<eProPractice> m_oProPracticeDictionary = new DictionaryWrapper<eProPractice>();
        
        [NarrationCheck]
        private bool TryNarratorUIType(PracticeEvent practiceEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            // Pro events are left to TryProPracticeNarration.
            if (!practiceEvent.IsRookie)
            {
                return false;
            }
            return practiceEvent.eRookiePracticeType != eRookiePractice.None && m_oRookiePracticeDictionary.TryGetAudioList(practiceEvent.eRookiePracticeType, out narrationSound);
        }
        
        [NarrationCheck]
        private bool TryProPracticeNarration(PracticeEvent practiceEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            if (practiceEvent.IsRookie)
            {
                return false;
            }
            return m_oProPracticeDictionary.TryGetAudioList(practiceEvent.eProPracticeType, out narrationSound);
        }
    }
}
