/*
 * Holds one language's narration behaviours and routes each event to the behaviour registered for
 * its exact runtime type. Initialize fills two lookups from the serialized lists. One is for
 * ordinary narration, and the other serves CommentatorManager's priority path while a narration is
 * still playing. CommentatorManager.SwitchAndSetLanguage disposes the previous dictionary before
 * initializing the new one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "NarrationDicctionary", menuName = "ScriptableObjects/NarrationDicctionary", order = 1)]
    public class NarrationDicctionary : ScriptableObject, IInitializable, IDisposable
    {
        public List<NarratorBehaviourBase> getNarrationBehaviours => m_oNarrationBehaviours;

        [SerializeField] List<NarratorBehaviourBase> m_oNarrationBehaviours = new List<NarratorBehaviourBase>();

        [SerializeField] List<NarratorBehaviourBase> m_oPriorityNarrationBehaviours = new List<NarratorBehaviourBase>();

        [SerializeField] List<NarratorBehaviourBase> m_oPracticeModeNarrations = new List<NarratorBehaviourBase>();
        
        Dictionary<Type, INarrable> m_oNarrationDictionary = new Dictionary<Type, INarrable>();
        Dictionary<Type, INarrable> m_oPriorityDictionary = new Dictionary<Type, INarrable>();

        public void Initialize()
        {
            foreach (var behaviour in m_oNarrationBehaviours)
            {
                // TryAdd keeps the first behaviour for a type. A later behaviour with the same
                // type is still initialized but is never looked up.
                m_oNarrationDictionary.TryAdd(behaviour.GetNarrationType(), behaviour);
                behaviour.Initialize();
            }
            // Priority behaviours that also sit in the ordinary list were initialized above and
            // are not initialized again.
            foreach (var behaviour in m_oPriorityNarrationBehaviours)
            {
                m_oPriorityDictionary.TryAdd(behaviour.GetNarrationType(), behaviour);
                if (!m_oNarrationBehaviours.Contains(behaviour))
                    behaviour.Initialize();
            }
        }

        /// <summary>
        /// Matches only the exact runtime type, so an event subclass finds nothing. oEvent must not
        /// be null; CommentatorManager checks this before calling.
        /// </summary>
        public bool TryGetNarrationBehaviourType(ICommentatorEvent oEvent,out INarrable narrationBehaviour,bool m_bIsPriority = false)
        {
            narrationBehaviour = null;
            var dictionary = m_bIsPriority ? m_oPriorityDictionary : m_oNarrationDictionary;
            var key = oEvent.GetType();
            return dictionary.TryGetValue(key, out narrationBehaviour);
        }

        /// <summary>
        /// A behaviour that sits in both lists is disposed twice. For NarrationBehaviour&lt;T&gt;
        /// the second call only clears lists that are already empty.
        /// </summary>
        public void Dispose()
        {
            m_oNarrationDictionary.Clear();
            m_oPriorityDictionary.Clear();

            for(int i = 0; i< m_oNarrationBehaviours.Count;i++)
            {
                m_oNarrationBehaviours[i].Dispose();
            }
            for (int i = 0; i < m_oPriorityNarrationBehaviours.Count; i++)
            {
                m_oPriorityNarrationBehaviours[i].Dispose();
            }
        }
    }
}
