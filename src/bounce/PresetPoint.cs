/*
 * Serializable data for a preset shot: a source position plus a list of target, first-hit position
 * and first-bounce force triples. BallPresetsList looks presets up by m_v3Source.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    [Serializable]
    public class PresetPoint
    {
        public Vector3 m_v3Source;
        public bool m_bShowPreset;

        public List<PresetValues> m_v3PresetsTargetsWithHitForces = new List<PresetValues>();
        [SerializeField] private int m_iPresetIndexToShow;

        [Serializable]
        public class PresetValues
        {
            public Vector3 m_v3Target;
            public Vector3 m_v3PositionOnFirstHit;
            public Vector3 m_v3ForceOnFirstBounce;
        }
        
        public void Shoot()
        {
        }
    }
}
