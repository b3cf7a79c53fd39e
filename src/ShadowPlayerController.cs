/*
 * Pins a shadow sprite to its starting world height and shrinks and fades it as the parent
 * transform rises above that height, recomputing both each frame from the scale, colour and
 * renderer cached in Start.
 */
using UnityEngine;

public class ShadowPlayerController : MonoBehaviour
{
    [SerializeField] private float m_fScaleFactor;
    [SerializeField] private float m_fColorAlphaFactor;
    private float m_fInitialYShadow;
    private Vector3 m_v3InitialScale;
    private SpriteRenderer m_oSpriteRenderer;
    private Color m_cInitialColor;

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

        // Height is measured from the shadow's own start height, so a parent at that height leaves
        // scale and alpha at their initial values.
        float fPlayerHeight = transform.parent.position.y - m_fInitialYShadow;

        Vector3 scaleFactor = new Vector3(fPlayerHeight, fPlayerHeight, fPlayerHeight);
        // Neither scale nor alpha is clamped; both keep falling linearly, e.g. height 2 with
        // factor 0.3 takes 0.6 off every scale axis.
        Vector3 finalScale = m_v3InitialScale - scaleFactor * m_fScaleFactor;
        transform.localScale = finalScale;

        Color currentColor = m_cInitialColor;
        currentColor.a -= fPlayerHeight * m_fColorAlphaFactor;
        m_oSpriteRenderer.color = currentColor;
    }
}
