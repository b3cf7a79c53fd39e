/*
 * Forces a miss by aiming at a circle slightly wider than the hoop and keeping the first target
 * calculateShot reports as not going in. The ball is always launched, and the method always
 * returns false.
 */
using UnityEngine;

namespace bounce
{

[CreateAssetMenu(fileName = "GenericFailShootBehavior", menuName = "ScriptableObjects/ShootBehaviour/GenericFailShootBehavior", order = 1)]
public class GenericFailShootBehavior : ShootBehaviour
{

    public override bool CalculateShoot(BallEntity oBall, bool bSucces, Vector3 v3Source)
    {   
        DebugManager.log("<color=#000000> Generic Fail Shoot shoot</color>", eLogFlags.TALREFEN);

        oBall.m_bCleanShot = false;
        oBall.m_bFailing = true;
        
        PlayerEntity oShootingPlayer = oBall.PlayerLastTouched;
        Transform oHoopTransform = SceneSingleton<CourtManager>.Instance.getHoopTransform( !oShootingPlayer.m_oMyTeam.m_bLeftOrRightSide );
        Vector2 v2HoopPosition = oHoopTransform.position.toVector2xz();
        
        // We need to overshoot the hoop in 5 cm in order to avoid a bounce with the hoop
        float fHoopRadius = SceneSingleton<CourtManager>.Instance.getHoopRadius(oHoopTransform) + 0.05f;
        
        oBall.releaseBall();

        bool bResult = false;
        // The loop's goal is inverted: bResult is true when calculateShot fails. The loop
        // therefore stops at the first target that misses, trying up to five random points on the
        // circle whose radius is the hoop radius plus 0.05.
        for ( int i = 0; i < 5 && !bResult; i++ )
        {
            Vector3 v3RandomSquareInHoop = Utils.toVector3xz( Utils.randomPointInAnnulus( v2HoopPosition, fHoopRadius, fHoopRadius ) ) + Vector3.up * oHoopTransform.position.y;

            bResult = !oBall.calculateShot(v3Source, v3RandomSquareInHoop);
        }

        // If all five targets still go in, a point one unit further out is used, and its outcome
        // is not checked.
        if ( !bResult )
        {
            Debug.LogWarning("Forced fail position");
            var v3RandomSquareInHoop = Utils.toVector3xz( Utils.randomPointInAnnulus( v2HoopPosition, fHoopRadius + 1, fHoopRadius + 1 ) ) + Vector3.up * oHoopTransform.position.y;

            oBall.calculateShot(v3Source, v3RandomSquareInHoop);
        }

        oBall.executeShot(oShootingPlayer, false, false);

        return false;
    }

    public override void CalculateShootForPreset(BallEntity oBall, Vector3 v3Source)
    {
        
    }
}

}
