// Stand-in for the engine's audio mixer (UnityEngine.Audio): a mixer keeps the values set on its
// exposed parameters, a snapshot remembers that it was transitioned to; nothing is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_dFloats = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { m_dFloats[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return m_dFloats.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixerSnapshot : Object
    {
        /// <summary>Stand-in only: the snapshot the last TransitionTo went to.</summary>
        public static AudioMixerSnapshot current { get; private set; }

        public void TransitionTo(float timeToReach) { current = this; }
    }
}
