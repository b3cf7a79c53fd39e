using UnityEngine;

namespace bounce
{
    /// <summary>
    /// A countdown read by polling: started with a duration, finished once that much time has
    /// passed, inactive until started and after deactivate. It counts scaled time, or unscaled
    /// time when started with _bScaled false.
    /// </summary>
    public struct Timer
    {
        float m_fStart;
        float m_fDuration;
        bool m_bScaled;
        bool m_bActive;

        public void start(float _fDuration, bool _bScaled)
        {
            start(_fDuration, 0f, _bScaled);
        }

        /// <summary>
        /// _fElapsed is the part of the duration already gone.
        /// </summary>
        public void start(float _fDuration, float _fElapsed = 0f, bool _bScaled = true)
        {
            m_bScaled = _bScaled;
            m_fStart = now() - _fElapsed;
            m_fDuration = _fDuration;
            m_bActive = true;
        }

        public bool isActive() { return m_bActive; }
        public bool isFinished() { return m_bActive && now() - m_fStart >= m_fDuration; }
        public void deactivate() { m_bActive = false; }

        float now() { return m_bScaled ? Time.time : Time.unscaledTime; }
    }
}
