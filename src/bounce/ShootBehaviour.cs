/*
 * Base for shot behaviour assets: each subclass computes a live shot and a preset-recording shot,
 * sharing a tunable shoot value and serialized thresholds for accepting presets.
 */
using UnityEngine;
using System;

namespace bounce
{
    [Serializable]
    public abstract class ShootBehaviour : ScriptableObject, IShootBehaviour
    {
        [Serializable]
        public class Settings
        {
            public int HoopHitsForPresets;
            public int BoardHitsForPresets;
            public bool PresetShootFound;
        }

        [SerializeField]
        protected Settings m_oSettings;

        public float m_fShootValue { get; set; }

        public abstract bool CalculateShoot(BallEntity oBall, bool bSucces, Vector3 v3Source);
        public abstract void CalculateShootForPreset(BallEntity oBall, Vector3 v3Source);
    }
}
