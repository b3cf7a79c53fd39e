// Stand-in for UnityEngine's Canvas and CanvasGroup: a canvas draws nothing; a group keeps its
// alpha.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
