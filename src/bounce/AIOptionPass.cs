/*
 * Picks a pass receiver among the nearby players by a receiver score minus an averaged risk, and
 * on execution aims at that receiver and passes.
 */
using UnityEngine;

namespace bounce {
public class AIOptionPass : AIOption 
{
    protected override void calculateScoreAndRisk() 
    {
        // The nearby list is refreshed before it is read.
        m_oPlayer.m_oAIoptions.updateNearbyPlayerList();
        var aoPlayerCandidates = m_oPlayer.m_oAIoptions.m_aoNearest;
        float fBestResult = float.MinValue;
        for (int i = 0; i < aoPlayerCandidates.Length; i++) 
        {
            // No pass to yourself
            if (m_oPlayer == aoPlayerCandidates[i]) continue;
            
            float fAttackingDistance = GameUtils.getAttackingDistanceTo(m_oPlayer, aoPlayerCandidates[i].m_vPosXZ);
            float fAttackingDistanceScore = UnityUtils.evaluateTo100(m_oAttackingDistanceToScoreN, fAttackingDistance);

            float fDistanceToEnd = GameUtils.getToFieldEndDistance(aoPlayerCandidates[i]);
            float fDistanceToEndScore = UnityUtils.evaluateTo100(m_oReceiverDistanceEndToScoreN, fDistanceToEnd);

            // With the floor of 50, a receiver's score never drops below 50.
            float fReceiverScore = Mathf.Max(fAttackingDistanceScore, fDistanceToEndScore, 50);
            
            float fDistanceToOpponent = GameUtils.distanceToOpponentInTrajectory(m_oPlayer, aoPlayerCandidates[i].m_vPosXZ);
            float fTrajectoryRisk = UnityUtils.evaluateTo100(m_oTrajectoryDistanceToRiskN, fDistanceToOpponent);
            
            // Space risk uses the distance from the candidate to the nearest rival returned for
            // ControlledBy.Cpu.
            float fDistanceToNearestOpponent = Utils.distance(aoPlayerCandidates[i].m_oMyTeam.getRivalTeam().getNearestPlayerToPosition(aoPlayerCandidates[i].m_vPosXZ, ControlledBy.Cpu).m_vPosXZ,
            aoPlayerCandidates[i].m_vPosXZ);
            float fTeammateSpaceRisk = UnityUtils.evaluateTo100(m_oTeammateSpaceToRiskN, fDistanceToNearestOpponent);

            // e.g. trajectory risk 40 and space risk 20 average to 30; with a receiver score of 70
            // the result is 40.
            float fAverageRisk = (fTrajectoryRisk + fTeammateSpaceRisk) * 0.5f;
            float fResult = fReceiverScore - fAverageRisk;

            if (fResult > fBestResult) {
                fBestResult = fResult;
                m_oBestReceiver = aoPlayerCandidates[i];
                // Only the best candidate's score and risk are stored, for the option group's
                // comparison.
                m_fScoreResult = fReceiverScore;
                m_fRiskResult = fAverageRisk;
            }
        }
    }

    public AnimationCurve m_oAttackingDistanceToScoreN;
    public AnimationCurve m_oReceiverDistanceEndToScoreN;
    
    public AnimationCurve m_oTrajectoryDistanceToRiskN;
    public AnimationCurve m_oTeammateSpaceToRiskN;
    
    [HideInInspector] public PlayerEntity m_oBestReceiver;

    public override void update() 
    {
        // Needs m_oBestReceiver from a prior scoring pass; the debug lines stay visible for 3
        // seconds.
        Vector2 vHitDirection = m_oBestReceiver.m_vPosXZ - m_oPlayer.m_vPosXZ;
        m_oPlayer.m_vSavedHitDirection = Utils.toVector3xz(vHitDirection.normalized);
        m_oPlayer.m_vMoveVector.setManually(m_oPlayer.m_vSavedHitDirection.toVector2xz());
        
        m_oPlayer.toPass();
        
        Debug.DrawLine(m_oBestReceiver.transform.position, m_oBestReceiver.transform.position + Vector3.up * 5, Color.red, 3);
        Debug.DrawLine(m_oBestReceiver.transform.position, m_oPlayer.transform.position, Color.red, 3);
    }
}
}
