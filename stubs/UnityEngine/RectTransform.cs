// Stand-in for UnityEngine.RectTransform: the offsets of a UI rectangle, kept; no layout is done.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }
}
