// Stand-in for the engine's particles (ParticleSystem with its EmissionModule, MinMaxCurve,
// ParticleSystemStopBehavior): a ParticleSystem keeps whether it plays and its emission rates;
// nothing is emitted.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public struct MinMaxCurve
    {
        public float constant;
        public MinMaxCurve(float _fConstant) { constant = _fConstant; }
        public static implicit operator MinMaxCurve(float _fConstant) { return new MinMaxCurve(_fConstant); }
    }

    public class ParticleSystem : Component
    {
        public struct EmissionModule
        {
            internal ParticleSystem m_oOwner;
            public MinMaxCurve rateOverTime { get { return m_oOwner.m_oRateOverTime; } set { m_oOwner.m_oRateOverTime = value; } }
            public MinMaxCurve rateOverDistance { get { return m_oOwner.m_oRateOverDistance; } set { m_oOwner.m_oRateOverDistance = value; } }
        }

        MinMaxCurve m_oRateOverTime = 10f, m_oRateOverDistance;
        public bool isPlaying { get; private set; }
        public EmissionModule emission { get { return new EmissionModule { m_oOwner = this }; } }

        // As in the engine, playing or stopping a system does the same to the systems below it.
        public void Play() { setPlaying(true, true); }
        public void Stop() { setPlaying(false, true); }
        public void Pause() { setPlaying(false, true); }
        /// <summary>Nothing has been emitted, so both behaviours leave nothing alive.</summary>
        public void Stop(bool _bWithChildren, ParticleSystemStopBehavior _eStopBehavior) { setPlaying(false, _bWithChildren); }

        void setPlaying(bool _bPlaying, bool _bWithChildren)
        {
            if (!_bWithChildren) { isPlaying = _bPlaying; return; }
            foreach (ParticleSystem o in GetComponentsInChildren<ParticleSystem>()) o.isPlaying = _bPlaying;
        }
    }
}
