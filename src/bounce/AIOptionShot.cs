/*
 * Scores a shot by distance to the rival goal, forces a shot when possession time runs low, and on
 * execution aims at the goal and shoots with a random charge.
 */
using UnityEngine;

namespace bounce {
public class AIOptionShot : AIOption 
{
    public float m_fLongDistance = 30;
    public float m_fLongDistanceScoreAdd = -30;

    public AnimationCurve m_oDistanceToGoalToScoreN;
    public AnimationCurve m_oAngleToGoalToScoreN;
    
    protected override void calculateScoreAndRisk() 
    {
        Vector2 vGoalDirection = GameUtils.getRivalGoalPosition(m_oPlayer) - m_oPlayer.m_vPosXZ;
        // This score comes from the distance to the goal.
        float fFacingScore = UnityUtils.evaluateTo100(m_oDistanceToGoalToScoreN, vGoalDirection.magnitude);
      
        /*
         * Possession ends In 2 seconds, you must score
         */
        if (StateMachineSingleton<GameplayManager>.Instance.m_oMatchState.getPossessionTimeLeft() < 2)
        {
            Debug.Log("Possession end shot!");
            // Under 2 s left, a score of 100000 and a risk of -10000 outweigh any other option.
            m_fScoreResult = 100000;
            m_fRiskResult = -10000;
            return;
        }
        
        /*
         * Distance is too high, shot needs higher chargebar
         */
        if (vGoalDirection.magnitude > 14)
        {
            // Beyond 14 m, the fixed 50/20 pair applies, as it does below when the curve score is
            // 50 or less.
            m_fScoreResult = 50;
            m_fRiskResult = 20;
            return;
        }
        
        if (fFacingScore > 50) 
        {
            m_fScoreResult = fFacingScore;
            // Risk is drawn from -25 to 25, so a score of 70 nets between 45 and 95.
            m_fRiskResult = RandomUtils.range(-25f, 25f);
            return;
        }
        
        m_fScoreResult = 50;
        m_fRiskResult = 20;


    }

    public override void update() 
    {
        m_oPlayer.m_vSavedHitDirection = Utils.toVector3xz((GameUtils.getRivalGoalPosition(m_oPlayer) - m_oPlayer.m_vPosXZ).normalized);
        m_oPlayer.m_vMoveVector.setManually(m_oPlayer.m_vSavedHitDirection.toVector2xz());
        float fRandomChargeBar = calculateChargeBarPercentage();
        m_oPlayer.toShoot(fRandomChargeBar);
    }

    private float calculateChargeBarPercentage() 
    {
        // Charge is uniform between 0 and 1.
        return RandomUtils.range(0f, 1f);
    }
}
}
