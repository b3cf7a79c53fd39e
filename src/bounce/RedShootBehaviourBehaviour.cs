/*
 * Chooses and runs a shot by sampling random targets: on the opponents' backboard when the shoot
 * value is positive, otherwise just outside their hoop. CalculateShoot tries up to five sampled
 * targets to find a trajectory whose validity matches the wanted outcome. If a wanted make is
 * still unmatched, it hands the shot to a PresetShootBehaviour fed the list for that branch, then
 * executes the shot. CalculateShootForPreset instead simulates one shot from a three-point
 * position and, when the ball logged enough hits, records its target, first-bounce velocity and
 * first-hit position into a presets list. m_oSettings.PresetShootFound carries the simulation
 * result between the two preset methods.
 */
using UnityEngine;
using System.Linq;

namespace bounce
{
    [CreateAssetMenu(fileName = "RedShootBehaviour", menuName = "ScriptableObjects/ShootBehaviour/RedShootBehaviour", order = 1)]
    public class RedShootBehaviourBehaviour : ShootBehaviour
    {
        [SerializeField]
        private PresetShootBehaviour m_oPresetShootBehaviour;

        [SerializeField]
        private BallPresetsList m_oBallPresetsList;

        [SerializeField]
        private BallPresetsList m_oBallHoopPresetsList;

        public override bool CalculateShoot(BallEntity oBall, bool bSucces, Vector3 v3Source)
        {
            PlayerEntity oPlayerShooting = oBall.PlayerLastTouched;
            var hoop = CourtManager.Instance.getHoopTransform(!oPlayerShooting.m_oMyTeam.m_bLeftOrRightSide);
            var shotSource = v3Source;
            bool shootValid = false;
            oBall.releaseBall();
            oBall.m_bCleanShot = false;
            bool shootWithPreset = false;

            // Scales the stored value in place by 0.01, e.g. 50 becomes 0.5; the sign, which picks
            // the branch below and the fallback list, is kept, and the scaled value stays in the
            // property.
            m_fShootValue *= 0.01f;

            DebugManager.log($"<color=#FF0000> Red shoot</color>", eLogFlags.DIEGO);

            if(m_fShootValue > 0)
            {
                // Stops at the first attempt whose validity equals bSucces, so a requested miss
                // looks for an invalid trajectory; after five mismatches shootValid keeps the last
                // attempt's result.
                for (int i = 0; i < 5; ++i)
                {
                    shootValid = oBall.calculateShot(shotSource, GetRandomBoardPosition(oPlayerShooting));
                    if (shootValid == bSucces)
                    {
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < 5; ++i)
                {
                    var hoopTarget = GetRandomExternalHoopPosition(hoop);
                    shootValid = oBall.calculateShot(shotSource, hoopTarget);
                    Debug.DrawLine(hoopTarget, hoopTarget + Vector3.up, Color.red, 5);
                    if (shootValid == bSucces)
                    {
                        break;
                    }
                }
            }

            oBall.m_bFailing = !shootValid;

            // Only a wanted make that no sampled target could produce falls back to presets; an
            // unmatched miss is executed with whatever the last attempt computed.
            if (!shootValid && bSucces)
            {
                DebugManager.log("Tiro debia ser entrar pero en las 5 iteraciones no se ha podido encontrar una trayetoria correcta intentando preset", eLogFlags.DIEGO);
                m_oPresetShootBehaviour.PresetsList = m_fShootValue > 0 ? m_oBallPresetsList : m_oBallHoopPresetsList;
                shootWithPreset = m_oPresetShootBehaviour.CalculateShoot(oBall, bSucces, v3Source);
            }

            DebugManager.log($"Hits in board {oBall.m_iHitsOnBoard} , and hits on hoop {oBall.m_iHitsOnHoop}", eLogFlags.DIEGO);
            SetCorrectAnimation(oBall);
            oBall.executeShot(oBall.PlayerLastTouched, shootWithPreset, !shootWithPreset);
            return shootValid;
        }

        private void SetCorrectAnimation(BallEntity oBall)
        {
            if(oBall.m_iHitsOnHoop == 0)
            {
                oBall.Animation = "netblender01";
            }
        }

        private Vector3 GetRandomExternalHoopPosition(Transform oHoopTransform)
        {
            var fRadiusHoop = CourtManager.Instance.getHoopRadius(oHoopTransform);

            // The angle spans a half turn from π/2 to 3π/2, where cosine is never positive, so the
            // target always lies on one fixed half of the rim's surroundings.
            float fAngle = UnityEngine.Random.Range(0, Mathf.PI) + Mathf.PI*0.5f;
            // Keeps the target outside the rim: with radius 0.23, the distance falls between 0.23
            // and about 0.40.
            float fDistance = UnityEngine.Random.Range(fRadiusHoop, fRadiusHoop*1.75f);

            Vector2 v2PosOrigin= oHoopTransform.position.toVector2xz();
            Vector2 v2Pos = new Vector2(v2PosOrigin.x + fDistance * Mathf.Cos(fAngle), v2PosOrigin.y + fDistance * Mathf.Sin(fAngle));

            // Lifts the target to 1.15 times the hoop's height, e.g. 3.05 becomes about 3.51.
            return v2Pos.toVector3xz() + Vector3.up * (oHoopTransform.position.y * 1.15f);
        }

        private Vector3 GetRandomBoardPosition(PlayerEntity oPlayer)
        {
            var v3Min = CourtManager.Instance.getBoardCollider(!oPlayer.m_oMyTeam.m_bLeftOrRightSide).bounds.min;
            var v3Max = CourtManager.Instance.getBoardCollider(!oPlayer.m_oMyTeam.m_bLeftOrRightSide).bounds.max;

            // Scales the first coordinate by 0.99 toward zero and takes the height from mid-board
            // to 2% above the top (bounds y 2.9 to 4 give 3.45 to 4.08). The z range is half of
            // each z bound.
            var v3Position = new Vector3(UnityEngine.Random.Range(v3Min.x, v3Max.x) * 0.99f, UnityEngine.Random.Range((v3Max.y+v3Min.y)/2, v3Max.y * 1.02f), UnityEngine.Random.Range(v3Min.z * 0.5f, v3Max.z * 0.5f));

            Debug.DrawLine(v3Position, v3Position + Vector3.right * -1, Color.red, 5);
            return v3Position;
        }

        private Vector3 GetRandomTopBoardPosition(PlayerEntity oPlayer)
        {
            var v3Min = CourtManager.Instance.getBoardCollider(!oPlayer.m_oMyTeam.m_bLeftOrRightSide).bounds.min;
            var v3Max = CourtManager.Instance.getBoardCollider(!oPlayer.m_oMyTeam.m_bLeftOrRightSide).bounds.max;

            // Samples the top edge of the same board; only the preset simulation uses it.
            var v3Position = new Vector3(UnityEngine.Random.Range(v3Min.x, v3Max.x), v3Max.y, UnityEngine.Random.Range(v3Min.z, v3Max.z));

            return v3Position;
        }

        public override void CalculateShootForPreset(BallEntity oBall, Vector3 v3Source)
        {
            // Random.Range with floats includes both ends, so the value is always between -1 and 0
            // and never positive: preset runs therefore always target the hoop surroundings and
            // store into the hoop presets list.
            m_fShootValue = UnityEngine.Random.Range(-1f, 0f);

            var posBall = oBall.transform.position;
            PlayerEntity oPlayerShooting = oBall.PlayerLastTouched;

            // Only positions that count as three-pointers against the opponents' side are
            // simulated; others return with the new shoot value already set.
            if (!CourtManager.Instance.is3Points(posBall, oPlayerShooting.m_oStats.m_fPlayerRadius, !oPlayerShooting.m_oMyTeam.m_bLeftOrRightSide, false))
            {
                return;
            }

            oBall.IsEvaulatingShootForPreset = true;
            SimulateShootForPreset(oBall, v3Source);

            if (m_oSettings.PresetShootFound && oBall.m_iHitsOnBoard >= m_oSettings.BoardHitsForPresets && oBall.m_iHitsOnHoop >= m_oSettings.HoopHitsForPresets)
            {
                DebugManager.log("Preset found", eLogFlags.DIEGO);
                var presetsListToSeach = m_fShootValue > 0 ? m_oBallPresetsList.PresetsList : m_oBallHoopPresetsList.PresetsList;
                // Unity's Vector3 equality tolerates tiny differences, so nearly identical sources
                // share one entry.
                var presetPoint = presetsListToSeach.FirstOrDefault((PresetPoint preset) => { return preset.m_v3Source == v3Source; });

                if (presetPoint == null)
                {
                    presetPoint = new PresetPoint();
                    presetPoint.m_v3Source = v3Source;
                    presetPoint.m_v3PresetsTargetsWithHitForces.Add(
                        new PresetPoint.PresetValues()
                        {
                            m_v3Target = oBall.TargetShoot,
                            m_v3ForceOnFirstBounce = oBall.VelocityOnFirstBounce,
                            m_v3PositionOnFirstHit = oBall.FirstPositionOnHit
                        }
                    );
                    presetsListToSeach.Add(presetPoint);
                }
                else
                {
                    presetPoint.m_v3PresetsTargetsWithHitForces.Add(
                        new PresetPoint.PresetValues()
                        {
                            m_v3Target = oBall.TargetShoot,
                            m_v3ForceOnFirstBounce = oBall.VelocityOnFirstBounce,
                            m_v3PositionOnFirstHit = oBall.FirstPositionOnHit
                        }
                    );
                }

                // Cleared so the next call needs a new successful simulation before it records
                // again.
                m_oSettings.PresetShootFound = false;
            }
        }

        private void SimulateShootForPreset(BallEntity oBall, Vector3 v3Source)
        {
            PlayerEntity oPlayerShooting = oBall.PlayerLastTouched;
            var shotSource = v3Source;
            oBall.releaseBall();
            oBall.m_bCleanShot = false;
            oBall.m_bFailing = true;
            var hoop = CourtManager.Instance.getHoopTransform(!oPlayerShooting.m_oMyTeam.m_bLeftOrRightSide).transform;


            var shootValid = oBall.calculateShot(shotSource, m_fShootValue > 0 ? GetRandomTopBoardPosition(oPlayerShooting) : GetRandomExternalHoopPosition(hoop));

            if (shootValid)
            {
                m_oSettings.PresetShootFound = true;
            }
        }



    }
}
