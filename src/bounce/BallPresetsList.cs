using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace bounce
{
    [CreateAssetMenu(fileName = "BallPresetsList", menuName = "ScriptableObjects/ShootBehaviour/BallPresetsList", order = 1)]
    public class BallPresetsList : ScriptableObject
    {
        [SerializeField]
        private List<PresetPoint> m_oBallPresets;
        public List<PresetPoint> PresetsList
        {
            get { return m_oBallPresets; }
            set { m_oBallPresets = value;}
        }

        public bool m_oDrawGizmos = true;
        public Color GizmosColor = Color.yellow;

        public void SetAllPresetsAsVisible()
        {
        }

        public void setDirty()
        {
#if UNITY_EDITOR
            UnityEditor.EditorUtility.SetDirty(this);
            UnityEditor.AssetDatabase.SaveAssets();
#endif
        }

        public bool TryGetClosestPresetPoint(Vector3 v3point, out PresetPoint oPreset, bool bZInversed = false, bool bXInversed = false)
        {
            var iZSideMultiplier = bZInversed ? 1 : -1;
            var iXSideMultiplier = bXInversed ? 1 : -1;
            oPreset = m_oBallPresets
                .OrderBy(v => Vector3.Distance(v3point, new Vector3(v.m_v3Source.x * iXSideMultiplier, v.m_v3Source.y, v.m_v3Source.z * iZSideMultiplier)))
                .FirstOrDefault();
            if (oPreset == null)
                return false;
            var bDone = Vector3.Distance(v3point, Vector3.Scale(oPreset.m_v3Source, new Vector3(iXSideMultiplier, 1, iZSideMultiplier))) < 1.5f;
            if (!bDone)
                DebugManager.log("Demasiado lejos de un preset", eLogFlags.TALREFEN);
            return bDone;
        }

    }
}
