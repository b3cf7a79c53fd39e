// Stand-in for UnityEngine.Projector and TextMesh: they keep the values set on them; nothing is
// drawn.
namespace UnityEngine
{
    public class Projector : Behaviour
    {
        public Material material;
        public float nearClipPlane = 0.1f, farClipPlane = 100f, orthographicSize = 10f;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }
}
