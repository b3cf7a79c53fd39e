/*
 * Builds and drives a goal net made of bone objects that are found by name under a parent. Awake
 * fills one grid for the back and side panels and a second grid for the top. Each bone gets an
 * elasticity that drops near the ground, near the goal's centre line in x and near the two fixed
 * corners, and this net is passed to the bone when it is set up. addImpact queues a hit point and
 * translation, and update ages and expires queued hits before calling updateImpacts on every bone
 * in both grids.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    /// <summary>
    /// One queued hit on the net. m_fTimer counts up each update, and the hit is dropped once the
    /// timer passes m_fDuration, which is five seconds unless changed.
    /// </summary>
    public class NetImpact
    {
        public Vector3 m_vPoint;
        public Vector3 m_vTranslation;
        public float m_fTimer;
        public float m_fDuration = 5f;
    }

    public class GoalNet : MonoBehaviour
    {
        public List<NetImpact> m_aoImpacts = new List<NetImpact>();        

        public float m_fMaxMovedDistance = 1f;

        [Header("impact")]
        public float m_fImpactPropagationSpeed = 5f;
        public float m_fImpactDistance = 5f;
        public float m_fImpactTime = 1f;

        [Header("net physic values")]
        public AnimationCurve m_oDistanceNToDisplacementMultiplier;
        public AnimationCurve m_oTimeNToDisplacementMultiplier;

        public float m_fColliderSide = 1f;

        [Header("elasticity initialization")]
        public float m_fMinElasticty = .1f;
        public float m_fMaxElasticty = .8f;
        public float m_fBackCornerElasticty = .3f;
        public float m_fElasticityDistance = .75f;

        [Header("goal definition")]
        public int m_iRows;
        public int m_iBackColumns;
        public int m_iLateralColumns;
        /// <summary>
        /// Derived in Awake: the wall columns span the back panel plus both side panels, and the
        /// top grid has two fewer columns than the back.
        /// </summary>
        int m_iColumns;
        int m_iTopColumns;
        float m_fHalfColliderSide;

        [Header("references")]
        public Transform m_oRightFixedCorner;
        public Transform m_oLeftFixedCorner;
        public Transform m_oForward;
        public GameObject m_oBones;
        public NetBone[,] m_aoBones;
        public NetBone[,] m_aoTopBones;

        Vector3 m_vForward;
        Vector3 m_vRight;

        void Awake()
        {
            m_vForward = m_oForward.forward;
            m_vRight = m_oForward.right;
            m_fHalfColliderSide = m_fColliderSide * .5f;

            // Example: 6 back and 3 lateral columns give 12 columns, running from one side panel
            // across the back to the other.
            m_iColumns = m_iBackColumns + m_iLateralColumns * 2;

            m_aoBones = new NetBone[m_iRows, m_iColumns];

            for (int i = 0; i < m_iRows; i++)
            {
                for (int j = 0; j < m_iColumns; j++)
                {
                    // Bone names are 1-based, so grid cell [0,0] is bone_1_1.
                    m_aoBones[i, j] = addBone(i + 1, j + 1);

                }
            }

            // The top grid has m_iLateralColumns rows and m_iBackColumns - 2 columns, so fewer
            // than two back columns gives a negative size and array creation throws.
            m_iTopColumns = m_iBackColumns - 2;
            m_aoTopBones = new NetBone[m_iLateralColumns, m_iTopColumns];

            for (int i = 0; i < m_iLateralColumns; i++)
            {
                for (int j = 0; j < m_iTopColumns; j++)
                {
                    // Top bones continue the naming past the wall rows and sit over the inner back
                    // columns. With 4 rows, 3 lateral and 6 back columns they run from bone_5_5 to
                    // bone_7_8.
                    m_aoTopBones[i, j] = addBone(i + 1 + m_iRows, j + 2 + m_iLateralColumns);
                }
            }
        }

        NetBone addBone(int _i, int _j)
        {
            NetBone oBone = UnityUtils.getChild(m_oBones, "bone_" + _i + "_" + _j).gameObject.GetComponent<NetBone>();

            // Elasticity starts at the maximum, and each of the four checks below can only lower
            // it, so the nearest constraint wins. A check applies only when its measured distance
            // is below m_fElasticityDistance, and it then passes that distance to interpolate
            // between the min and max.
            float fElasticty = m_fMaxElasticty;
            Vector3 vPos = oBone.transform.position;
            if (vPos.y < m_fElasticityDistance)
            {
                fElasticty = Mathf.Min(fElasticty, UnityUtils.interpolate(m_fMinElasticty, m_fMaxElasticty, vPos.y));
            }

            float fDistance = Mathf.Abs(vPos.x - transform.position.x);
            if (fDistance < m_fElasticityDistance)
            {
                fElasticty = Mathf.Min(fElasticty, UnityUtils.interpolate(m_fMinElasticty, m_fMaxElasticty, fDistance));
            }

            fDistance = Utils.distance(vPos, m_oRightFixedCorner.position);
            if (fDistance < m_fElasticityDistance)
            {
                fElasticty = Mathf.Min(fElasticty, UnityUtils.interpolate(m_fMinElasticty, m_fMaxElasticty, fDistance));
            }

            fDistance = Utils.distance(vPos, m_oLeftFixedCorner.position);
            if (fDistance < m_fElasticityDistance)
            {
                fElasticty = Mathf.Min(fElasticty, UnityUtils.interpolate(m_fMinElasticty, m_fMaxElasticty, fDistance));
            }

            oBone.initialize(m_fMaxMovedDistance, fElasticty, this);
            
            return oBone;
        }

        public void addImpact(Vector3 _vPoint, Vector3 _vTranslation)
        {
            NetImpact oImpact = new NetImpact();
            oImpact.m_vPoint = _vPoint;
            oImpact.m_vTranslation = _vTranslation;

            m_aoImpacts.Add(oImpact);
        }

        public void update()
        {
            // Expired hits are removed before the bones update, so no bone is updated alongside a
            // hit past its duration. The i-- keeps the loop from skipping the element that shifts
            // into the removed slot.
            for (int i = 0; i < m_aoImpacts.Count; i++)
            {
                m_aoImpacts[i].m_fTimer += Time.deltaTime;

                if (m_aoImpacts[i].m_fTimer > m_aoImpacts[i].m_fDuration)
                {
                    m_aoImpacts.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < m_iRows; i++)
            {
                for (int j = 0; j < m_iColumns; j++)
                {
                    m_aoBones[i, j].updateImpacts();
                }
            }

            for (int i = 0; i < m_iLateralColumns; i++)
            {
                for (int j = 0; j < m_iTopColumns; j++)
                {
                    m_aoTopBones[i, j].updateImpacts();
                }
            }
        }

        /// <summary>
        /// Neighbour lookups in the wall grid return null at the grid's edge instead of going out
        /// of range.
        /// </summary>
        NetBone getLeft(int _i, int _j)
        {
            if (_j == 0)
                return null;

            return m_aoBones[_i, _j - 1];
        }

        NetBone getRight(int _i, int _j)
        {
            if (_j == m_iColumns - 1)
                return null;

            return m_aoBones[_i, _j + 1];
        }

        NetBone getUp(int _i, int _j)
        {
            if (_i == m_iRows - 1)
                return null;

            return m_aoBones[_i + 1, _j];
        }

        NetBone getDown(int _i, int _j)
        {
            if (_i == 0)
                return null;

            return m_aoBones[_i - 1, _j];
        }

        void OnDrawGizmos()
        {
        }
    }
}
