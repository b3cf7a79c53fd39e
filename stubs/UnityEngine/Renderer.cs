// Stand-in for the engine's renderers and materials: they keep the values set on them and draw
// nothing.
namespace UnityEngine
{
    public class Material : Object
    {
        public int renderQueue = 2000;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = { new Material() };
        public Material material { get { return materials[0]; } set { materials[0] = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public void Clear() { }
    }
}
