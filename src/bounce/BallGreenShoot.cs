/*
 * Launches a guaranteed clean shot. The ball is released, flagged clean and not failing, aimed
 * from its current position at the centre of the hoop returned for the negated team-side flag of
 * the player who last touched it, and then executed. The requested outcome and the source argument
 * are ignored, the method always returns true, and the preset hook is empty.
 */
using UnityEngine;

namespace bounce
{

[CreateAssetMenu(fileName = "BallGreenShoot", menuName = "ScriptableObjects/ShootBehaviour/BallGreenShoot", order = 1)]
public class BallGreenShoot : ShootBehaviour
{
    public override bool CalculateShoot(BallEntity oBall, bool bSucces, Vector3 v3Source)
    {   
        DebugManager.log("<color=#00FF00> Green shoot</color>", eLogFlags.TALREFEN);
        oBall.releaseBall();
        oBall.m_bCleanShot = true;
        oBall.m_bFailing = false;
        Vector3 v3BallPosition = oBall.transform.position;

        PlayerEntity oShootingPlayer = oBall.PlayerLastTouched;
        
        Transform oHoopTransform      = SceneSingleton<CourtManager>.Instance.getHoopTransform( !oShootingPlayer.m_oMyTeam.m_bLeftOrRightSide );
        Vector3 v3RandomSquareInHoop = Utils.toVector3xz( oHoopTransform.position.toVector2xz() ) + Vector3.up * oHoopTransform.position.y;
        
        oBall.calculateShot(v3BallPosition, v3RandomSquareInHoop);

        oBall.executeShot(oShootingPlayer, false, false);

        return true;
    }

    public override void CalculateShootForPreset(BallEntity oBall, Vector3 v3Source)
    {
       
    }
}

}
