/*
 * Builds two 2D polygon shoot areas on the XZ plane from a sphere collider, which gives the arc,
 * and a box collider, which gives the lateral width, clipped to a configurable limits rect. Update
 * calls updateAreas every frame, but it only recomputes when the sphere radius or the box
 * half-depth has changed. For each area, cut angles come from where the circle meets the rect's
 * lateral and back limits, arc vertices are sampled between them, and rectangle corners are
 * appended. XAxisSign mirrors the rect and the angles when transform.right.x is negative, and the
 * results go into the two PolygonArea fields.
 */
using System;
using UnityEngine;


namespace bounce
{
	public class ShootAreasAdjustment : MonoBehaviour
	{
		#region Unity Editor Fields



		/// <summary>
		/// Both colliders are required: if either is null, updateAreas returns early and both
		/// polygons keep their previous vertices.
		/// </summary>
		[SerializeField] private SphereCollider m_o3PointSphere = null;
		[SerializeField] private BoxCollider m_o3PointBoxCollider = null;

		// utilities to help with configuring the shoot areas
		[SerializeField] private Rect m_oShootAreaLimitsRect = new Rect();
		/// <summary>
		/// The 2-point arc uses radius minus this value and the 3-point arc uses radius plus it,
		/// leaving a gap of twice the offset between the areas.
		/// </summary>
		[SerializeField] private float m_fAreasOffset;
		[SerializeField] private float m_fMax3PointAreaDepth;

		/// <summary>
		/// At least 3 samples keep the lerp divisor count-1 above zero in snapVerticesToSphere.
		/// </summary>
		[SerializeField, Min(3)]
		private int m_iVerticesAroundCircleCount = 3;

		#endregion

		#region Public Fields

		public readonly PolygonArea m_o2PointShootArea = new PolygonArea();
		public readonly PolygonArea m_o3PointShootArea = new PolygonArea();

		#endregion

		#region Private Fields

		/// <summary>
		/// These are null before the first run, so comparing them with a float fails and the first
		/// Update always computes the areas.
		/// </summary>
		private float? m_fLastCircleRadius = null;
		private float? m_fLastBoxWidth = null;

		#endregion

		#region Messages

		private void Update()
		{
			updateAreas(false);

		}

		#endregion

		#region Private Methods

		// _bForceRecomputeAreas is used for debug purposes, to avoid dirty checking
		private (Vector2[] aoOrientedVertices, Vector2[] ao3PointVertices) updateAreas(bool _bForceRecomputeAreas = false)
		{
			if (m_o3PointSphere == null || m_o3PointBoxCollider == null)
				return (null, null);

			// depends on what the intended use of the sphere and box.
			float fCircleRadius = m_o3PointSphere.radius;
			float fBoxWidth = m_o3PointBoxCollider.size.z / 2;

			// skip vertices update if no changes has been made.
			if (!_bForceRecomputeAreas && fCircleRadius == m_fLastCircleRadius && fBoxWidth == m_fLastBoxWidth)
				return (null, null);

			// The new values are stored before computing, so the next frame's dirty check compares
			// against them.
			m_fLastCircleRadius = fCircleRadius;
			m_fLastBoxWidth = fBoxWidth;

			// Rotation must be taken into acount.
			Rect oAreaLimits = getOrientedLimitRect();
			Vector2 v2CircleCenter = Utils.posXZ(m_o3PointSphere.transform);
			// The 2-point half-width is the narrower of the box half-depth and half the rect
			// height, pulled in by the offset.
			float fRectLateralLimits = Mathf.Min(fBoxWidth, Mathf.Abs(oAreaLimits.height / 2)) - m_fAreasOffset;
			float fXAxisSign = XAxisSign;
			// This is how far the circle centre lies past the rect's far X edge in the facing
			// direction, clamped to zero. For example, with sign 1, edge 12, offset 0.5 and centre
			// x 13, the result is 13 - 11.5 = 1.5.
			float fRectBackLimit = Mathf.Max(fXAxisSign * (v2CircleCenter.x - (oAreaLimits.x + oAreaLimits.width - fXAxisSign * m_fAreasOffset)), 0);
			(float fRightCutAngle, bool bCutByDepth) = getCircleRectFrontRightCutAngle(fCircleRadius - m_fAreasOffset, fRectLateralLimits, fRectBackLimit);
			(float fLeftCutAngle, float fOrientedRightCutAngle) = getOrientedCutAngles(fRightCutAngle);
			Vector2[] aoOrientedVertices = create2PointLineArea(oAreaLimits, v2CircleCenter, fCircleRadius, fLeftCutAngle, fOrientedRightCutAngle, bCutByDepth);

			m_o2PointShootArea.setVertices(aoOrientedVertices);

			fRectLateralLimits = Mathf.Abs(oAreaLimits.height / 2) - m_fAreasOffset;
			// The 3-point area uses the full rect half-height instead of the box width, and the
			// enlarged radius.
			fRightCutAngle = getCircleRectFrontRightCutAngle(fCircleRadius + m_fAreasOffset, fRectLateralLimits, fRectBackLimit).fCutAngle;
			(fLeftCutAngle, fOrientedRightCutAngle) = getOrientedCutAngles(fRightCutAngle);
			Vector2[] ao3PointVertices = create3PointLineArea(oAreaLimits, v2CircleCenter, fCircleRadius, fLeftCutAngle, fOrientedRightCutAngle);

			m_o3PointShootArea.setVertices(ao3PointVertices);

			return (aoOrientedVertices, ao3PointVertices);
		}

		private float XAxisSign => Mathf.Sign(transform.right.x);

		private (float fLeftLimit, float fRightLimit) getOrientedCutAngles(float _fRightCutAngle)
		{
			float fXAxisSign = XAxisSign;
			// With a cut angle c, the arc spans pi-c to pi+c when facing +X, and -c to c
			// otherwise.
			float fRightCutAngle = fXAxisSign > 0 ? Mathf.PI - _fRightCutAngle : _fRightCutAngle;
			float fLeftCutAngle = fXAxisSign > 0 ? Mathf.PI + _fRightCutAngle : -_fRightCutAngle;
			return (fLeftCutAngle, fRightCutAngle);
		}

		private Rect getOrientedLimitRect()
		{
			// orient points to rotation
			float fXAxisSign = XAxisSign;
			return new Rect(
				m_oShootAreaLimitsRect.x * fXAxisSign,
				m_oShootAreaLimitsRect.y,
				m_oShootAreaLimitsRect.width * fXAxisSign,
				m_oShootAreaLimitsRect.height);
		}

		private Vector2[] create2PointLineArea(in Rect _oAreaLimits, Vector2 _v2CircleCenter, float _fCircleRadius, float _fLeftCutAngle, float _fRightCutAngle, bool _bCutByDepth)
		{
			// The two extra slots hold front corners, which are needed only when the lateral
			// limit, not the depth, ends the arc.
			Vector2[] aoVertices = new Vector2[m_iVerticesAroundCircleCount + (_bCutByDepth ? 0 : 2)];

			snapVerticesToSphere(aoVertices.AsSpan(0, m_iVerticesAroundCircleCount), _v2CircleCenter, _fCircleRadius - m_fAreasOffset, _fLeftCutAngle, _fRightCutAngle);

			if (!_bCutByDepth)
			{
				// Corners at the front X reuse the y of the last and first arc vertices, closing
				// the polygon.
				float fFrontXValue = _oAreaLimits.x + _oAreaLimits.width - m_fAreasOffset * XAxisSign;
				aoVertices[m_iVerticesAroundCircleCount] = new Vector2(fFrontXValue, aoVertices[m_iVerticesAroundCircleCount - 1].y);
				aoVertices[m_iVerticesAroundCircleCount + 1] = new Vector2(fFrontXValue, aoVertices[0].y);
			}

			return aoVertices;
		}

		private Vector2[] create3PointLineArea(in Rect _oAreaLimits, Vector2 _v2CircleCenter, float _fCircleRadius, float _fLeftCutAngle, float _fRightCutAngle)
		{
			// set left edge of shoot zone
			float fTop = _oAreaLimits.yMax - m_fAreasOffset;
			float fDistortedCircleRadius = _fCircleRadius + m_fAreasOffset;
			float fError = 0.001f;
			// The top edge is added only if the top limit exceeds radius times sin of the cut
			// angle by more than 0.001.
			bool bHasTopEdge = (fTop - fDistortedCircleRadius * Mathf.Sin(_fRightCutAngle)) > fError;
			Vector2[] aoVertices = new Vector2[m_iVerticesAroundCircleCount + (bHasTopEdge ? 4 : 2)];

			snapVerticesToSphere(aoVertices.AsSpan(0, m_iVerticesAroundCircleCount), _v2CircleCenter, fDistortedCircleRadius, _fLeftCutAngle, _fRightCutAngle);

			// 3rd rect edge
			float fMiddleAreaClosestCoord = get3PointLineClosestToFieldCenterX();
			// The rect part's depth is measured from the 3-point line's nearest X to the rect x,
			// capped at m_fMax3PointAreaDepth.
			float fDistX = Mathf.Min(m_fMax3PointAreaDepth, Mathf.Abs(fMiddleAreaClosestCoord - _oAreaLimits.x));
			float fRight = fMiddleAreaClosestCoord - XAxisSign * (fDistX - m_fAreasOffset);
			float fBottom = _oAreaLimits.yMin + m_fAreasOffset;

			if (bHasTopEdge)
			{
				// The corners run from the last arc vertex up to the top, across, down and back to
				// the first arc vertex's x, so the winding continues unbroken.
				aoVertices[m_iVerticesAroundCircleCount + 0] = new Vector2(aoVertices[m_iVerticesAroundCircleCount - 1].x, fTop);
				aoVertices[m_iVerticesAroundCircleCount + 1] = new Vector2(fRight, fTop);
				aoVertices[m_iVerticesAroundCircleCount + 2] = new Vector2(fRight, fBottom);
				aoVertices[m_iVerticesAroundCircleCount + 3] = new Vector2(aoVertices[0].x, fBottom);
			}
			else
			{
				aoVertices[m_iVerticesAroundCircleCount + 0] = new Vector2(fRight, fTop);
				aoVertices[m_iVerticesAroundCircleCount + 1] = new Vector2(fRight, fBottom);
			}

			return aoVertices;
		}

		private static void snapVerticesToSphere(Span<Vector2> _aoVertices, Vector2 _v2CircleCenter, float _fCircleRadius, float _fLeftCutAngle, float _fRightCutAngle)
		{
			int iVertexCount = _aoVertices.Length;

			for (int i = 0; i < iVertexCount; i++)
			{
				// With 3 vertices, t is 0, 0.5 and 1, so the left cut, middle and right cut are
				// sampled.
				float fAngle = Mathf.Lerp(_fLeftCutAngle, _fRightCutAngle, i / (float)(iVertexCount - 1));
				_aoVertices[i] = Math2D.getPointInCircle(_v2CircleCenter, _fCircleRadius, fAngle);
			}
		}

		private static (float fCutAngle, bool bCutByDepth) getCircleRectFrontRightCutAngle(float _fCircleRadius, float _fLateralLimit, float _fBackLimit)
		{
			// For example, with radius 4, lateral 2 and back 0, asin(0.5) ≈ 0.52 and acos(0) ≈
			// 1.57. The smaller angle, 0.52, wins and bCutByDepth is false. The Min calls keep the
			// Asin and Acos inputs at or below 1.
			float fCutAngleByLateralLimit = Mathf.Asin(Mathf.Min(_fCircleRadius, _fLateralLimit) / _fCircleRadius);
			float fCutAngleByRearLimit = Mathf.Acos(Mathf.Min(_fCircleRadius, _fBackLimit) / _fCircleRadius);
			return (Mathf.Min(fCutAngleByLateralLimit, fCutAngleByRearLimit), fCutAngleByRearLimit < fCutAngleByLateralLimit);
		}

		private float get3PointLineClosestToFieldCenterX()
		{
			// This gives the X of the circle's edge, one radius from the centre against the facing
			// direction.
			return m_o3PointSphere.transform.position.x - XAxisSign * m_o3PointSphere.radius;
		}
		#endregion
	}
}
