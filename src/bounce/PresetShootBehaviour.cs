/*
 * Picks a recorded preset near the ball, mirrors it to the shooter's half and side of the court,
 * and nudges its first-bounce force until a prediction matches the requested outcome. PresetsList
 * must be assigned before CalculateShoot, since its backing field is not serialized. The ball is
 * released only once a preset point is found, and from then on the method returns true even if no
 * nudge matched. It does not launch the ball itself.
 */
using UnityEngine;

namespace bounce
{

[CreateAssetMenu(fileName = "PresetShootBehaviour", menuName = "ScriptableObjects/ShootBehaviour/PresetShootBehaviour", order = 1)]
public class PresetShootBehaviour : ShootBehaviour
{
    BallPresetsList m_oPresetsList;

    public BallPresetsList PresetsList
    {
        set => m_oPresetsList = value;
    }

    public override bool CalculateShoot(BallEntity oBall, bool bSucces, Vector3 v3Source)
    {
        PlayerEntity oPlayer = oBall.PlayerLastTouched;
        var nSide = oPlayer.transform.position.z > 0 ? 1 : -1;
        var nDirection = oPlayer.m_oMyTeam.m_bLeftOrRightSide ? 1 : -1;

            
        var v3BallPosition = oBall.transform.position;

        // When no preset matches, the ball stays held and false is returned so the caller can fall
        // back.
        if ( !m_oPresetsList.TryGetClosestPresetPoint(v3BallPosition, out var oPresetPoint, oPlayer.transform.position.z > 0, oPlayer.m_oMyTeam.m_bLeftOrRightSide) )
        {
            return false;
        }
            
        oBall.releaseBall();

        var oPresetValues = RandomUtils.getRandomElement( oPresetPoint.m_v3PresetsTargetsWithHitForces );
        // Example: a stored target (3, 3, -2), with the team flag false and the player at positive
        // z, gives factors (-1, 1, 1), so the target becomes (-3, 3, -2).
        var v3Target = Vector3.Scale(oPresetValues.m_v3Target, new Vector3(nDirection, 1, nSide));
        var v3PositionOnFirstHit = Vector3.Scale(oPresetValues.m_v3PositionOnFirstHit, new Vector3(nDirection, 1, nSide));
        var v3ForceOnFirstBounce = Vector3.Scale(oPresetValues.m_v3ForceOnFirstBounce, new Vector3(nDirection, 1, nSide));

        // Mirror values depending on where the user is located
        var oPresetValuesWithSide = new PresetPoint.PresetValues
        {
            m_v3Target = v3Target,
            m_v3PositionOnFirstHit = v3PositionOnFirstHit,
            m_v3ForceOnFirstBounce = v3ForceOnFirstBounce
        };
            
        oBall.IsPredictionPresetShoot = true;

        oBall.ShootPresetValues = oPresetValuesWithSide;

        bool bSucceeded = oBall.calculateShot(v3BallPosition, v3Target);

        if ( bSucceeded != bSucces )
        {
            for ( int i = 0; i < 5; i++ )
            {
                oBall.IsPredictionPresetShoot = true;

                // Each retry adds another random nudge of up to 0.05 to the already nudged force,
                // so the drift accumulates over the five retries.
                oPresetValuesWithSide.m_v3ForceOnFirstBounce += RandomUtils.insideUnitSphere() * 0.05f;
                oBall.ShootPresetValues = oPresetValuesWithSide;
                bSucceeded = oBall.calculateShot(v3BallPosition, v3Target);
                if ( bSucceeded == bSucces )
                {
                    break;
                }
            }
        }

        if ( bSucceeded )
            DebugManager.log( "Preset encontrado, la bola deberia entrar", eLogFlags.TALREFEN );
        
        oBall.m_bFailing = !bSucceeded;

        // Left set for the caller's real launch, carrying the last force that was tried.
        oBall.ShootPresetValues = oPresetValuesWithSide;
        oBall.IsRealShootAsPreset = true;

        return true;
    }

    public override void CalculateShootForPreset(BallEntity oBall, Vector3 v3Source)
    {
        
    }
}

}
