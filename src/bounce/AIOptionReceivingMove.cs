/*
 * Always scores 75 with zero risk, and when run sets a zero move vector so the player stops.
 */
using UnityEngine;

namespace bounce {
public class AIOptionReceivingMove : AIOption
{
    protected override void calculateScoreAndRisk()
    {
        m_fScoreResult = 75;
        m_fRiskResult = 0;
    }

    public override void update()
    {
        Vector2 vDirection = Vector2.zero;

        m_oPlayer.m_vMoveVector.setManually(vDirection);
    }
}
}
