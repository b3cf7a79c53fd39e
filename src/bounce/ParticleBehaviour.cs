using System;
using System.Collections;
using UnityEngine;

namespace bounce
{
    /// <summary>
    /// A timed step of a particle effect, run as a coroutine by ParticlesController: after
    /// m_fTime seconds FREEZE pauses the particles where they are and KILL stops and clears them.
    /// </summary>
    [Serializable]
    public class ParticleBehaviour
    {
        public ParticleSystem m_oParticles;
        public eParticleBehaviour m_eBehaviour;
        public float m_fTime;

        public IEnumerator DoBehaviour()
        {
            yield return new WaitForSeconds(m_fTime);
            if (m_eBehaviour == eParticleBehaviour.FREEZE) m_oParticles.Pause();
            else m_oParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }
    }
}
