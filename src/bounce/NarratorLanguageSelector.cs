using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace bounce
{
    /// <summary>
    /// This class will enables the SO creation from the project
    /// navigation, for quickly use and start to generate dynamically the diacctionary
    /// for each language as you have configured
    /// </summary>
    [CreateAssetMenu(fileName = "NarratorLanguageSelector",
    menuName = "ScriptableObjects/NarratorLanguageSelector", order = 1)]
    public class NarratorLanguageSelector : ScriptableObject, IInitializable, IDisposable
    {
        /// <summary>
        /// HERE IS WHERE THE DICTIONARIES ARE STORED
        /// for each SO who could exist
        /// </summary>
        [SerializeField] private List<Pair<string, NarrationDicctionary>> oNarrationDictionary;
        private bool m_bInitialized = false;

        /// <summary>
        /// Always returns true; a missing language falls back to the "enUS" entry, which must be
        /// configured or the lookup throws.
        /// </summary>
        public bool TryToGetNarrationDictionary(string sLanguage, out NarrationDicctionary narrationDictionary)
        {
            // The mapping is built lazily on first lookup, and built again after Dispose clears
            // it.
            if (!m_bInitialized)
            {
                Initialize();
            }

            if (m_aoNarrationDiccMapping.TryGetValue(sLanguage, out NarrationDicctionary narrationDictionary1))
            {
                narrationDictionary = narrationDictionary1;
            }
            else
            {
                narrationDictionary = m_aoNarrationDiccMapping["enUS"];
            }
            
            return true;
        }
        private Dictionary<string, NarrationDicctionary> m_aoNarrationDiccMapping = new Dictionary<string, NarrationDicctionary>();
        public void Initialize()
        {
            m_bInitialized = true;
            for(int i = 0; i < oNarrationDictionary.Count; i++)
            {
                Pair<string, NarrationDicctionary> oPair = oNarrationDictionary[i];
                // TryAdd keeps the first entry for a duplicate language key and drops later ones.
                m_aoNarrationDiccMapping.TryAdd(oPair.First, oPair.Second);
            }
        }

        public void Dispose()
        {
            m_bInitialized = false;
            m_aoNarrationDiccMapping.Clear();
        }
    } //NarratorLanguageSelector
}
