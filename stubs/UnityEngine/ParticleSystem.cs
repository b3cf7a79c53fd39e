// Stand-in for the engine's particles: a ParticleSystem keeps whether it plays and its emission
// rates; nothing is emitted.
namespace UnityEngine
{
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
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
