/*
 * Keeps a Projector's orthographic size and clip planes proportional to the lossy scale of a
 * reference transform, in edit mode as well as in play mode. Initialize lazily caches the
 * Projector and, when no reference is set, uses the parent SuperAvatar. Update watches the
 * reference's x and y scale and calls ApplyScale when either changes, while SetOrtographicSize
 * reapplies the scale immediately.
 */
using UnityEngine;

namespace bounce
{

[ExecuteInEditMode]
public class ProjectorScaler : MonoBehaviour
{
    public Transform m_scaleCheck;

    [SerializeField]
    private float m_ortographicSize = 1;
    public float OrtographicSize { get { return m_ortographicSize; } }

    [SerializeField]
    private float m_nearClipPlane = 0.1f;
    [SerializeField]
    private float m_farClipPlane = 0.7f;

    private Projector m_projector;
    /// <summary>
    /// Starts at one, so the ApplyScale call from Awake uses the unscaled base values until Update
    /// sees a different scale.
    /// </summary>
    private Vector2 m_lastScale = Vector2.one;

    private bool m_initialized = false;

    public void Awake()
    {
        ApplyScale();
    }

    private void Initialize()
    {
        if (!m_initialized)
        {
            m_initialized = true;
            m_projector = GetComponent<Projector>();
            if (m_scaleCheck == null)
            {
                m_scaleCheck = GetComponentInParent<SuperAvatar>().transform;
            }
        }
    }

    public void SetOrtographicSize(float value)
    {
        m_ortographicSize = value;
        ApplyScale();
    }

    public void ApplyScale()
    {
        if (!m_initialized)
        {
            Initialize();
        }
        // The smaller of the x and y scales drives all three values: a scale of (2, 0.5) with the
        // defaults gives size 0.5, near 0.05 and far 0.35.
        m_projector.orthographicSize = m_ortographicSize * Mathf.Min(m_lastScale.x, m_lastScale.y);
        m_projector.nearClipPlane = m_nearClipPlane * Mathf.Min(m_lastScale.x, m_lastScale.y);
        m_projector.farClipPlane = m_farClipPlane * Mathf.Min(m_lastScale.x, m_lastScale.y);
    }

    private void Update()
    {
        if (!m_initialized)
        {
            Initialize();
        }
        // Only x and y are compared, so a change to the z scale alone does not rescale the
        // projector.
        if (!Utils.approximately(m_scaleCheck.lossyScale.x, m_lastScale.x) || !Utils.approximately(m_scaleCheck.lossyScale.y, m_lastScale.y))
        {
            m_lastScale = m_scaleCheck.transform.lossyScale;
            ApplyScale();
        }
    }
}
}
