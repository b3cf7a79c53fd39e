/*
 * Holds one player's tuning values for movement, stealing, passing and contact, and returns them
 * scaled by the scene's GameCommon speed factor. getSpeed chooses among eight max speeds by ball,
 * sprint and contact state. The accessor properties scale acceleration, deceleration, rotation and
 * pass speeds the same way. Awake derives the contact radius, so m_fContactRadius and
 * m_fContactRadiusSqr read 0 before it runs.
 */
using UnityEngine;
using Sirenix.OdinInspector;

using System;
using System.Collections.Generic;

namespace bounce {
    public class PlayerStats : MonoBehaviour {
        public const float GLOBAL_PLAYABLE_HEIGHT = 2.5f;

        [SerializeField]
        [Unit(Units.MetersPerSecond)] private float m_fMaxSpeed = 5.75f;        
        [SerializeField]
        [Unit(Units.MetersPerSecond)] private float m_fMaxSpeedSprint = 7.5f;
        [SerializeField]
        [Unit(Units.MetersPerSecond)] private float m_fMaxSpeedBall = 4.5f;     // (MUST BE <= m_fMaxSpeed - 1)
        [SerializeField]
        [Unit(Units.MetersPerSecond)] private float m_fMaxSpeedBallSprint = 6.5f;   // (MUST BE <= m_fMaxSpeedSprint - 1.5f)
        [SerializeField]
        [Unit(Units.MetersPerSecond)] private float m_fMaxSpeedContact = 4.5f;        
        [SerializeField]
        [Unit(Units.MetersPerSecond)] private float m_fMaxSpeedSprintContact = 6.25f;
        [SerializeField]
        [Unit(Units.MetersPerSecond)] private float m_fMaxSpeedBallContact = 3.75f;     // (MUST BE <= m_fMaxSpeed - 1)
        [SerializeField]
        [Unit(Units.MetersPerSecond)] private float m_fMaxSpeedBallSprintContact = 6f;   // (MUST BE <= m_fMaxSpeedSprint - 1.5f)
        [SerializeField]
        private float m_fAcceleration = 15;
        [SerializeField]
        private float m_fDeceleration = 2;
        [SerializeField]
        private float m_fDecelerationStrong = 4;
        [SerializeField]
        private float m_fDecelerationFollowFormation = 4;
        public float m_fPlayerRadius = 0.33f;
        public float m_fContactRadiusBall = 1.1f;
        public float m_fContactHeightBall = 2f;

        public float m_fAvoidTouchBallTime = 0.5f;

        // rotation time
        [Unit(Units.DegreesPerSecond)] private float m_fRotateSpeedDegreesPerSecond_Static = 300;
        [Unit(Units.DegreesPerSecond)] private float m_fRotateSpeedDegreesPerSecond_Moving = 900;

        [SerializeField]
        private float m_fStealMaxAngleToTarget = 180;
        [SerializeField]
        private float m_fStealMaxDistance = 1.5f;
        [SerializeField]
        public float m_fStealAndHitCooldown = 0.5f;

        public float m_fPassSpeed = 10;
        public float m_fPassSpeedAllieOop = 18;
        public float m_fAllieOopMinBallInHandsTime = 1;

        public float m_fInputMemoryTime = 0.3f;

        public float m_fMaxDistanceForCatchUp = 9;

        public float m_fTimeUnblockableBeforeScoreDunk = 0.15f;

        [NonSerialized]
        public float m_fContactRadius;
        [NonSerialized]
        public float m_fContactRadiusSqr;

        [SerializeField]
        public List<Pair<float, float>> m_afAngleProbabilities;

        //--------------------------------------------------------------------
        public float Deceleration {
            // Each property reads GameCommon's speed factor at call time, so a change to it
            // applies on the next read. A factor of 2 turns acceleration 15 into 30.
            get { return m_fDeceleration * SceneSingleton<GameCommon>.Instance.getSpeedFactor(); }
        }
        public float Acceleration {
            get { return m_fAcceleration * SceneSingleton<GameCommon>.Instance.getSpeedFactor(); }
        }
        public float DecelerationStrong {
            get { return m_fDecelerationStrong * SceneSingleton<GameCommon>.Instance.getSpeedFactor(); }
        }
        public float DecelerationFollowFormation {
            get { return m_fDecelerationFollowFormation * SceneSingleton<GameCommon>.Instance.getSpeedFactor(); }
        }
        public float RotateSpeedDegreesPerSecond_Static {
            get { return m_fRotateSpeedDegreesPerSecond_Static * SceneSingleton<GameCommon>.Instance.getSpeedFactor(); }
        }
        public float RotateSpeedDegreesPerSecond_Moving {
            get { return m_fRotateSpeedDegreesPerSecond_Moving * SceneSingleton<GameCommon>.Instance.getSpeedFactor(); }
        }
        public float PassSpeed {
            get { return m_fPassSpeed * SceneSingleton<GameCommon>.Instance.getSpeedFactor(); }
        }
        public float PassSpeedAllieOop {
            get { return m_fPassSpeedAllieOop * SceneSingleton<GameCommon>.Instance.getSpeedFactor(); }
        }

        //--------------------------------------------------------------------
        public void Awake() {
            // With the default 0.33 radius, two players touch at 0.66 apart; the squared value
            // 0.4356 lets callers compare squared distances.
            m_fContactRadius = m_fPlayerRadius * 2;
            m_fContactRadiusSqr = m_fContactRadius * m_fContactRadius;
        }

        //--------------------------------------------------------------------
        public float getSpeed(bool _bHasBall = false, bool _bSprint = false, bool _bContact = false) {
            float fMaxSpeed;

            // Example: with the ball, sprinting and in contact, the base is 6 m/s, returned as 6
            // times the speed factor.
            if (_bHasBall) {
                if (_bSprint) {
                    fMaxSpeed = _bContact ? m_fMaxSpeedBallSprintContact : m_fMaxSpeedBallSprint;
                } else {
                    fMaxSpeed = _bContact ? m_fMaxSpeedBallContact : m_fMaxSpeedBall;
                }

            } else {
                if (_bSprint) {
                    fMaxSpeed = _bContact ? m_fMaxSpeedSprintContact : m_fMaxSpeedSprint;
                } else {
                    fMaxSpeed = _bContact ? m_fMaxSpeedContact : m_fMaxSpeed;
                }
            }
            return fMaxSpeed * SceneSingleton<GameCommon>.Instance.getSpeedFactor();
        }

        //--------------------------------------------------------------------
        public float getStealSuccessRate(float _fAngleToTarget, float _fDist, float _fAngle) {
            // Outside the angle or distance limit the rate is 0 regardless of the table.
            if (_fAngleToTarget <= m_fStealMaxAngleToTarget && _fDist <= m_fStealMaxDistance) {
                for(int i = 0; i < m_afAngleProbabilities.Count; i++) {
                    // The first entry whose threshold is at least _fAngle wins, so thresholds
                    // should ascend. With (30, 0.8) and (90, 0.4), an angle of 45 gives 0.4 and an
                    // angle of 100 gives 0.
                    if(_fAngle <= m_afAngleProbabilities[i].First) {
                        return m_afAngleProbabilities[i].Second;
                    }
                }
            }
            return 0;
        }
    }
}
