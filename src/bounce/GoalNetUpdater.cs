/*
 * Moves the ball directly while it is inside an axis-aligned box, given by this object's position
 * and its scale at Awake. On each update that finds the ball inside, the code opposes the ball's
 * velocity along the facing axis, more or less strongly by depth as the curve sets, and adds
 * downward acceleration. It then moves the ball, keeps it above the ground and writes the new
 * position and velocity back to the ball. The return value tells whether the ball was inside.
 */
using UnityEngine;

namespace bounce
{
    public class GoalNetUpdater : MonoBehaviour
    {
        public float m_fEnteringVelocityTop = 100f;
        public Vector3 m_vFacingDirection;
        public AnimationCurve m_vDepth01ToVelocityOpposition;
        public float m_fInsideVelocityMultiplier = .9f;
        public float m_fInsideVelocityIncrementY = -5f;        
        public float m_fVelocityOppositionMax = 20f;
        public AnimationCurve m_oPositionIncrementMultiplierX;

        BallEntity m_oBall;
        Vector3 m_vScale;

        void Awake()
        {
            m_oBall = FindFirstObjectByType<BallEntity>();        
            // Scale is read once, so resizing this object later does not change the box.
            m_vScale = transform.lossyScale;
        }

        public bool update()
        {
            Vector3 vBallPosition = m_oBall.transform.position;
            Vector3 vVelocity = m_oBall.m_v3Velocity;

            // check is inside the trigger
            if (UnityUtils.isInsideAllignedCube(vBallPosition, transform.position, m_vScale))
            {
                Vector3 vPosition01 = UnityUtils.getRelativePosition01AllignedCube(m_oBall.transform.position, transform.position, m_vScale);

                // * calculate velocity reduction depending on 
                vVelocity = m_oBall.m_v3Velocity;

                float fVelocityX = 0f;
                float fVelocityZ = 0f;

                // Only the first facing branch whose component passes ±0.5 runs. If none does, the
                // horizontal step stays zero and only the vertical move applies.
                if (m_vFacingDirection.x < -.5f)
                {
                    // Facing -x: the curve at the ball's depth is scaled by
                    // m_fVelocityOppositionMax and subtracted, then x velocity is held at -10 or
                    // above. Example: vx 5 with curve 0.5 and max 20 gives -5, and with
                    // m_fEnteringVelocityTop 100 and scale.x 2 the step is -0.1.
                    vVelocity.x = vVelocity.x - m_vDepth01ToVelocityOpposition.Evaluate(vPosition01.x) * m_fVelocityOppositionMax;

                    if (vVelocity.x < -10)
                        vVelocity.x = -10;

                    fVelocityX = (vVelocity.x / m_fEnteringVelocityTop) * m_vScale.x;

                    // Only a positive step is scaled further by the position curve at the same
                    // depth.
                    if (fVelocityX > 0f)
                        fVelocityX *= m_oPositionIncrementMultiplierX.Evaluate(vPosition01.x);
                }
                else if (m_vFacingDirection.x > .5f)
                {
                    // Mirror of the -x case: depth is taken as 1 - x, the opposition pushes
                    // velocity toward +x, and the cap is +10.
                    vVelocity.x = vVelocity.x - m_vDepth01ToVelocityOpposition.Evaluate(1f - vPosition01.x) * -m_fVelocityOppositionMax;

                    if (vVelocity.x > 10)
                        vVelocity.x = 10;

                    fVelocityX = (vVelocity.x / m_fEnteringVelocityTop) * m_vScale.x;

                    if (fVelocityX > 0f)
                        fVelocityX *= m_oPositionIncrementMultiplierX.Evaluate(1f - vPosition01.x);
                }
                else if (m_vFacingDirection.z < -.5f)
                {
                    vVelocity.z = vVelocity.z - m_vDepth01ToVelocityOpposition.Evaluate(vPosition01.z) * m_fVelocityOppositionMax;

                    if (vVelocity.z < -10)
                        vVelocity.z = -10;

                    fVelocityZ = (vVelocity.z / m_fEnteringVelocityTop) * m_vScale.z;

                    if (fVelocityZ > 0f)
                        fVelocityZ *= m_oPositionIncrementMultiplierX.Evaluate(vPosition01.z);
                }
                else if (m_vFacingDirection.z > .5f)
                {
                    vVelocity.z = vVelocity.z - m_vDepth01ToVelocityOpposition.Evaluate(1f - vPosition01.z) * -m_fVelocityOppositionMax;

                    if (vVelocity.z > 10)
                        vVelocity.z = 10;

                    fVelocityZ = (vVelocity.z / m_fEnteringVelocityTop) * m_vScale.z;

                    if (fVelocityZ > 0f)
                        fVelocityZ *= m_oPositionIncrementMultiplierX.Evaluate(1f - vPosition01.z);
                }

                // * change the ball position
                vVelocity.y = vVelocity.y + (m_fInsideVelocityIncrementY * Time.deltaTime);

                // Extra acceleration of m_fInsideVelocityIncrementY per second was just added to y
                // velocity, and y now moves by that velocity times the frame time.
                float fVelocityY = vVelocity.y * Time.deltaTime;

                m_oBall.transform.position = m_oBall.transform.position + Vector3.right * fVelocityX + Vector3.forward * fVelocityZ + Vector3.up * fVelocityY;

                // Keeps the ball's centre at least its radius plus one frame time above y = 0.
                if (m_oBall.transform.position.y < m_oBall.m_fRadius + Time.deltaTime)
                {
                    m_oBall.transform.setPositionY(m_oBall.m_fRadius + Time.deltaTime);
                }

                m_oBall.m_v3Velocity = vVelocity;

                // The stored velocity and the already-moved position are both passed to resetHit.
                m_oBall.resetHit(m_oBall.transform.position, vVelocity);

                return true;
            }

            return false;
        }
    }
}
