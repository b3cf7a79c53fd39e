/*
 * Builds a deliberate miss by aiming straight above or below the hoop centre, using the ball's
 * current position rather than the given source. The sign of the scaled shoot value picks the
 * side: 0.5 aims 2.0 above the hoop, while -0.3 aims 1.3 below and 0 aims 1 below. Five attempts,
 * each jittered within a unit sphere, stop at the first one calculateShot rejects. Only if all
 * five succeed is a final shot computed toward a fixed point 2.5 above or 2 below, and its result
 * is returned. No executeShot call is made here.
 */
using UnityEngine;

namespace bounce
{

[CreateAssetMenu(fileName = "DarkRedShootBehaviour", menuName = "ScriptableObjects/ShootBehaviour/DarkRedShootBehaviour", order = 1)]
public class DarkRedShootBehaviourBehaviour : ShootBehaviour
{
    public override bool CalculateShoot( BallEntity oBall, bool bSucces, Vector3 v3Source )
    {
        PlayerEntity oShootingPlayer = oBall.PlayerOwner;
        Transform oHoopTransform = SceneSingleton<CourtManager>.Instance.getHoopTransform(!oShootingPlayer.m_oMyTeam.m_bLeftOrRightSide);
        Vector3 v3BallPosition = oBall.transform.position;

        oBall.releaseBall();
        oBall.m_bCleanShot = false;
        oBall.m_bFailing = true;

        Vector2 v2HoopPosition = oHoopTransform.position.toVector2xz();
        
        float fShootValue = m_fShootValue * 0.01f;

        Vector3 v3RandomSquareInHoop = Utils.toVector3xz(v2HoopPosition) + Vector3.up * (oHoopTransform.position.y);

        Vector3 v3FailTargetShoot = fShootValue > 0 ? v3RandomSquareInHoop + Vector3.up * (1.5f + fShootValue) : v3RandomSquareInHoop + Vector3.down + Vector3.down * (fShootValue * -1);

        bool bResult = false;
        for ( int i = 0; i < 5; i++ )
        {
            Vector3 v3NewTarget = v3FailTargetShoot + Random.insideUnitSphere;
            bResult = oBall.calculateShot(v3BallPosition, v3NewTarget);
            if ( !bResult ) break;
        }
        
        if ( bResult )
            bResult = oBall.calculateShot(v3BallPosition, fShootValue > 0 ? v3RandomSquareInHoop + Vector3.up * (2.5f) : v3RandomSquareInHoop + Vector3.down + Vector3.down);

        return bResult;
    }

    public override void CalculateShootForPreset(BallEntity oBall, Vector3 v3Source)
    {
        
    }
}

}
