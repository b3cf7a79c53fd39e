/*
 * Keeps this object at the distance from its parent measured in Awake, letting only its direction
 * around the parent change.
 */
using UnityEngine;

namespace bounce
{
public class DistanceKeeper : MonoBehaviour
{
    private float m_distance;

    public void Awake()
    {
        m_distance = (transform.position - transform.parent.position).magnitude;
    }

    // Update is called once per frame
    void Update()
    {
        transform.position = transform.parent.position + (transform.position - transform.parent.position).normalized * m_distance;
    }
}
}
