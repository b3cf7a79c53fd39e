/*
 * Aims a near-hoop shot at a jittered point on a circle around the hoop and falls back to stored
 * presets when that aim cannot produce the requested outcome. CalculateShoot tries up to five
 * aimed targets and compares the result with the requested success flag. On a mismatch it hands
 * the ball to the serialized PresetShootBehaviour, first giving it this asset's preset list.
 * CalculateShootForPreset fires one random simulated shot and, when it succeeds with enough board
 * and hoop hits, appends the ball's target and first-bounce data to that list, keyed by source
 * position.
 */
using System.Linq;
using UnityEngine;

namespace bounce
{

[CreateAssetMenu(fileName = "BallYellowShootBehaviour", menuName = "ScriptableObjects/ShootBehaviour/BallYellowShootBehaviour", order = 1)]
public class BallYellowShootBehaviour : ShootBehaviour
{
    /// <summary>
    /// Tunable jitter ranges. Each pair is passed to Random.Range as its two bounds, so 0.2 and
    /// -0.3 give a radius offset anywhere between -0.3 and 0.2.
    /// </summary>
    [System.Serializable]
    class YellowShootSettings
    {
        [SerializeField, Range(0f, 0.5f)]
        float m_fAddedHoopRadius;

        [SerializeField, Range(0f, -0.4f)]
        float m_fAngleVariationMax;

        [SerializeField, Range(0f, 0.4f)]
        float m_fAngleVariationMin;

        [SerializeField, Range(0f, -0.5f)]
        float m_fSubtractedHoopRadius;

        /// <summary>
        /// Raises the aim point above the hoop's own height by this amount.
        /// </summary>
        [SerializeField, Range(0f, 0.2f)]
        float m_fAddedHoopHeight;

        [SerializeField]
        int m_iShootsDone;


        public float AddedHoopRadius => m_fAddedHoopRadius;
        public float SubtractedHoopRadius => m_fSubtractedHoopRadius;
        public float AddedHoopHeight => m_fAddedHoopHeight;
        public float AngleVariationMin => m_fAngleVariationMin;
        public float AngleVariationMax => m_fAngleVariationMax;
    }

    [SerializeField]
    YellowShootSettings m_oYellowShootSettings;

    /// <summary>
    /// Fallback for when the aimed attempt disagrees with the requested outcome. Its list is
    /// assigned just before each call because PresetShootBehaviour keeps the list in an
    /// unserialized field.
    /// </summary>
    [SerializeField]
    PresetShootBehaviour m_oPresetShootBehaviour;

    /// <summary>
    /// Shared store that CalculateShootForPreset appends to and the preset fallback reads from.
    /// </summary>
    [SerializeField]
    BallPresetsList m_oBallPresetsList;



    public override bool CalculateShoot(BallEntity oBall, bool bSucces, Vector3 v3Source)
    {
        DebugManager.log( bSucces.ToString(), eLogFlags.TALREFEN );
        
        PlayerEntity oPlayer = oBall.PlayerLastTouched;

        oBall.releaseBall();
        oBall.m_bCleanShot = false;
        bool bPresetShoot = false;
        // Five attempts. bSucceeded reports whether calculateShot accepted one of the targets, and
        // it is then compared with the requested outcome.
        bool bSucceeded = ShootToHoopPositionByShootValue(oBall, oPlayer, v3Source, 5, bSucces);
        oBall.m_bFailing = !bSucceeded;
        // The preset fallback runs in exactly two cases: aiming failed when a make was requested,
        // or aiming succeeded when a miss was requested. Failed aiming with a requested miss keeps
        // the failing flag and launches without a preset.
        if ( !bSucceeded )
        {
            if ( bSucces )
            {
                m_oPresetShootBehaviour.PresetsList = m_oBallPresetsList;
                bPresetShoot = m_oPresetShootBehaviour.CalculateShoot(oBall, bSucces, v3Source);
            }
        }

        else if ( !bSucces )
        {
            m_oPresetShootBehaviour.PresetsList = m_oBallPresetsList;
            bPresetShoot = m_oPresetShootBehaviour.CalculateShoot(oBall, bSucces, v3Source);
        }

        // The last two flags are always opposites, so a launch is either a preset launch or a
        // plain one. The return value reflects only the aimed attempt, not the preset's result.
        oBall.executeShot(oPlayer, bPresetShoot, !bPresetShoot);
        return bSucceeded;
    }

    public override void CalculateShootForPreset(BallEntity oBall, Vector3 v3Source)
    {
        // A value in [-1, 1] is at most 0.01 after the 0.01 scaling, so before jitter the recorded
        // shots keep their angle within 0.9 degrees of zero (a lerp toward 90 by 0.01).
        m_fShootValue = Random.Range(-1f, 1f);
        oBall.IsEvaulatingShootForPreset = true;
        SimulateShootForPreset(oBall, v3Source);
        
        // The hit counters are read from the ball after the simulated launch. A shot is stored
        // only when the simulation succeeded and both minimum-hit thresholds from the base
        // settings were met.
        if ( m_oSettings.PresetShootFound && oBall.m_iHitsOnBoard >= m_oSettings.BoardHitsForPresets && oBall.m_iHitsOnHoop >= m_oSettings.HoopHitsForPresets )
        {
            DebugManager.log( "Preset found", eLogFlags.TALREFEN );
            // Entries are grouped by source position using Unity's Vector3 equality, which
            // tolerates tiny differences, so sources that close together share one PresetPoint.
            PresetPoint oPreset = m_oBallPresetsList.PresetsList.FirstOrDefault( preset => preset.m_v3Source == v3Source );

            if ( oPreset == null )
            {
                oPreset = new PresetPoint{ m_v3Source = v3Source };
                oPreset.m_v3PresetsTargetsWithHitForces.Add( new PresetPoint.PresetValues{m_v3Target = oBall.TargetShoot, 
                                                                                                     m_v3ForceOnFirstBounce = oBall.VelocityOnFirstBounce,
                                                                                                     m_v3PositionOnFirstHit = oBall.FirstPositionOnHit} );
                m_oBallPresetsList.PresetsList.Add( oPreset );
            }

            else
            {
                oPreset.m_v3PresetsTargetsWithHitForces.Add( new PresetPoint.PresetValues{m_v3Target = oBall.TargetShoot, 
                                                                                          m_v3ForceOnFirstBounce = oBall.VelocityOnFirstBounce,
                                                                                          m_v3PositionOnFirstHit = oBall.FirstPositionOnHit} );
            }

            m_oSettings.PresetShootFound = false;
        }
    }


    void SimulateShootForPreset(BallEntity oBall, Vector3 v3Source)
    {
        PlayerEntity oPlayer = oBall.PlayerLastTouched;

        oBall.releaseBall();
        oBall.m_bCleanShot = false;
        // The ball is marked failing before the attempt. The single loop asks for a make, and only
        // a successful calculation raises PresetShootFound, which this method never lowers.
        oBall.m_bFailing = true;

        if ( ShootToHoopPositionByShootValue(oBall, oPlayer, v3Source, 1, true) )
            m_oSettings.PresetShootFound = true;
    }

    /// <summary>
    /// Builds each target as an offset from the hoop centre, rotated toward the shooter. Returns
    /// whether the last calculateShot of at most iLoops attempts succeeded.
    /// </summary>
    bool ShootToHoopPositionByShootValue(BallEntity oBall, PlayerEntity oPlayer, Vector3 v3Source, int iLoops, bool bSuccess)
    {
        Transform oHoopTransform = SceneSingleton<CourtManager>.Instance.getHoopTransform( !oPlayer.m_oMyTeam.m_bLeftOrRightSide );
        float fRadius = SceneSingleton<CourtManager>.Instance.getHoopRadius(oHoopTransform) + Random.Range(m_oYellowShootSettings.AddedHoopRadius, m_oYellowShootSettings.SubtractedHoopRadius);
        Vector2 vecCenter = oHoopTransform.position.toVector2xz();

        // Scales the shoot value by 0.01; e.g. 50 becomes 0.5.
        float fShootValue = m_fShootValue * 0.01f;
        
        // Example: a scaled value of -0.5 lerps from 0 toward -90 by 0.5, giving -45 degrees,
        // about -0.785 radians. The sign of the shoot value picks the side of the circle.
        float fAngleRad = Mathf.Lerp(0, fShootValue < 0f ? -90f : 90f, Mathf.Abs(fShootValue)) * Mathf.Deg2Rad;
        // Randomly mirrors the z component of the offset, so the same angle can land in front of
        // or behind the hoop centre.
        float nSingBitch = Random.Range(0, 2) == 1 ? 1 : -1;

        // Unsigned angle, 0 to 180 degrees, between the hoop-to-source direction and the negative
        // x axis. It becomes the yaw applied to the offset.
        float fNormalAngle = Vector2.Angle(v3Source.toVector2xz() - vecCenter, Vector3.right.toVector2xz() * -1);
        bool bResult = false;
        // Every loop adds more angle and radius jitter; the shot succeeds as soon as one
        // iteration's calculateShot succeeds, stopping at the first success.
        for ( int i = 0; i < iLoops; i++ )
        {
            fAngleRad += Random.Range(m_oYellowShootSettings.AngleVariationMin, m_oYellowShootSettings.AngleVariationMax);
            fRadius += Random.Range(m_oYellowShootSettings.AddedHoopRadius, m_oYellowShootSettings.SubtractedHoopRadius);
            // Subtracting the hoop position leaves a local offset. Its x and z are fRadius times
            // the sine and cosine of the angle, and its y is just AddedHoopHeight.
            Vector3 v3Final = Utils.toVector3xz(new Vector2(vecCenter.x + fRadius * Mathf.Sin(fAngleRad),  vecCenter.y + fRadius * Mathf.Cos(fAngleRad) * nSingBitch)) + Vector3.up * (oHoopTransform.position.y + m_oYellowShootSettings.AddedHoopHeight) - oHoopTransform.position;

            // This sign flip sits inside the loop, so with a negative source z the yaw alternates
            // sign from one attempt to the next.
            if ( v3Source.z < 0 ) fNormalAngle *= -1;
            Vector3 v3Rotated = Quaternion.Euler(0, fNormalAngle, 0) * v3Final;
            Vector3 targetPosition = oHoopTransform.position + v3Rotated;
            // Shows each candidate target in the scene view for five seconds.
            Debug.DrawLine( targetPosition, targetPosition + Vector3.up * 2, Color.yellow, 5 );
            bResult = oBall.calculateShot(v3Source, targetPosition);
            if ( bResult )
                break;
        }

        return bResult;
    }
}

}
