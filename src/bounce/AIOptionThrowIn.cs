/*
 * Uses the pass option's receiver scoring, but on execution only turns the player toward the
 * receiver, locks his facing to that direction, plays the pass events and switches back to moving
 * instead of passing.
 */
using UnityEngine;

namespace bounce {
public class AIOptionThrowIn : AIOptionPass
{
    public override void update() 
    {
        Vector2 vHitDirection = m_oBestReceiver.m_vPosXZ - m_oPlayer.m_vPosXZ;
            
        m_oPlayer.m_vSavedHitDirection = Utils.toVector3xz(vHitDirection.normalized);
        m_oPlayer.m_vMoveVector.setManually(m_oPlayer.m_vSavedHitDirection.toVector2xz());
        m_oPlayer.setFacingMovement(false);
        m_oPlayer.setWantedForward(m_oPlayer.m_vSavedHitDirection);

        m_oPlayer.playPassEvents();
        m_oPlayer.toMove(false);
        
        Debug.DrawLine(m_oBestReceiver.transform.position, m_oBestReceiver.transform.position + Vector3.up * 5, Color.red, 3);
        Debug.DrawLine(m_oBestReceiver.transform.position, m_oPlayer.transform.position, Color.red, 3);
    }
}
}
