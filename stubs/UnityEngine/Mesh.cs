// Stand-in for UnityEngine.Mesh and MeshFilter: a mesh keeps its vertices and vertex colours as
// plain arrays. As in the engine, reading MeshFilter.mesh first gives the filter its own copy of
// the mesh assigned to it.
namespace UnityEngine
{
    public class Mesh : Object
    {
        Color[] m_acColors = new Color[0];

        public Vector3[] vertices = new Vector3[0];
        /// <summary>Asset data: how many blend shapes the imported mesh has.</summary>
        public int blendShapeCount;

        public int vertexCount { get { return vertices.Length; } }
        public Color[] colors { get { return (Color[])m_acColors.Clone(); } set { m_acColors = value == null ? new Color[0] : (Color[])value.Clone(); } }
        public Color32[] colors32
        {
            get { return System.Array.ConvertAll(m_acColors, c => (Color32)c); }
            set { m_acColors = value == null ? new Color[0] : System.Array.ConvertAll(value, c => (Color)c); }
        }

        internal Mesh copy()
        {
            return new Mesh { name = name + " Instance", vertices = (Vector3[])vertices.Clone(), blendShapeCount = blendShapeCount, m_acColors = (Color[])m_acColors.Clone() };
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_oMesh;
        bool m_bOwn;

        public Mesh mesh
        {
            get
            {
                if (!m_bOwn) { m_oMesh = m_oMesh != null ? m_oMesh.copy() : new Mesh(); m_bOwn = true; }
                return m_oMesh;
            }
            set { m_oMesh = value; m_bOwn = false; }
        }
    }
}
