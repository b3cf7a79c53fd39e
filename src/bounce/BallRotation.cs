/*
 * Spins the ball's visual root so it appears to roll in its direction of travel, scaled by
 * m_fVelocityMultiplier and frame time.
 */
using UnityEngine;

namespace bounce 
{
public class BallRotation : BallBehavior {

public float m_fVelocityMultiplier = 1f;

public Transform m_oRotationRoot;

public override void update()
{
    base.update();

    // When the ball is still or held, the visual rotation is left as it is.
    if(UnityUtils.isZero(m_oBall.m_v3Velocity))
        return;

    switch(m_oBall.BallState)
    {
        case eBallState.InHands:
            return;
    }

    Vector3 v3Rot = -m_oBall.m_v3Velocity * m_fVelocityMultiplier;

    v3Rot *= Time.deltaTime;

    Vector3 v3XZVelocity = m_oBall.m_v3Velocity.normalized;
    // This is a horizontal axis perpendicular to travel; turning about it by the z part rolls the
    // ball forward, and the x part spins it about the travel direction.
    Vector3 v3YAxis = Vector3.Cross(Vector3.up, v3XZVelocity);

    v3Rot = UnityUtils.transformPoint(v3Rot, Vector3.zero, UnityUtils.toYAt(v3XZVelocity, 0f), Vector3.up, Vector3.zero, Vector3.forward, Vector3.up);

    m_oRotationRoot.Rotate(v3YAxis, v3Rot.z, Space.World);
    m_oRotationRoot.Rotate(v3XZVelocity, v3Rot.x, Space.World);

}

}

} // namespace bounce
