using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace bounce
{
    /// <summary>
    /// Something whose content a localization pass fills.
    /// </summary>
    public interface ILocatable
    {
    }

    /// <summary>
    /// Key can be string or Enum like eTutorialStep
    /// </summary>
    /// <typeparam name="Key"></typeparam>
    [Serializable]
    public class DictionaryWrapper<Key> : ILocatable
    {
        /// <summary>
        /// Stored as a list so it serializes; every lookup is a linear scan.
        /// </summary>
        [SerializeField] public List<KeyValuePair<Key>> Wrapper = new List<KeyValuePair<Key>>();

        /// <summary>
        /// This function Key Value list to be used. So that search can occure faster
        /// </summary>
        /// <param name="audioList"></param>
        public void Add(AudioList audioList)
        {
            // Entries added this way use the default key, so only the first of them can be found
            // by key.
            Wrapper.Add(new KeyValuePair<Key>(default, audioList));
        }

        public void AddWithKey(Key key, AudioList audioList)
        {
            Wrapper.Add(new KeyValuePair<Key>(key, audioList));
        }

        /// <summary>
        /// This method localizes the object
        /// </summary>
        /// <param name="value"></param>
        public void Localize(object value)
        {
            // A value that is not an AudioList still adds an entry, holding null.
            AudioList oAudio = (value is AudioList) ? value as AudioList : null;
            Wrapper.Add(new KeyValuePair<Key>(default, oAudio));
            Debug.Log("Localize");
        }

        /// <summary>
        /// This function tries to get the value of a dictionary
        /// </summary>
        /// <param name="key">key parameter</param>
        /// <param name="narrationSounds">NarrationSounds list that contains the </param>
        /// <returns>returns true if exists</returns>
        public bool TryGetValue(Key key, out List<NarrationSound> narrationSounds)
        {
            // Equals handles null keys; on duplicate keys the first match wins.
            bool keyValueInCollection = Wrapper.Exists(x => Equals(x.key, key));
            if (keyValueInCollection)
            {
                var valuePair = Wrapper.Find(keyvalue => Equals(keyvalue.key, key));
                // Throws if the matched entry holds no AudioList.
                narrationSounds = valuePair.Value.GetList();
                return keyValueInCollection;
            }

            narrationSounds = null;
            return false;
        }

        public bool TryGetAudioList(Key key, out AudioList narrationSound)
        {
            bool keyValueInCollection = Wrapper.Exists(x => Equals(x.key, key));
            if (keyValueInCollection)
            {
                var valuePair = Wrapper.Find(keyvalue => Equals(keyvalue.key, key));
                narrationSound = valuePair.Value;
                return true;
            }

            narrationSound = null;
            return false;
        }

        public NarrationSound GetNarrationSound(Key key)
        {
            bool keyValueInCollection = Wrapper.Exists(x => Equals(x.key, key));
            if (keyValueInCollection)
            {
                var valuePair = Wrapper.Find(keyvalue => Equals(keyvalue.key, key));
                return valuePair.Value.GetAudioClip();
            }

            // An unknown key gives a default NarrationSound instead of failing.
            return default;
        }

        public void Clear()
        {
            Wrapper.Clear();
        }

        public AudioList GetValue(Key key)
        {
            // An unknown key makes Find return a default pair, so this returns null.
            return Wrapper.Find(keyvalue => Equals(keyvalue.key, key)).Value;
        }
    } //DictionaryWrapper

    [Serializable]
    public struct KeyValuePair<Key>
    {
        public Key key;
        public AudioList Value;

        public KeyValuePair(Key key, AudioList value)
        {
            this.key = key;
            this.Value = value;
        }
    }
}
