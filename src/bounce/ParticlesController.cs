/*
 * When the component starts, runs each listed ParticleBehaviour's DoBehaviour as a coroutine owned
 * by this MonoBehaviour, in list order.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace bounce
{
    public class ParticlesController : MonoBehaviour
    {
        public List<ParticleBehaviour> m_oParticlesBehaviours = new List<ParticleBehaviour>();

        void Start()
        {
            foreach (ParticleBehaviour oBehaviour in m_oParticlesBehaviours)
                StartCoroutine(oBehaviour.DoBehaviour());
        }
    }
}
