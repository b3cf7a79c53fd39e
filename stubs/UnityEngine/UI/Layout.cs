// Stand-in for UnityEngine.UI's layout (GridLayoutGroup, HorizontalLayoutGroup, LayoutRebuilder)
// and ScrollRect: they keep their settings; no layout is computed and nothing scrolls on screen.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GridLayoutGroup : UIBehaviour
    {
        public int constraintCount = 2;
    }

    public class HorizontalLayoutGroup : UIBehaviour
    {
        public bool reverseArrangement;
    }

    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform _oRect) { }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        /// <summary>0 is the bottom, 1 the top.</summary>
        public float verticalNormalizedPosition;
    }
}
