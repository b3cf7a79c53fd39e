/*
 * Advances the ball's physics once per fixed step.
 */
using UnityEngine;

namespace bounce
{

    public class UpdateBallStep : BallBehavior
    {
        public override void fixedUpdate()
        {
            base.fixedUpdate();

            // Records the ball's position at the first fixed step after m_bUpdateAfterFixedDone
            // was raised; the flag is cleared at the end of this method.
            if (GameUtils.ms_oBall.m_bUpdateAfterFixedDone)
                m_oBall.m_vFirstFixedAfterUpdatePosition = m_oBall.transform.position;

            //More iterations for more accuracy when the velocity is too high
            m_oBall.updateStep(Time.fixedDeltaTime, false, _iMaxBouncesLeft: 10);

            // A pass that has started rolling becomes a free ball.
            if (m_oBall.BallState == eBallState.Pass && m_oBall.isRolling())
                m_oBall.BallState = eBallState.Free;

            m_oBall.m_bUpdateAfterFixedDone = false;
        }
    }

}
