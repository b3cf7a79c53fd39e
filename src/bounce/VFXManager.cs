/*
 * Scene singleton that spawns visual effect prefabs for scoring, ball contact, practice points and
 * data-driven VFXObject entries. Score effects are placed at the hoop on the ball's side of the
 * court and are paired with shake events from ShakeManager. Ball effects are parented to the ball.
 * spawnFx picks a rotation from the player's velocity, a position from the player or the ball, and
 * a parent from the VFXObject's setting. Each spawned copy is passed to Utils.destroy with a delay
 * and activated after instantiation.
 */
using System;
using UnityEngine;

namespace bounce
{
    public class VFXManager : SceneSingleton<VFXManager>
    {
        [Serializable]
        public class VFXObject
        {
            public GameObject       m_oVFX;
            /// <summary>
            /// Chooses where spawnFx places the copy. See getPosition.
            /// </summary>
            public eLocation        m_eSpawnLocation;
            public Vector3          m_vOffset;
            /// <summary>
            /// Chooses how spawnFx rotates the copy.
            /// </summary>
            public eOrientation     m_eOrientation;
            /// <summary>
            /// WORLD spawns without a parent. LOCAL and CUSTOM both use the transform passed to
            /// spawnFx.
            /// </summary>
            public eParentTransform m_eParentTransform;
        }

        public enum eParentTransform
        {
            LOCAL,
            WORLD,
            CUSTOM
        }

        public enum eLocation
        {
            ZERO,
            BASE,
            BALL,
        }

        public enum eOrientation
        {
            ZERO,
            PLAYER_MOVEMENT_OPPOSED,
        }

        [SerializeField]
        private GameObject m_oScoreVFX;
        [SerializeField]
        private GameObject m_oDunkScoreVFX;
        [SerializeField]
        private GameObject m_oCleanScoreVFX;
        [SerializeField]
        private GameObject m_oBallReceiveVFX;
        [SerializeField]
        private GameObject m_oBallHitVFX;
        [SerializeField]
        private GameObject m_oBallExplosionVFX;
        [SerializeField]
        private GameObject m_oDunkFlashesVFX;
        [SerializeField]
        private GameObject m_oPracticePointVFX;

        public void playScore(bool _bClean)
        {
            // A ball with x below zero picks the left hoop. Zero or above, including exactly 0,
            // picks the right hoop.
            Transform oHoopTransform    = StateMachineSingleton<GameplayManager>.Instance.m_oBall.transform.position.x < 0.0f ? SceneSingleton<CourtManager>.Instance.m_oHoopLeftTransform : SceneSingleton<CourtManager>.Instance.m_oHoopRightTransform;

            // Dunks take priority over the clean flag, so a clean dunk still plays the dunk
            // effects.
            if (StateMachineSingleton<GameplayManager>.Instance.anyOneDumping())
            {
                FENVERIXUtils.playEvents(SceneSingleton<ShakeManager>.Instance.m_oShakeScoreDunk, false);
                customSpawnFX(m_oDunkScoreVFX, oHoopTransform.position, oHoopTransform);

                if (!SceneSingleton<GameCommon>.Instance.isPractice())
                {
                    // The dunk flashes spawn at the world origin with a 3-second lifetime and are
                    // skipped in practice.
                    spawnVFX(m_oDunkFlashesVFX, 3.0f);
                }
            }
            else if (_bClean)
            {
                customSpawnFX(m_oCleanScoreVFX, oHoopTransform.position, oHoopTransform);
                FENVERIXUtils.playEvents(SceneSingleton<ShakeManager>.Instance.m_oShakeScoreClean, false);
            }
            else
            {
                customSpawnFX(m_oScoreVFX, oHoopTransform.position, oHoopTransform);
                FENVERIXUtils.playEvents(SceneSingleton<ShakeManager>.Instance.m_oShakeScore, false);
            }
        }

        public void playPracticePoint(Vector3 _v3Pos, float fTime)
        {
            GameObject oPracticeVFX = Instantiate(m_oPracticePointVFX, _v3Pos, Quaternion.identity);
            oPracticeVFX.SetActive(true);

            Utils.destroy(oPracticeVFX, fTime);
        }

        private void spawnVFX(GameObject oVFX, float fTime)
        {
            // Spawned at the origin with no parent, unlike the hoop and ball effects.
            GameObject oExplosionFlashesVFX = Instantiate(oVFX, Vector3.zero, Quaternion.identity);
            oExplosionFlashesVFX.SetActive(true);

            Utils.destroy(oExplosionFlashesVFX, fTime);
        }

        public void playHit()
        {
            customSpawnFX(m_oBallHitVFX, StateMachineSingleton<GameplayManager>.Instance.m_oBall.transform.position, StateMachineSingleton<GameplayManager>.Instance.m_oBall.transform);
        }

        public void playReceive()
        {
            customSpawnFX(m_oBallReceiveVFX, StateMachineSingleton<GameplayManager>.Instance.m_oBall.transform.position, StateMachineSingleton<GameplayManager>.Instance.m_oBall.transform);
        }

        public void playExplosion()
        {
            customSpawnFX(m_oBallExplosionVFX, StateMachineSingleton<GameplayManager>.Instance.m_oBall.transform.position, StateMachineSingleton<GameplayManager>.Instance.m_oBall.transform);
        }

        private void customSpawnFX(GameObject _oObj, Vector3 _vPos, Transform _oParent)
        {
            if (_oObj != null)
            {
                // The copy is parented first and then moved to the given world position, so the
                // parent's local offset does not apply.
                GameObject  oObj         = Instantiate(_oObj, _oParent);
                oObj.transform.position  = _vPos;
                Utils.destroy(oObj, 10.0f);
                // Activated after instantiation because copies keep the prefab's active state.
                oObj.SetActive(true);
            }
        }

        public void spawnFx(VFXObject _oVFX, Transform _oParent, PlayerEntity _oPlayer)
        {
            // An entry without a prefab spawns nothing.
            if (_oVFX.m_oVFX != null)
            {
                Quaternion  oOrientation = Quaternion.identity;
                if (_oVFX.m_eOrientation != eOrientation.ZERO)
                {
                    switch (_oVFX.m_eOrientation)
                    {
                        case eOrientation.PLAYER_MOVEMENT_OPPOSED:
                        {
                            // Without a player, the rotation stays identity.
                            if (_oPlayer != null)
                            {
                                // Negates x and drops y from the velocity. For example, a velocity
                                // of (2, 1, 3) faces along (-2, 0, 3) normalized.
                                Vector3 vOriPosition = _oPlayer.m_vVelocity;
                                vOriPosition.x *= -1.0f;
                                vOriPosition.y = 0.0f;

                                if (vOriPosition.isZero())
                                {
                                    // LookRotation needs a nonzero direction, so a zero velocity
                                    // faces world forward instead.
                                    vOriPosition = Vector3.forward;
                                }
                                oOrientation = Quaternion.LookRotation(vOriPosition.normalized, Vector3.up);
                            }
                        } break;
                    }
                }

                GameObject oObj        = Instantiate(_oVFX.m_oVFX, getPosition(_oVFX, _oPlayer), oOrientation, getParent(_oVFX, _oParent));

                Utils.destroy(oObj, 10.0f);
                oObj.SetActive(true);
            }
        }

        private Transform getParent(VFXObject _oVFX, Transform _oTransform)
        {
            Transform   oParent = _oTransform;
            if (_oVFX.m_eParentTransform == eParentTransform.WORLD)
            {
                oParent = null;
            }

            return oParent;
        }

        private Vector3 getPosition(VFXObject _oVFX, PlayerEntity _oPlayer)
        {
            // Starts at the player's position, or at the origin if there is no player. ZERO keeps
            // that value.
            Vector3 vPosition = Vector3.zero;

            if (_oPlayer != null)
            {
                vPosition   = _oPlayer.transform.position;
            }

            if (_oVFX.m_eSpawnLocation == eLocation.BASE)
            {
                // BASE keeps the player's x and z but puts the effect on the ground at y 0.
                vPosition = new Vector3(vPosition.x, 0.0f, vPosition.z);
            }
            else if (_oVFX.m_eSpawnLocation == eLocation.BALL)
            {
                // BALL ignores the player and uses the ball's current position.
                vPosition = StateMachineSingleton<GameplayManager>.Instance.m_oBall.transform.position;
            }

            return vPosition;
        }
    }
}
