/*
 * Timed event that, when played, asks the scene's VFXManager to spawn its effect at a spawn
 * transform and with the PlayerEntity found on this object or its parents.
 */
using UnityEngine;

namespace bounce
{
    public class VFXEvent : TimedEvent
    {
        public VFXManager.VFXObject m_oVFX;
        public Transform            m_oVFXSpawnTransform;

        override public void play()
        {
            base.play();
            // GetComponentInParent also checks this object and returns null when no PlayerEntity
            // is found, which spawnFx handles.
            SceneSingleton<VFXManager>.Instance.spawnFx(m_oVFX, getParent(), GetComponentInParent<PlayerEntity>());
        }

        private Transform getParent()
        {
            // Falls back to this object's transform when no spawn transform is assigned.
            if (m_oVFXSpawnTransform == null)
            {
                return transform;
            }

            return m_oVFXSpawnTransform;
        }
    }
}
