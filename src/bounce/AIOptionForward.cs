/*
 * Scores running with the ball in one of several evenly spaced directions around the player,
 * starting from the direction to the court end, and stores the best one for update to apply to the
 * move vector. Each direction is rated by its angle to the rival hoop and by the distance to the
 * nearest rival found in check circles along it. Directions whose far check point leaves the court
 * are skipped. Risk comes from the nearest rival in the facing direction, weighted by how much he
 * lies along the chosen direction.
 */
using System;
using UnityEngine;

namespace bounce {
public class AIOptionForward : AIOption 
{
    [Header("Check Directions")]
    public int m_iCheckDirectionTries = 8;
    public float[] m_afCircleDistances;
    public float[] m_afCircleRadius;
    public Vector2 m_fMaxDistancesToGoal = new Vector2(1, 2);
    public int m_fRandomDirectionAngle = 15;
    /// <summary>
    /// Distance to the rival goal inside which this option gives up; redrawn in activate.
    /// </summary>
    private float fRandomMaxDistance = 1.5f;

    [Header("Scores and Risks")] 
    public AnimationCurve m_oRivalDistanceToScoreN;
    public AnimationCurve m_oGoalAngleToScoreN;
    public AnimationCurve m_oRivalDistanceToRiskN;

    private Vector2 m_vBestDirection;

    public override void activate() 
    {
        base.activate();
        m_oPlayer.m_bAISprint = false;
        // e.g. with (1, 2) the cut-off lands somewhere between 1 and 2 m from goal for this
        // activation.
        fRandomMaxDistance = RandomUtils.range(m_fMaxDistancesToGoal.x, m_fMaxDistancesToGoal.y);
    }

    protected override void calculateScoreAndRisk() 
    {
        float fBestScore = float.MinValue;
        // Best direction is to the court end
        Vector2 vBestDirection = GameUtils.getToCourtEndDirection(m_oPlayer);
        Vector2 vHoopDirection = GameUtils.getRivalHoopDirection(m_oPlayer);
        Vector2 vToHoopDirection = GameUtils.getRivalGoalPosition(m_oPlayer) - GameUtils.posXZ(m_oPlayer);
        // Near the goal: zero score and 1000 risk, so the option loses any score-minus-risk
        // comparison.
        if (vToHoopDirection.magnitude < fRandomMaxDistance) 
        {
            m_fScoreResult = 0;
            m_fRiskResult = 1000;
            return;
        }

        Vector2 vCurrentDirection = vBestDirection;
        Vector2 vFinalDirection = vCurrentDirection;
        // With 8 tries the step is 45 degrees, covering a full circle.
        float fRotationStep = 360f / m_iCheckDirectionTries;
        
        for (int i = 0; i < m_iCheckDirectionTries; i++) 
        {
            vCurrentDirection = Utils.rotateClockwise(vBestDirection, i * fRotationStep);
            // Only the farthest circle distance is checked, so m_afCircleDistances must not be
            // empty; the point is lifted 0.1 up for the court test.
            Vector3 vCheckPoint = (GameUtils.posXZ(m_oPlayer) + vCurrentDirection * m_afCircleDistances[m_afCircleDistances.Length - 1]).toVector3xz() + Vector3.up * 0.1f;

            // Cannot make a part of the move outside the boundaries
            if (!SceneSingleton<CourtManager>.Instance.isInsideCourt(vCheckPoint))
            {
                continue;
            }
            
            float fGoalAngle = Utils.unsignedAngle(vHoopDirection, vCurrentDirection);
            float fForwardScore = UnityUtils.evaluateTo100(m_oGoalAngleToScoreN, fGoalAngle);

            // Distance to rival
            float fDistanceRivalScore = 100;
            PlayerEntity oNearestRival = GameUtils.nearestRivalCircles(m_oPlayer, vCurrentDirection, m_afCircleRadius, m_afCircleDistances);
            
            // With no rival in the circles, the distance score stays at its maximum of 100.
            if (oNearestRival) 
            {
                float fDistanceToRival = GameUtils.distanceXZ(oNearestRival, GameUtils.posXZ(m_oPlayer));
                fDistanceRivalScore = UnityUtils.evaluateTo100(m_oRivalDistanceToScoreN, fDistanceToRival);
            }
    
            float fFinalScore = (fForwardScore + fDistanceRivalScore) * 0.5f;
            if (fFinalScore > fBestScore) {
                fBestScore = fFinalScore;
                vFinalDirection = vCurrentDirection;
            }
        }

        // m_fRandomDirectionAngle is an int, so the int Range overload with its exclusive upper
        // bound gives a whole offset from -15 to 15 degrees. If no direction stayed in court, this
        // jitters the court-end direction and the score stays float.MinValue.
        vFinalDirection = Utils.rotateClockwise(vFinalDirection, UnityEngine.Random.Range(-m_fRandomDirectionAngle, m_fRandomDirectionAngle + 1));
        m_vBestDirection = vFinalDirection;

        m_fScoreResult = fBestScore;

        float fRiskResult = 0;
        {
            float fRiskFinalResult = 0;
            PlayerEntity oNearestRival = GameUtils.nearestRivalCircles(m_oPlayer, m_oPlayer.m_vFacingDirection, m_afCircleRadius, m_afCircleDistances);
            float fDistanceRivalRisk = 0;
            if (oNearestRival != null) 
            {
                float fNearestRivalDistance = GameUtils.distanceXZ(oNearestRival, GameUtils.posXZ(m_oPlayer));
                fDistanceRivalRisk = UnityUtils.evaluateTo100(m_oRivalDistanceToRiskN, fNearestRivalDistance);
                
                Vector2 vToNearestRivalDirection = (GameUtils.posXZ(oNearestRival) - GameUtils.posXZ(m_oPlayer)).normalized;
                // Plain dot product: a rival straight along the chosen direction keeps the full
                // risk, one at 90 degrees gives zero, and one behind makes it negative.
                float fInverseDot = vFinalDirection.x * vToNearestRivalDirection.x + vFinalDirection.y * vToNearestRivalDirection.y;

                fDistanceRivalRisk = fDistanceRivalRisk * fInverseDot;
            }

            fRiskFinalResult = fDistanceRivalRisk;
            fRiskResult = fRiskFinalResult;
        }

        m_fRiskResult = fRiskResult;

        var fSprintProbability = m_oPlayer.DifficultyStats.m_fSprintWithBallProbability;
    }
    
    public override void update() 
    {
        // Uses the direction stored by the last calculateScoreAndRisk, so scoring must run before
        // update.
        Vector2 vBestFinalDirection = m_vBestDirection.normalized;
        m_oPlayer.m_vMoveVector.setManually(vBestFinalDirection);
        debugDraw();
    }
    
    
    private void debugDraw() 
    {
    }
}
}
