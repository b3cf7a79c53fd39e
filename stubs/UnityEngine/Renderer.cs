// Stand-in for the engine's renderers (Renderer, MeshRenderer, SkinnedMeshRenderer,
// SpriteRenderer, TrailRenderer, LineRenderer): they keep the values set on them and draw nothing.
// As in the engine, reading material or materials first gives the renderer its own copies of its
// shared materials.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;

        // The materials as assigned (shared with other renderers and with clones), and which slots
        // already hold this renderer's own copy.
        [SerializeField] Material[] m_aoMaterials = { new Material(Shader.Find("Standard")) { name = "Default-Material" } };
        bool[] m_abOwn = new bool[1];

        Material own(int _iSlot)
        {
            if (m_abOwn.Length != m_aoMaterials.Length) m_abOwn = new bool[m_aoMaterials.Length];
            Material oShared = m_aoMaterials[_iSlot];
            if (!m_abOwn[_iSlot] && oShared != null)
            {
                m_aoMaterials[_iSlot] = new Material(oShared) { name = oShared.name + " (Instance)" };
                m_abOwn[_iSlot] = true;
            }
            return m_aoMaterials[_iSlot];
        }

        public Material material
        {
            get { return m_aoMaterials.Length > 0 ? own(0) : null; }
            set
            {
                if (m_aoMaterials.Length == 0) m_aoMaterials = new Material[1];
                m_aoMaterials[0] = value;
                if (m_abOwn.Length > 0) m_abOwn[0] = false;
            }
        }

        public Material[] materials
        {
            get
            {
                var aoResult = new Material[m_aoMaterials.Length];
                for (int i = 0; i < aoResult.Length; i++) aoResult[i] = own(i);
                return aoResult;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] List<float> m_afBlendShapeWeights = new List<float>();

        public Mesh sharedMesh;
        public void SetBlendShapeWeight(int _iIndex, float _fValue)
        {
            while (m_afBlendShapeWeights.Count <= _iIndex) m_afBlendShapeWeights.Add(0f);
            m_afBlendShapeWeights[_iIndex] = _fValue;
        }
        public float GetBlendShapeWeight(int _iIndex) { return _iIndex >= 0 && _iIndex < m_afBlendShapeWeights.Count ? m_afBlendShapeWeights[_iIndex] : 0f; }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public bool emitting = true;
        /// <summary>Nothing has been drawn, so there is no trail to clear.</summary>
        public void Clear() { }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_avPositions = new Vector3[2];

        public bool loop;
        public float startWidth = 1f, endWidth = 1f;

        public int positionCount
        {
            get { return m_avPositions.Length; }
            set { System.Array.Resize(ref m_avPositions, Mathf.Max(0, value)); }
        }
        public void SetPosition(int _iIndex, Vector3 _vPosition) { m_avPositions[_iIndex] = _vPosition; }
    }
}
