/*
 * Keeps a shadow sprite at its starting height and, each frame, scales and fades it from the
 * ball's world height, capped by m_fMaxScale and floored by m_fMinColorAlpha. The ball is the one
 * given to setBall, or GameUtils.ms_oBall while none is set. Update depends on the height, scale,
 * colour and renderer that Start caches.
 */
using UnityEngine;
using bounce;

public class ShadowBallController : MonoBehaviour
{
    [SerializeField] private float m_fScaleFactor;
    [SerializeField] private float m_fColorAlphaFactor;
    [SerializeField] private float m_fMaxScale = 2f;
    [SerializeField] private float m_fMinColorAlpha = 0.1f;

    private float m_fInitialYShadow;
    private Vector3 m_v3InitialScale;
    private SpriteRenderer m_oSpriteRenderer;
    private Color m_cInitialColor;

    private Transform m_oBall;

    private void Start()
    {
        m_fInitialYShadow = transform.position.y;
        m_v3InitialScale = transform.localScale;
        m_oSpriteRenderer = GetComponent<SpriteRenderer>();
        m_cInitialColor = m_oSpriteRenderer.color;
    }

    private void Update()
    {
        Vector3 pos = transform.position;
        pos.y = m_fInitialYShadow;
        transform.position = pos;

        // Checked every frame, so clearing the ball through setBall switches back to the shared
        // ball on the next frame.
        Transform ball = m_oBall == null ? GameUtils.ms_oBall.transform : m_oBall;

        float fBallHeight = ball.position.y;

        // Example: height 3 with factor 0.5 gives 1 + 1.5 = 2.5, which the cap of 2 clamps, so the
        // shadow ends at twice its initial scale.
        float fScaleFactor = 1 + fBallHeight * m_fScaleFactor;
        transform.localScale = m_v3InitialScale * Mathf.Min(m_fMaxScale, fScaleFactor);

        Color currentColor = m_cInitialColor;
        // Alpha falls linearly with height from the initial colour's alpha but never drops below
        // m_fMinColorAlpha.
        currentColor.a = Mathf.Max(m_fMinColorAlpha, currentColor.a - fBallHeight * m_fColorAlphaFactor);
        m_oSpriteRenderer.color = currentColor;
    }

    /// <summary>
    /// Calling with no argument stores null, which makes Update fall back to the shared ball.
    /// </summary>
    public void setBall(Transform _oBall = null)
    {
        m_oBall = _oBall;
    }
}
