/*
 * Holds the court geometry and scene references for a basketball match, and answers spatial
 * questions about them. Awake takes the hoops from a child CourtVisual, measures the court from
 * the four corner markers, then builds the court, half-court and paint rectangles. Most later
 * queries read those rectangles, so they need Awake to have run first. Positions are handled in
 * the XZ plane, where a rectangle's y holds world z. Other methods decide three-point shots by
 * collider casts or by editable shapes, drive the net updaters, play 3-point line size changes and
 * golden-streak effects, and reskin the arena from a team's materials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;
using System.Runtime.CompilerServices;
using UnityEngine.UI;

namespace bounce
{
	public class CourtManager : SceneSingleton<CourtManager>
	{
        /// <summary>
        /// The members are declared in the order SMALL, NORMAL, BIG, and setDynamic3PointSize
        /// compares them with "&lt;". A lower value therefore counts as a shrink, so reordering
        /// them would swap the shrink and grow events.
        /// </summary>
        public enum eSize3Pointer
		{
			SMALL,
			NORMAL,
			BIG,
		}

		[Serializable]
		public class Animation3Pointer
		{
			public eSize3Pointer m_oFrom;
			public eSize3Pointer m_oTo;
			public string m_sAnim;
		}

		[Serializable]
		public class ThreePointShape
		{
			public Transform[] m_oTheeShapeLine;
			public bool m_bPriorityShape;
			public bool m_bMostBeInsideToTriple;
        }

		[Header("Field corners")]
		public Transform m_oCornerFarLeft;
		public Transform m_oCornerNearLeft;
		public Transform m_oCornerFarRight;
		public Transform m_oCornerNearRight;
		
		[Header("Field throws")]
		public Transform m_oFreeThrowLeft;
		public Transform m_oFreeThrowRight;
		public Transform m_oBaselineThrowLeft;
		public Transform m_oBaselineThrowRight;
		
		[Header("Paint area")]
		public Transform m_oPaintLeftTopLeft;
		public Transform m_oPaintLeftBottomRight;
		public Transform m_oPaintRightTopLeft;
		public Transform m_oPaintRightBottomRight;

		[Header("Three points")]
        [SerializeField]
        private List<ThreePointShape> m_oLeftPointShape = new List<ThreePointShape>();
		[SerializeField]
		private List<ThreePointShape> m_oRightPointShape = new List<ThreePointShape>();
		/// <summary>
		/// Colliders that is3Points tests against a downward sphere cast. A position counts as a
		/// three-pointer when at least one collider in the side's list is not touched by the cast.
		/// </summary>
		public List<Collider> m_ao3PointsLeft;
		public List<Collider> m_ao3PointsRight;
		[SerializeField]
		public GameObject m_oLeftLineSetter;
        [SerializeField]
        public GameObject m_oRightLineSetter;
        [SerializeField]
        public Animator[] m_oa3PointLineAnimators;

        [SerializeField]
		private Collider2D m_oHoopLeft;
		[SerializeField]
		private Collider2D m_oHoopRight;
		[NonSerialized]
		public float m_oHoopLeftRadius;
		[NonSerialized]
		public float m_oHoopRightRadius;
		[NonSerialized]
		public Transform m_oHoopLeftTransform;
		[NonSerialized]
		public Transform m_oHoopRightTransform;
		[SerializeField]
		private Transform m_oBoardLeftParent;
		[SerializeField]
		private Transform m_oBoardRightParent;
		public MeshCollider m_oBoardLeftCollider;
		public MeshCollider m_oBoardRightCollider;
		[SerializeField]
		private GameObject m_oLeftSetColliders;
		[SerializeField]
		private GameObject m_oRightSetColliders;
		[SerializeField]
		private Transform m_oLeftSetCollidersTransform;
		[SerializeField]
		private Transform m_oRightSetCollidersTransform;

        [Header("NetUpdater")]
        public Transform m_oNetRight;
		public Transform m_oNetLeft;
        [SerializeField]
        private List<GoalNetUpdaterMaster> m_aoNetUpdaterL;
        [SerializeField]
		private List<GoalNetUpdaterMaster> m_aoNetUpdaterR;

		[Header("SpitVelocity")]
		public Vector3 m_oBallVelocityAfterScore;

		[Header("Events")]
		public List<GameObject> m_aoLidActivate;
		public List<GameObject> m_aoLidDeactivate;
		public List<GameObject> m_aoLidDisable;
		[SerializeField]
		private List<Animator> m_ao3PointerAnimators;
		[SerializeField]
		private List<Animation3Pointer> m_ao3PointerAnims;
        public GameObject[] m_aoLineShrinkEvent;
        public GameObject[] m_aoLineGrowEvent;

		[Header("Party: new")]
		public List<GameObject> m_aoSetGolden;
		public List<GameObject> m_aoSetNormal;
		public List<GameObjectList> m_aoGoldenFXs;

		[Header("SupremeArea")]
		public Collider2D m_oJumpBallLeft;
		public Collider2D m_oJumpBallRight;
		public Collider2D m_oJumpBallCenter;
		public Collider2D m_oFieldLeft;
		public Collider2D m_oFieldRight;
		[SerializeField]
		private ShootAreasAdjustment m_oRightFieldShootAreas;
		[SerializeField]
		private ShootAreasAdjustment m_oLeftFieldShootAreas;
		[NonSerialized]
		private bool m_bShowCourtZone;
		[NonSerialized]
		private bool m_bShowEasyThrowZones;
		[NonSerialized]
		private bool m_bShowMediumThrowZones;
		[NonSerialized]
		private bool m_bShowHardThrowZones;
		[NonSerialized]
		public Rect m_rCourt;
		[NonSerialized]
		public Rect m_rCourtMovement;
		[NonSerialized]
		public Rect m_rLeftCourt;
		[NonSerialized]
		public Rect m_rRightCourt;
		[NonSerialized]
		public Rect m_rLeftPaint;
		[NonSerialized]
		public Rect m_rRightPaint;
		[NonSerialized]
		public Vector2 m_vCourtSize;
        
		[NonSerialized]
		public Vector2 m_vCourtHalfSize;
		public float m_fPlayerUISize = 0.5f;

        [Header("CourtVisual")]
        public Renderer[] m_aoChairs;
        public Renderer[] m_aoParquet;
        public Renderer[] m_aoLines;
		public Renderer[] m_aoDecoration;
		public Renderer[] m_aoLogo;
		public Renderer[] m_aoStand;
		public Renderer[] m_aoHoop;
		public Renderer[] m_aoPubli;
		public Renderer[] m_aoLetters;
		public SkinnedMeshRenderer[] m_aoBlendshapeRim = new SkinnedMeshRenderer[2];
        public SkinnedMeshRenderer[] m_aoBlendshapeRimCollider = new SkinnedMeshRenderer[2];

        private BasketTeam m_oCurrentTeam;

        /// <summary>
        /// The order matters here. The hoop references must be set before their transforms and
        /// radii are read, and the court size must be known before InitRects runs. The explicit
        /// casts throw InvalidCastException if a hoop collider is not a CircleCollider2D.
        /// </summary>
        public override void Awake()
		{
            base.Awake();
			
			CourtVisual oVisual = GetComponentInChildren<CourtVisual>();
			m_oHoopLeft = oVisual.m_oHoopLeft;
			m_oHoopRight = oVisual.m_oHoopRight;

			m_oHoopLeftTransform = m_oHoopLeft.transform;
			m_oHoopRightTransform = m_oHoopRight.transform;
			
			m_oHoopLeftRadius = ((CircleCollider2D)m_oHoopLeft).radius;
			m_oHoopRightRadius = ((CircleCollider2D)m_oHoopRight).radius;

			m_vCourtSize.x = Mathf.Abs(m_oCornerFarRight.position.x - m_oCornerFarLeft.position.x);
			m_vCourtSize.y = Mathf.Abs(m_oCornerFarRight.position.z - m_oCornerNearRight.position.z);

			m_vCourtHalfSize = m_vCourtSize * 0.5f;

			m_oLeftSetCollidersTransform = m_oLeftSetColliders.transform;
			m_oRightSetCollidersTransform = m_oRightSetColliders.transform;

			InitRects();
		}

		private void InitRects()
		{
			// Using near-left as the minimum and far-right as the maximum assumes those corners
			// really are the smaller and larger ones in both x and z.
			m_rCourt.xMin = m_oCornerNearLeft.position.x;
			m_rCourt.xMax = m_oCornerFarRight.position.x;
			m_rCourt.yMin = m_oCornerNearLeft.position.z;
			m_rCourt.yMax = m_oCornerFarRight.position.z;

            // The movement rectangle is the court expanded by minus the player UI size, so with
            // the default 0.5 it is pulled in from the full court.
            m_rCourtMovement = m_rCourt.expand(-m_fPlayerUISize);

			m_rLeftCourt = m_rCourt;
			// The halves split at world x = 0, so the court is taken to be centred on the origin
			// along x.
			m_rLeftCourt.xMax = 0.0f;

			m_rRightCourt = m_rCourt;
			m_rRightCourt.xMin = 0.0f;

			m_rLeftPaint.xMin = m_oPaintLeftTopLeft.position.x;
			m_rLeftPaint.xMax = m_oPaintLeftBottomRight.position.x;
			// The paint rects use the world z of their markers, like the court rect.
			m_rLeftPaint.yMax = m_oPaintLeftTopLeft.position.z;
			m_rLeftPaint.yMin = m_oPaintLeftBottomRight.position.z;

			m_rRightPaint.xMin = m_oPaintRightTopLeft.position.x;
			m_rRightPaint.xMax = m_oPaintRightBottomRight.position.x;
			m_rRightPaint.yMax = m_oPaintRightTopLeft.position.z;
			m_rRightPaint.yMin = m_oPaintRightBottomRight.position.z;
		}

        /// <summary>
        /// Adding a shape that is already in the list does nothing, so a shape appears at most once
        /// through this path.
        /// </summary>
        public void AddShape(ThreePointShape oShape, bool bLeft)
        { 
			List<ThreePointShape> shape = GetShape(bLeft);
			if (shape.Contains(oShape)) return;
			shape.Add(oShape);
        }

		/// <summary>
		/// Does nothing when the shape is not present.
		/// </summary>
		public void RemoveShape(ThreePointShape oShape, bool bLeft)
        {
			List<ThreePointShape> shape = GetShape(bLeft);
            if (shape.Contains(oShape) == false) return;
			shape.Remove(oShape);
        }

		/// <summary>
		/// No duplicate check is made here. List.Insert throws ArgumentOutOfRangeException when the
		/// index is below zero or above the count.
		/// </summary>
		public void InsertShape(ThreePointShape oShape, int iIndex, bool bLeft)
		{
			List<ThreePointShape> shape = GetShape(bLeft);
			shape.Insert(iIndex, oShape);
		}

        private List<ThreePointShape> GetShape(bool bLeft)
        {
            if (bLeft)
                return m_oLeftPointShape;

            return m_oRightPointShape;
        }

        /// <summary>
        /// Offsets the point from the near-left corner, which is the court minimum, so points
        /// inside the court come out with non-negative x and y.
        /// </summary>
        public Vector2 getLocalPosition(Vector2 _v2Position)
		{
			return _v2Position - m_oCornerNearLeft.posXZ();
		}

		/// <summary>
		/// Divides the local offset by the court size. Example: with the near-left corner at
		/// (-50,-25) and a size of 100x50, the point (0,0) gives local (50,25) and then (0.5,0.5).
		/// </summary>
		public Vector2 getNormalizedPosition(Vector2 _v2Position)
		{
			Vector2 localPos = getLocalPosition(_v2Position);
			return new Vector2(localPos.x / m_vCourtSize.x, localPos.y / m_vCourtSize.y);
		}

		/// <summary>
		/// A distance in normalized space, so x and y are scaled separately. On a 100x50 court,
		/// moving 10 units in y counts as twice as far as moving 10 units in x.
		/// </summary>
		public float getNormalizedDistance(Vector2 _v2AbsolutePosition1, Vector2 _v2AbsolutePosition2)
		{
			return Utils.distance(getNormalizedPosition(_v2AbsolutePosition1), getNormalizedPosition(_v2AbsolutePosition2));
		}

		public float getLocalX(float _fX)
		{
			return _fX - m_rCourt.xMin;
		}

		public float getNormalizedX(float _fX)
		{
			return getLocalX(_fX) / m_vCourtSize.x;
		}

		/// <summary>
		/// Example: on a court 100 wide, the x values -30 and 20 give |0.2 - 0.7| = 0.5.
		/// </summary>
		public float getNormalizedDistanceX(float _fAbsoluteX1, float _fAbsoluteX2)
		{
			return Mathf.Abs(getNormalizedX(_fAbsoluteX1) - getNormalizedX(_fAbsoluteX2));
		}

		/// <summary>
		/// CENTERZONE_Y also serves as the lift that is3Points applies to the sphere-cast origin.
		/// </summary>
		private const float CENTERZONE_X = 30.0f;
		private const float CENTERZONE_Y = 10.0f;

		/// <summary>
		/// True only for a player near one of the long edges, past the side bound on its team's
		/// half. Example: a half size of (50,25) needs |y| &gt; 15. A player whose team has
		/// m_bLeftOrRightSide set also needs x &gt; 20, and any other player needs x &lt; -20.
		/// </summary>
		public bool isCenterZone(PlayerEntity _oEntity)
		{
			Vector2 playerPos = _oEntity.m_vPosXZ;
			if (Mathf.Abs(playerPos.y) > m_vCourtHalfSize.y - CENTERZONE_Y)
			{
				if (_oEntity.m_oMyTeam.m_bLeftOrRightSide)
				{
					return playerPos.x > (m_vCourtHalfSize.x - CENTERZONE_X);
				}

				return playerPos.x < (-m_vCourtHalfSize.x + CENTERZONE_X);
			}

			return false;
		}

		/// <summary>
		/// When m_bLeftOrRightSide is set, the opposite end is measured to the far-right corner's x
		/// and the own end to the far-left corner's x. Otherwise the two are swapped. Only the
		/// player's world x is used.
		/// </summary>
		public float getDistanceToOppositeEnd(PlayerEntity _oPlayer)
		{
			return Mathf.Abs((_oPlayer.m_oMyTeam.m_bLeftOrRightSide ? m_oCornerFarRight.position.x : m_oCornerFarLeft.position.x) - _oPlayer.transform.position.x);
		}

		public float getDistanceToOwnEnd(PlayerEntity _oPlayer)
		{
			return Mathf.Abs((_oPlayer.m_oMyTeam.m_bLeftOrRightSide ? m_oCornerFarLeft.position.x : m_oCornerFarRight.position.x) - _oPlayer.transform.position.x);
		}

		public float getDistanceToOwnEndNormalized(PlayerEntity _oPlayer)
		{
			return getDistanceToOwnEnd(_oPlayer) / m_vCourtSize.x;
		}

		public float getDistanceToOppositeEndNormalized(PlayerEntity _oPlayer)
		{
			return getDistanceToOppositeEnd(_oPlayer) / m_vCourtSize.x;
		}

		/// <summary>
		/// Takes the smallest gap to the four court edges. The result goes negative once the point
		/// is outside. Example: a court spanning x -50..50 and y -25..25 with the point (45,0)
		/// gives 5.
		/// </summary>
		public float getDistanceToBorder(Vector2 _v2Position)
		{
			return Mathf.Min(
				Mathf.Min(
					_v2Position.x - m_rCourt.xMin, 
					m_rCourt.xMax - _v2Position.x), 
				Mathf.Min(
					_v2Position.y - m_rCourt.yMin, 
					m_rCourt.yMax - _v2Position.y));
		}

		public Transform getBoardTransform(bool _bLeft)
		{
			return _bLeft ? m_oBoardLeftParent : m_oBoardRightParent;
		}

        public GameObject getColliders(bool bLeft)
        {
			return bLeft ? m_oLeftSetColliders : m_oRightSetColliders;
        }

		public Transform getCollidersTransform(bool bLeft)
        {
			return bLeft ? m_oLeftSetCollidersTransform : m_oRightSetCollidersTransform;
        }

		public Vector3 getBoardPosition(bool _bLeft)
		{
			return getBoardTransform(_bLeft).position;
		}

		public Vector3 getBoardPositionAtYZero(bool _bLeft)
		{
			Vector3 pos = getBoardTransform(_bLeft).position;
			pos.y = 0.0f;
			return pos;
		}

		public Collider2D getHoop(bool _bLeft)
		{
			return _bLeft ? m_oHoopLeft : m_oHoopRight;
		}

		public Transform getHoopTransform(bool _bLeft)
		{
			return _bLeft ? m_oHoopLeftTransform : m_oHoopRightTransform;
		}

		public MeshCollider getBoardCollider(bool _bLeft)
		{
			return _bLeft ? m_oBoardLeftCollider : m_oBoardRightCollider;
		}

		public Transform getNetTransform()
		{
            return m_oNetRight;
		}

		public float getHoopRadius(bool _bLeftOrRight)
		{
			return _bLeftOrRight ? m_oHoopLeftRadius : m_oHoopRightRadius;
		}

		/// <summary>
		/// A fixed radius, not read from any collider.
		/// </summary>
		public float getNetRadius()
		{
			return 0.25f;
		}

		public Vector2 getBaselineThrowPosition(bool _bLeftOrRight)
		{
			return (_bLeftOrRight ? m_oBaselineThrowLeft : m_oBaselineThrowRight).transform.posXZ();
		}

		/// <summary>
		/// A true flag selects the right-field shoot areas, while getCourt and getPaint return the
		/// left rectangles for true.
		/// </summary>
		private PolygonArea getShootArea(bool _bLeftOrRight, bool _b3Point)
		{
			ShootAreasAdjustment oAdjustment = _bLeftOrRight ? m_oRightFieldShootAreas : m_oLeftFieldShootAreas;
			return _b3Point ? oAdjustment.m_o3PointShootArea : oAdjustment.m_o2PointShootArea;
		}

		public Vector2 getRandomShootPosition(bool _bLeftOrRight, bool _b3Point)
		{
			return getShootArea(_bLeftOrRight, _b3Point).getRandomPoint();
		}

        public bool isInsideShootArea(Vector2 _v2Position, bool _bLeftOrRight, bool _b2Or3Point)
		{
			return getShootArea(_bLeftOrRight, _b2Or3Point).isInside(_v2Position);
		}

		public Rect getCourt(bool _bLeftOrRight)
		{
			return _bLeftOrRight ? m_rLeftCourt : m_rRightCourt;
		}

		public Rect getPaint(bool _bLeftOrRight)
		{
			return _bLeftOrRight ? m_rLeftPaint : m_rRightPaint;
		}

		/// <summary>
		/// Runs only in STORY mode. It circle-casts along the step from the previous to the current
		/// position, on the player's team collision mask, with the first player's contact radius.
		/// On a hit it can push the player back to one radius off the hit point. The velocity is
		/// then rebuilt from the net displacement over Time.deltaTime even when the position is
		/// kept, so it depends on a non-zero deltaTime.
		/// </summary>
		public void checkForbiddenZones(Vector2 _vPrevious, PlayerEntity _oPlayer, bool _bModifyPosition = true)
		{
			if (GameplayManager.Instance.m_oMode.getMode() != eGameplayMode.STORY)
			{
				return;
			}

			Vector2 vDiff = _oPlayer.posXZ() - _vPrevious;
			RaycastHit2D oHitInfo = UnityEngine.Physics2D.CircleCast(_vPrevious, GameplayManager.Instance.m_aoPlayers[0].m_oStats.m_fContactRadius, vDiff.normalized, vDiff.magnitude, _oPlayer.m_iTeamCollisions);
			if (oHitInfo.collider != null)
			{
				if (_bModifyPosition)
				{
					_oPlayer.transform.position = (oHitInfo.point + oHitInfo.normal * GameplayManager.Instance.m_aoPlayers[0].m_oStats.m_fContactRadius).toVector3xz();
				}
				_oPlayer.m_vVelocity = (_oPlayer.posXZ() - _vPrevious) / Time.deltaTime;
			}
		}

		/// <summary>
		/// The court rectangle is only expanded when a non-zero size is passed. A negative size
		/// tests against a smaller area.
		/// </summary>
		public bool isInsideCourt(Vector2 _vPosition, float _fExpandSize = 0.0f)
		{
            if (_fExpandSize != 0.0f)
            {
				return m_rCourt.expand(_fExpandSize).Contains(_vPosition);
            }
            return m_rCourt.Contains(_vPosition);
		}

        public bool isInsideCourt(Vector3 _vPosition, float _fOffset = 0.0f)
		{
			return isInsideCourt(_vPosition.toVector2xz(), _fOffset);
		}

		public bool isInsideZone(Vector3 _vPosition, PolygonCollider2D _cZone, float _fOffset = 0.0f)
		{
			return _cZone.OverlapPoint(_vPosition.toVector2xz());
		}

		/// <summary>
		/// In party mode with the dynamic shape modifier, the shape test is used instead. Otherwise
		/// the side's collider list is copied so the serialized list is left as it is. Every
		/// collider hit by a sphere cast is struck from the copy; the cast starts 10 units above
		/// the position and sweeps 20 down. Example: with two colliders listed and only one hit,
		/// one remains and the result is true.
		/// </summary>
		public bool is3Points(Vector3 _v3Position, float _fRadius, bool _bLeftOrRight, bool _bDebug = false)
		{
            if (SceneSingleton<GameCommon>.Instance.isPartyMode() && SceneSingleton<PartyManager>.Instance.GetPartyModifier() == ePartyModifier.Dynamic3PointShape)
            {
                return is3PointsByShapeNEW(_v3Position, _fRadius, _bLeftOrRight, _bDebug);
            }

            List<Collider> aoModify = new List<Collider>(_bLeftOrRight ? m_ao3PointsLeft : m_ao3PointsRight);
			List<RaycastHit> aoHits = Utils.toList<RaycastHit>(Physics.SphereCastAll((_v3Position + Vector3.up * CENTERZONE_Y), _fRadius, Vector3.down, 20.0f, LayerManager.ms_iMaskDefault));
			for (int iHit = 0; iHit < aoHits.Count; ++iHit)
			{
				aoModify.Remove(aoHits[iHit].collider);
			}
			return aoModify.Count > 0;
		}

		public bool is3PointsByShape(Vector3 _v3Position, float _fRadius, bool _bLeftOrRight, bool _bDebug = false)
		{
			return false;
		}

		public bool is3PointsByShapeNEW(Vector3 _v3Position, float _fRadius, bool _bLeft, bool _bDebug = false)
		{
            List<ThreePointShape> oShapes = _bLeft ? m_oLeftPointShape : m_oRightPointShape;
            // Each entry records whether the circle counted as inside shape i. Only a return value
            // of 1 from isCircleInsideShape is taken as a match.
            bool[] obMatches = new bool[oShapes.Count];
            for (int i = 0; i < oShapes.Count; i++)
            {
                ThreePointShape oShape = oShapes[i];
                Vector2[] oLines = new Vector2[oShape.m_oTheeShapeLine.Length];

                for (int j = 0; j < oLines.Length; j++)
                    oLines[j] = transform.TransformPoint(oShape.m_oTheeShapeLine[j].position.toVector2xz());

                int iFound = oLines.isCircleInsideShape(_v3Position.toVector2xz(), _fRadius);
                
                DebugManager.log($"Found: {iFound}", eLogFlags.DIEGO);

                obMatches[i] = iFound == 1;
            }

            // The result is true only if some shape that has m_bPriorityShape set matched its
            // m_bMostBeInsideToTriple state. The first such shape ends the scan. Matching shapes
            // without priority are skipped, and the false assignment further down leaves the
            // result unchanged. An empty list returns false.
            bool bFound = false;
            for(int i=0; i<obMatches.Length; i++)
            {
                if(obMatches[i] == oShapes[i].m_bMostBeInsideToTriple)
                {
                    if (oShapes[i].m_bPriorityShape == false)
                        continue;

                    DebugManager.log($"Priority shape", eLogFlags.DIEGO);
                    bFound = true;
                    break;
                }

                bFound = false;
            }

            DebugManager.log($"Found {obMatches.Length} obMatches.Length { obMatches.Length}" +
                $"Resultado: {bFound}", eLogFlags.DIEGO);
            return bFound;
        }

		/// <summary>
		/// Clamps between the near-left and far-right corner positions. A non-zero size widens only
		/// x and z.
		/// </summary>
		public Vector3 clampPositionInsideCourt(Vector3 _v3OutsidePosition, float _fExpandSize = 0.0f)
		{
            if (_fExpandSize != 0.0f)
            {
				Vector3 v3Expand = new Vector3(_fExpandSize, 0.0f, _fExpandSize);
				return Utils.clamp(_v3OutsidePosition, m_oCornerNearLeft.position - v3Expand, m_oCornerFarRight.position + v3Expand);
            }

			return Utils.clamp(_v3OutsidePosition, m_oCornerNearLeft.position, m_oCornerFarRight.position);
		}

		/// <summary>
		/// The ray is intersected with the four infinite edge lines of the expanded court. It keeps
		/// the nearest hit that lies ahead of the origin and within 0.01 of the expanded court.
		/// It returns null when no edge is hit ahead.
		/// </summary>
		public Vector2? getLineCutPoint(Vector2 _v2OriginPoint, Vector2 _v2Direction, float _fExpandSize = 0.0f)
		{
			Vector2? vResult = null;
			Rect r = m_rCourt.expand(_fExpandSize);
			// Each pair holds two points on one infinite edge line: the vertical lines at xMax and
			// xMin, then the horizontal lines at yMax and yMin.
			Pair<Vector2, Vector2>[] asLines = 
			{ 
				new Pair<Vector2, Vector2>(new Vector2(r.xMax, 0.0f), new Vector2(r.xMax, 1.0f)),
				new Pair<Vector2, Vector2>(new Vector2(r.xMin, 0.0f), new Vector2(r.xMin, 1.0f)),
				new Pair<Vector2, Vector2>(new Vector2(0.0f, r.yMax), new Vector2(1.0f, r.yMax)),
				new Pair<Vector2, Vector2>(new Vector2(0.0f, r.yMin), new Vector2(1.0f, r.yMin))
			};

			Vector2 vEndPos = _v2OriginPoint + _v2Direction;
			float fMinDist = float.PositiveInfinity;
			foreach (var line in asLines.AsSpan<Pair<Vector2, Vector2>>())
			{
				Vector2? vIntersectionPoint = Math2D.getLineIntersection(_v2OriginPoint, vEndPos, line.First, line.Second);
				if (vIntersectionPoint != null)
				{
					// The extra 0.01 keeps intersections that fall exactly on an edge line inside
					// the containment test, including the max edges.
					if (isInsideCourt(vIntersectionPoint.Value, _fExpandSize + 0.01f))
					{
						// A positive projected distance keeps only hits ahead of the origin along
						// the direction, and the strict less-than keeps the earliest hit on ties.
						float fDistanceBetweenPointAndLine = Math2D.projectPointInLineDistance(vIntersectionPoint.Value, _v2OriginPoint, _v2Direction);
						if (fDistanceBetweenPointAndLine > 0.0f && fDistanceBetweenPointAndLine < fMinDist)
						{
							fMinDist = fDistanceBetweenPointAndLine;
							vResult = vIntersectionPoint;
						}
					}
				}
			}

			return vResult;
		}

		/// <summary>
		/// Intersects the infinite line through origin and target with the four edge lines of the
		/// expanded court. It keeps the intersection nearest the target, by squared distance, that
		/// also lies inside the expanded court.
		/// </summary>
		public Vector2? getAlignedPointOnEdge(Vector2 _v2OriginPoint, Vector2 _v2TargetPoint, float _fExpandSize = 0.0f)
		{
			Vector2? vResult = null;
			float fMinDist = float.PositiveInfinity;
			Rect r = m_rCourt.expand(_fExpandSize);
			Vector2? [] avPoints = 
			{
                Math2D.getLineIntersection(_v2OriginPoint, _v2TargetPoint, new Vector2(r.xMax, 0.0f), new Vector2(r.xMax, 1.0f)),
				Math2D.getLineIntersection(_v2OriginPoint, _v2TargetPoint, new Vector2(r.xMin, 0.0f), new Vector2(r.xMin, 1.0f)),
				Math2D.getLineIntersection(_v2OriginPoint, _v2TargetPoint, new Vector2(0.0f, r.yMax), new Vector2(1.0f, r.yMax)),
				Math2D.getLineIntersection(_v2OriginPoint, _v2TargetPoint, new Vector2(0.0f, r.yMin), new Vector2(1.0f, r.yMin))
            };
            foreach(var point in avPoints)
            {
				float fSqDist = point.HasValue? Utils.sqrDistance(point.GetValueOrDefault(), _v2TargetPoint) : float.PositiveInfinity;
				if (fSqDist < fMinDist && isInsideCourt(point.Value, _fExpandSize))
				{
					fMinDist = fSqDist;
					vResult = point;
				}
			}
			return vResult;
		}

		/// <summary>
		/// Checks the four edge segments of the expanded court, top, right, bottom and left, and
		/// keeps the nearest point. Ties keep the earlier segment. A point inside the court snaps
		/// to its closest edge too.
		/// </summary>
		public Vector2 getClosestPointOnEdge(Vector2 _v2Point, float _fExpandSize = 0.0f)
		{
			Vector2 vResult = Vector2.zero;
			float fMinDist = float.PositiveInfinity;

			Rect r = m_rCourt.expand(_fExpandSize);
			Vector2? [] avPoints = 
			{
				Math2D.getClosestPointInSegment(_v2Point, new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMax)),
				Math2D.getClosestPointInSegment(_v2Point, new Vector2(r.xMax, r.yMax), new Vector2(r.xMax, r.yMin)),
				Math2D.getClosestPointInSegment(_v2Point, new Vector2(r.xMax, r.yMin), new Vector2(r.xMin, r.yMin)),
				Math2D.getClosestPointInSegment(_v2Point, new Vector2(r.xMin, r.yMin), new Vector2(r.xMin, r.yMax))
			};

            foreach (var point in avPoints)
            {
				float fSqDist = Utils.sqrDistance(point.Value, _v2Point);
				if (fSqDist < fMinDist)
				{
					fMinDist = fSqDist;
					vResult = point.Value;
				}
			}

			return vResult;
		}

		/// <summary>
		/// Returns four points in this order: x pushed to xMin, x pushed to xMax, z pushed to the
		/// rectangle's yMin, and z pushed to its yMax. Each keeps the other coordinates.
		/// </summary>
		public Vector3[] projectToBorder(Vector3 _vPos, float _fSizeExpand = 0.0f)
		{
			Rect oExpanded = m_rCourt.expand(_fSizeExpand);
			return new Vector3[] { new Vector3(oExpanded.xMin, _vPos.y, _vPos.z), new Vector3(oExpanded.xMax, _vPos.y, _vPos.z), new Vector3(_vPos.x, _vPos.y, oExpanded.yMin), new Vector3(_vPos.x, _vPos.y, oExpanded.yMax) };
		}

		/// <summary>
		/// Assigns each corner Transform from the CourtCorner markers found in the scene. With
		/// FindObjectsSortMode.None the search order is not fixed, so if two markers share a
		/// position the one kept is arbitrary. Positions with no marker keep their previous
		/// reference.
		/// </summary>
		public void FillCorners()
		{
			CourtCorner[] aoCorners = FindObjectsByType<CourtCorner>(FindObjectsSortMode.None);
			for(int i=0; i<aoCorners.Length; i++)
			{
				switch(aoCorners[i].m_eECornerPosition)
				{
					case CourtCorner.CornerPosition.NEAR_LEFT: m_oCornerNearLeft = aoCorners[i].transform; continue;
					case CourtCorner.CornerPosition.FAR_LEFT: m_oCornerFarLeft = aoCorners[i].transform; continue;
					case CourtCorner.CornerPosition.NEAR_RIGHT: m_oCornerNearRight = aoCorners[i].transform; continue;
					case CourtCorner.CornerPosition.FAR_RIGHT: m_oCornerFarRight = aoCorners[i].transform; continue;
					default: continue;
				}
			}
		}

		public void FillStuff()
		{
            

		}

		private void OnDrawGizmos()
		{
			// The gizmo colour is saved and restored around the drawing.
			Color oPrevious = Gizmos.color;
			if (m_bShowCourtZone)
			{
				DrawCourt(Color.magenta);
			}
			Gizmos.color = oPrevious;
		}

		private void DrawCourt(Color _color)
		{
			Debug.DrawLine(m_oCornerNearLeft.position, m_oCornerFarLeft.position, _color);
			Debug.DrawLine(m_oCornerFarLeft.position, m_oCornerFarRight.position, _color);
			Debug.DrawLine(m_oCornerFarRight.position, m_oCornerNearRight.position, _color);
			Debug.DrawLine(m_oCornerNearRight.position, m_oCornerNearLeft.position, _color);
		}

		/// <summary>
		/// Draws each polygon closed: the modulo joins the last point back to the first, so four
		/// points give four lines. Points are only offset by the zone's world position, with no
		/// rotation or scale applied.
		/// </summary>
		private static void DrawThrowZoneLimits(PolygonCollider2D[] _aoZones, Color _oColor)
		{
			for (int iZone = 0; iZone < _aoZones.Length; ++iZone)
			{
				Vector2[] avPoints = _aoZones[iZone].points;
				Vector3 v3Offset = _aoZones[iZone].transform.position;
				for (int iPoint = 0; iPoint < avPoints.Length; ++iPoint)
				{
					Vector3 v3Start = avPoints[iPoint].toVector3xz() + v3Offset;
					Vector3 v3End = avPoints[(iPoint + 1) % avPoints.Length].toVector3xz() + v3Offset;
					Debug.DrawLine(v3Start, v3End, _oColor);
				}
			}
		}

		/// <summary>
		/// Builds a box centred on the origin in x and z, spanning the court, and running from y 0
		/// to 10000. Example: a 100x50 court gives a centre of (0,5000,0) and a size of
		/// (100,10000,50). Bounds.Expand then grows each size by the ball radius times the factor,
		/// so each face moves out by half of that.
		/// </summary>
		public Bounds getValidBoundsForBall(float _fRelativeExpand = 2.0f)
		{
			Vector3 v3Half = CourtManager.Instance.m_vCourtSize.toVector3xz() * 0.5f;
			Vector3 v3Min = v3Half * -1.0f;
			Vector3 v3Size = v3Half - v3Min;
			v3Size.y = 10000;
			Vector3 v3Center = v3Min + v3Size * 0.5f;
			Bounds oValidBallBounds = new Bounds(v3Center, v3Size);
			oValidBallBounds.Expand(GameUtils.ms_oBall.m_fRadius * _fRelativeExpand);
			return oValidBallBounds;
		}

        /// <summary>
        /// Only the updaters on the side named by the flag get the ball. The other side is left as
        /// it is.
        /// </summary>
        public void setBallToNet(bool _bBallInLeft, Vector2 _v2Angle)
        {
			if(_bBallInLeft)
            {
				for (int i = 0; i < m_aoNetUpdaterL.Count; i++)
				{
					m_aoNetUpdaterL[i].setBall(GameUtils.ms_oBall, _v2Angle);
				}
			}
            else
            {
				for (int i = 0; i < m_aoNetUpdaterR.Count; i++)
				{
					m_aoNetUpdaterR[i].setBall(GameUtils.ms_oBall, _v2Angle);
				}
			}
		}

		/// <summary>
		/// Checks both sides. Any unfinished updater gives false, and empty lists give true.
		/// </summary>
		public bool isNetFinished()
		{
			for (int i = 0; i < m_aoNetUpdaterL.Count; i++)
			{
				if (!m_aoNetUpdaterL[i].isFinished())
					return false;
			}

			for (int i = 0; i < m_aoNetUpdaterR.Count; i++)
			{
				if (!m_aoNetUpdaterR[i].isFinished())
					return false;
			}

			return true;
		}

		/// <summary>
		/// _iIndex picks the line. It must be 0 or 1, because m_aeSizeCurrent holds two entries. An
		/// unchanged size does nothing. Otherwise the shrink or grow event is played and
		/// DynamicThreeSizeEvent is fired with true for a grow. The animation comes from the first
		/// table row for the current-to-new pair; First throws when no row exists, and the stored
		/// size is then left unchanged.
		/// </summary>
		public void setDynamic3PointSize(int _iIndex, eSize3Pointer _eSize)
		{
			DebugManager.log($"Change ({_iIndex}): " + _eSize.ToString(), eLogFlags.PITIKU);

			if (_eSize != m_aeSizeCurrent[_iIndex])
			{
				bool bIsShrink = _eSize < m_aeSizeCurrent[_iIndex];
				
                FENVERIXUtils.playEvents(_eSize < m_aeSizeCurrent[_iIndex] ? m_aoLineShrinkEvent[_iIndex] : m_aoLineGrowEvent[_iIndex]);
                SignalBus.AbstractFire<DynamicThreeSizeEvent>(new DynamicThreeSizeEvent(!bIsShrink));

				Animation3Pointer oAnim = m_ao3PointerAnims.First(_oAnim => _oAnim.m_oFrom == m_aeSizeCurrent[_iIndex] && _oAnim.m_oTo == _eSize);
				m_ao3PointerAnimators[_iIndex].Play(oAnim.m_sAnim);
				m_aeSizeCurrent[_iIndex] = _eSize;
			}
		}

		/// <summary>
		/// Tracks each line's current size. Both start at NORMAL, which matches the state that
		/// resetDynamic3PointSize restores.
		/// </summary>
		private eSize3Pointer[] m_aeSizeCurrent = new eSize3Pointer[] { eSize3Pointer.NORMAL, eSize3Pointer.NORMAL };

		/// <summary>
		/// Loops over the animator count, so more than two animators would index past
		/// m_aeSizeCurrent.
		/// </summary>
		public void resetDynamic3PointSize()
		{
			for(int i = 0; i< m_ao3PointerAnimators.Count; i++)
			{
				m_ao3PointerAnimators[i].Play("Normal");
				m_aeSizeCurrent[i] = eSize3Pointer.NORMAL;

            }
		}

		public float m_fLerpTimeToEnterHoop = 0.3f;
		public float m_fTimeToReleaseBallFromHoop = 1.0f;

		/// <summary>
		/// A true flag uses index 1 and false uses index 0, here and in setStreak and setNormal.
		/// </summary>
		public void setGolden(bool _bLeftOrRight)
		{
            FENVERIXUtils.playEvents(m_aoSetGolden[_bLeftOrRight ? 1 : 0]);
		}

		public void setStreak(bool _bLeftOrRight, int _iStreak)
		{
			// Maps a streak to one of three effects. Example: a streak of 1 or less uses index 0,
			// 2 uses index 1, and 3 or more uses index 2. Effects are only switched on here, and
			// setNormal turns all three off.
			_iStreak = Mathf.Clamp(_iStreak - 1, 0, 2);
			m_aoGoldenFXs[_bLeftOrRight ? 1 : 0][_iStreak].SetActive(true);
        }

		public void setNormal(bool _bLeftOrRight)
		{
            FENVERIXUtils.playEvents(m_aoSetNormal[_bLeftOrRight ? 1 : 0]);
			m_aoGoldenFXs[_bLeftOrRight ? 1 : 0][0].SetActive(false);
			m_aoGoldenFXs[_bLeftOrRight ? 1 : 0][1].SetActive(false);
			m_aoGoldenFXs[_bLeftOrRight ? 1 : 0][2].SetActive(false);
		}

		/// <summary>
		/// The previous team's references are unloaded only when _bUnLoad is true. With false they
		/// are left loaded while the new team replaces the reference. The new team's references are
		/// loaded before any of its materials or logo are read.
		/// </summary>
		public void setTeam(BasketTeam _oTeam, bool _bUnLoad = true)
		{
            if (m_oLastTeam != null && _bUnLoad)
            {
				m_oLastTeam.unloadReferences();
				m_oLastTeam = null;
            }

			m_oLastTeam = _oTeam;

			_oTeam.loadReferences();

			for(int i=0; i<m_aoChairs.Length; i++)
			{
				m_aoChairs[i].material = _oTeam.m_oMaterialChairs;
			}
			for (int i = 0; i < m_aoParquet.Length; i++)
			{
				m_aoParquet[i].material = _oTeam.m_oMaterialParquet;
			}
			for (int i = 0; i < m_aoLines.Length; i++)
			{
				m_aoLines[i].material = _oTeam.m_oMaterialLines;
				// The logo texture is set after the material is assigned, so the texture goes onto
				// the material that was just applied.
				m_aoLines[i].material.SetTexture("_Texture_Logo_Mask", _oTeam.getLogoSprite().texture);
			}
			for (int i = 0; i < m_aoDecoration.Length; i++)
			{
				m_aoDecoration[i].material = _oTeam.m_oMaterialDecoration;
			}
			for(int i=0; i<m_aoLogo.Length; i++)
			{
				m_aoLogo[i].material.SetTexture("_Decoration_Texture", _oTeam.getLogoSprite().texture);
			}
			for(int i=0; i<m_aoStand.Length; i++)
			{
				m_aoStand[i].material = _oTeam.m_oMaterialStand;
			}
			for (int i = 0; i < m_aoHoop.Length; i++)
			{
				m_aoHoop[i].material = _oTeam.m_oMaterialHoop;
			}
			for (int i = 0; i < m_aoPubli.Length; i++)
			{
				m_aoPubli[i].material = _oTeam.m_oMaterialPubli;
			}
			for(int i=0; i< m_aoLetters.Length; i++)
			{
				m_aoLetters[i].material = _oTeam.m_oMaterialLetters;
			}

            m_oCurrentTeam = _oTeam;
		}

        [SerializeField]
		private BasketTeamContainer m_oTeam;

		private BasketTeam m_oLastTeam;

        /// <summary>
        /// Applies the team held in the serialized container and unloads the previous one.
        /// </summary>
        private void setTeam()
        {
            setTeam(m_oTeam.m_oTeam);
        }
    }
}
