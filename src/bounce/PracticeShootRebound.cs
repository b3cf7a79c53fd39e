/*
 * Replays one fixed preset configured on the asset. The ball is released, marked failing and
 * flagged as a real preset shoot, aimed from its current position at the stored target, and
 * executed in preset mode. The requested outcome is ignored, and the method always returns false.
 */
using UnityEngine;

namespace bounce
{

[CreateAssetMenu(fileName = "PracticeShootRebound", menuName = "ScriptableObjects/ShootBehaviour/PracticeShootRebound", order = 1)]
public class PracticeShootRebound : ShootBehaviour
{
    [SerializeField]
    PresetPoint.PresetValues m_oPreset;

    public override bool CalculateShoot(BallEntity oBall, bool bSucces, Vector3 v3Source)
    {
        PlayerEntity oPlayer = oBall.PlayerLastTouched;

        oBall.releaseBall();
        
        oBall.m_bCleanShot = false;
        oBall.m_bFailing = true;
        oBall.ShootPresetValues = m_oPreset;
        oBall.IsRealShootAsPreset = true;

        oBall.calculateShot(oBall.transform.position, m_oPreset.m_v3Target);

        oBall.executeShot(oPlayer, true, false);


        return false;
    }

    public override void CalculateShootForPreset(BallEntity oBall, Vector3 v3Source)
    {
        
    }
}

}
