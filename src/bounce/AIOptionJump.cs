/*
 * Jumps for the ball once the option timer reaches the time of the ball's highest predicted point,
 * shifted by a random delay drawn in activate, -0.2 to 0.2 s by default.
 */
using UnityEngine;

namespace bounce {
public class AIOptionJump : AIOption {

    [SerializeField] private Vector2 m_vMinMaxDelay = new Vector2(-0.2f, 0.2f);

    private float m_fTimeToExecute;

    public override void activate() 
    {
        base.activate();
        m_fTimeToExecute = GameUtils.ms_oBall.getHighestPredictionPoint().m_fTime + RandomUtils.range(m_vMinMaxDelay);
    }

    public override void update() 
    {
        base.update();
        if (m_fOptionTimer >= m_fTimeToExecute) 
        {
            m_oPlayer.toJumpBall();
        }
    }
}
}
