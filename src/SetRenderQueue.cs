/*
 * Once, in Awake, copies queue values from m_queues onto this object's Renderer materials, pairing
 * the two by index.
 */
using UnityEngine;

[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour
{
    [SerializeField] protected int[] m_queues = new int[] { 3000 };


    protected void Awake()
    {
        Renderer oRenderer = GetComponent<Renderer>();
        if (oRenderer != null)
        {
            Material[] materials = oRenderer.materials;
            // The loop stops at the shorter array, so extra materials keep their queue and extra
            // queue entries are ignored.
            for (int i = 0; i < materials.Length && i < m_queues.Length; i++)
            {
                materials[i].renderQueue = m_queues[i];
            }
        }
    }
}
