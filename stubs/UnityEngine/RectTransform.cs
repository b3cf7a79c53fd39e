// Stand-in for UnityEngine.RectTransform: a UI rectangle placed by its anchors, anchored position
// and size delta, computed for real; no layout group moves it.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_vAnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_vAnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_vAnchoredPosition = Vector2.zero;
        [SerializeField] Vector2 m_vSizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_vPivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return m_vAnchorMin; } set { m_vAnchorMin = value; } }
        public Vector2 anchorMax { get { return m_vAnchorMax; } set { m_vAnchorMax = value; } }
        public Vector2 anchoredPosition { get { return m_vAnchoredPosition; } set { m_vAnchoredPosition = value; } }
        public Vector2 sizeDelta { get { return m_vSizeDelta; } set { m_vSizeDelta = value; } }

        // The corners relative to the anchors: moving one corner keeps the other in place.
        public Vector2 offsetMin
        {
            get { return m_vAnchoredPosition - Vector2.Scale(m_vSizeDelta, m_vPivot); }
            set
            {
                Vector2 vDelta = value - offsetMin;
                m_vSizeDelta -= vDelta;
                m_vAnchoredPosition += Vector2.Scale(vDelta, Vector2.one - m_vPivot);
            }
        }
        public Vector2 offsetMax
        {
            get { return m_vAnchoredPosition + Vector2.Scale(m_vSizeDelta, Vector2.one - m_vPivot); }
            set
            {
                Vector2 vDelta = value - offsetMax;
                m_vSizeDelta += vDelta;
                m_vAnchoredPosition += Vector2.Scale(vDelta, m_vPivot);
            }
        }

        // The rectangle in its own space (around the pivot). A root canvas covers the screen; a
        // rectangle with no rectangle above it has only its size delta.
        public Rect rect
        {
            get
            {
                RectTransform oParent = parent as RectTransform;
                Vector2 vSize = oParent == null && GetComponent<Canvas>() != null ? new Vector2(Screen.width, Screen.height)
                    : Vector2.Scale(oParent != null ? oParent.rect.size : Vector2.zero, m_vAnchorMax - m_vAnchorMin) + m_vSizeDelta;
                return new Rect(-m_vPivot.x * vSize.x, -m_vPivot.y * vSize.y, vSize.x, vSize.y);
            }
        }
    }
}
