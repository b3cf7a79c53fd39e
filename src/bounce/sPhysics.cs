/*
 * Wraps Unity physics queries in static methods that store their results in shared static fields
 * instead of returning them. Single-hit casts update point, normal and hitCollider only on a hit,
 * so these keep stale values after a miss. The "All" casts replace aoAllHits and can fill
 * aiHitsOrder with indices sorted by distance. The multi-sphere casts rebuild multiCastHitInfos.
 * Callers must read these fields before the next query overwrites them. The class also holds pure
 * geometry tests: a segment against a plane, and two moving spheres.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
	public class sPhysics : MonoBehaviour {
		public static Vector3 normal;
		public static Vector3 point;
		public static Collider hitCollider;
		public static RaycastHit hitInfo;

		/// <summary>
		/// The capacity of 10 is only the starting size, and the list grows as needed.
		/// </summary>
		public static List<RaycastHit> multiCastHitInfos = new List<RaycastHit> (10);

		public const int MAX_HITS = 50;
		/// <summary>
		/// Replaced by each sphereLinecastAll or capsulecastAll call, and null before the first
		/// one.
		/// </summary>
		public static RaycastHit[] aoAllHits;
		/// <summary>
		/// Indices into aoAllHits, nearest first. This is refreshed only when a cast asks for
		/// ordering; otherwise it holds indices from an earlier call.
		/// </summary>
		public static List<int> aiHitsOrder = new List<int> (30);
		/// <summary>
		/// Squared distances kept in the same order as aiHitsOrder.
		/// </summary>
		static List<float> afHitsSqrDistances = new List<float> (30);

		/// <summary>
		/// iLayer goes to Physics.Raycast as a layer mask, so it must be a bit set such as
		/// LayerManager's ms_iMask fields, not a layer index.
		/// </summary>
		public static bool raycast (Ray _oRay, float _fDistance, int iLayer) {
			if (Physics.Raycast (_oRay, out hitInfo, _fDistance, iLayer)) {
				point = hitInfo.point;
				normal = hitInfo.normal;	
				hitCollider = hitInfo.collider;	
				return true;					
			}
			return false;
		}

		public static bool raycast (Vector3 vFrom, Vector3 vDirection, int iLayer) {
			if (Physics.Raycast(new Ray(vFrom, vDirection), out hitInfo, Mathf.Infinity, iLayer))	{
				point = hitInfo.point;
				normal = hitInfo.normal;
				hitCollider = hitInfo.collider;
				return true;
			}
			return false;
		}

		/// <summary>
		/// With no mask or distance, the ray has infinite range against the default raycast layers.
		/// </summary>
		public static bool raycast (Vector3 vFrom, Vector3 vDirection) {
			if (Physics.Raycast(new Ray(vFrom, vDirection), out hitInfo))	{
				point = hitInfo.point;
				normal = hitInfo.normal;
				hitCollider = hitInfo.collider;
				return true;
			}
			return false;
		}

		public static bool raycast (Vector3 vFrom, Vector3 vDirection, float _fDistance, int iLayer)	{
			if (Physics.Raycast(new Ray(vFrom, vDirection), out hitInfo, _fDistance, iLayer))	{
				point = hitInfo.point;
				normal = hitInfo.normal;
				hitCollider = hitInfo.collider;
				return true;
			}
			return false;
		}

		public static bool verticalLinecast (Vector3 vCenter, float fHalfHeight, int iLayer)
		{
			// Casts straight down through vCenter; for example, center y=2 with half height 1
			// tests from y=3 to y=1.
			if (Physics.Linecast (vCenter + new Vector3 (0, fHalfHeight, 0), vCenter + new Vector3 (0, -fHalfHeight, 0), out hitInfo, iLayer))
			{
				point = hitInfo.point;
				normal = hitInfo.normal;	
				hitCollider = hitInfo.collider;	
				return true;					
			}
			return false;
		}

		public static bool linecast (Vector3 vFrom, Vector3 vTo, int iLayer)
		{
			if (Physics.Linecast (vFrom, vTo, out hitInfo, iLayer))
			{
				point = hitInfo.point;
				normal = hitInfo.normal;
				hitCollider = hitInfo.collider;
				return true;
			}
			return false;
		}

		public static bool sphereLinecast (Vector3 vFrom, Vector3 vTo, float _fRadius, int iLayer)
		{
			Vector3 vDirection = vTo - vFrom;
			// The cast distance is the segment length, so the sweep stops at vTo.
			if (Physics.SphereCast (vFrom, _fRadius, vDirection, out hitInfo, vDirection.magnitude, iLayer)) {
				point = hitInfo.point;
				normal = hitInfo.normal;
				hitCollider = hitInfo.collider;
				return true;
			}
			return false;
		}

		//order hits by distance
		private static void orderHits (Vector3 _vOrigin)
		{
			// Insertion sort by squared distance from the origin, which keeps the order without
			// square roots. Hits at distances 5, 2, 9 give the order 0, then 1 before 0, then 1,
			// 0, 2.
			aiHitsOrder.Clear ();
			afHitsSqrDistances.Clear ();
			bool bInserted = false;
			float fDistance;
			//go reordering all hits 
			for (int i = 0; i < aoAllHits.Length; i++) {
				fDistance = Vector3.SqrMagnitude (_vOrigin - aoAllHits [i].point);
				bInserted = false;
				for (int j = 0; j < i; j++) {
					// The strict comparison keeps hits at equal distances in their original order.
					if (fDistance < afHitsSqrDistances [j]) {
						//insert new distance in our sorted distance list
						aiHitsOrder.Insert (j, i);
						afHitsSqrDistances.Insert (j, fDistance);
						bInserted = true;
						break;
					}
				}
				if (!bInserted) {
					//not inserted we add it at the end
					aiHitsOrder.Add (i);
					afHitsSqrDistances.Add (fDistance);
				}
			}
		}

		public static bool sphereLinecastAll (Vector3 vFrom, Vector3 vTo, float _fRadius, int iLayer, bool _bOrderHits = false)
		{
			Vector3 vDirection = vTo - vFrom;
			// With ordering off, aiHitsOrder keeps its indices from an earlier call.
			aoAllHits = Physics.SphereCastAll (vFrom, _fRadius, vDirection, vDirection.magnitude, iLayer);
			if (_bOrderHits) {
				orderHits (vFrom);
			}
			return aoAllHits.Length != 0;
		}

		public static bool capsulecast (Vector3 vUp, Vector3 vDown, float _fRadius, Vector3 _vDirection,
			float _fDistance, int iLayer)
		{
			if (Physics.CapsuleCast (vUp, vDown, _fRadius, _vDirection, out hitInfo, _fDistance, iLayer))
			{
				point = hitInfo.point;
				normal = hitInfo.normal;
				hitCollider = hitInfo.collider;
				return true;
			}
			return false;
		}

		public static bool capsulecastAll (Vector3 vUp, Vector3 vDown, float _fRadius, Vector3 _vDirection,
			float _fDistance, int iLayer, bool _bOrderHits = false)
		{
			aoAllHits = Physics.CapsuleCastAll (vUp, vDown, _fRadius, _vDirection, _fDistance, iLayer);
			if (_bOrderHits) {
				// Distances are measured from vDown, the second capsule end.
				orderHits (vDown);
			}
			return aoAllHits.Length != 0;
		}		

		public static bool verticalSphereLinecast (Vector3 _vPosition, float _fRadius, int _iLayer)
		{
			// Sweeps from 700 units above to 700 units below the position, so only hits in that
			// vertical range are found.
			return sPhysics.sphereLinecast (_vPosition + Vector3.up * 700f, _vPosition - Vector3.up * 700f, _fRadius, _iLayer);
		}

		public static bool multiSphereCast (Vector3 _vP1, Vector3 _vP2, int _iSpheres, float _fRadius, Vector3 _vDirection, float _fDistance, int _iLayer)
		{
			multiCastHitInfos.Clear ();
			// Spreads the sphere origins evenly from _vP1 to _vP2, both ends included. For
			// example, 3 spheres between x=0 and x=10 start at 0, 5 and 10.
			Vector3 vStep = (_vP2 - _vP1) / (_iSpheres - 1);
			for (int i = 0; i < _iSpheres; i++) {
				if (Physics.SphereCast (_vP1 + vStep * i, _fRadius, _vDirection, out hitInfo, _fDistance, _iLayer)) {
					// Each sphere that hits adds its own hit, so the same collider can appear
					// several times.
					multiCastHitInfos.Add (hitInfo);
				}
			}
			return multiCastHitInfos.Count > 0;
		}

		public static bool multiSphereCastInSegments (Vector3 _vP1, Vector3 _vP2, Vector3 _vP3, Vector3 _vP4, int _iSpheres, float _fRadius, Vector3 _vDirection, float _fDistance, int _iLayer, float _fMaxSegmentLength = 75)
		{
			multiCastHitInfos.Clear ();
			// Integer truncation sets the segment count: distance 200 with the default 75 gives 2,
			// and any distance under 75 gives 1.
			int iNumSegments = (int)(_fDistance / _fMaxSegmentLength);
			if (iNumSegments == 0) {
				iNumSegments = 1;

			}
			// Segment origins step from _vP1 toward _vP3 without reaching it. Each segment repeats
			// the _vP1-to-_vP2 spread and casts only _fMaxSegmentLength.
			Vector3 vStepSegments = (_vP3 - _vP1) / iNumSegments;
			for (int iNumSegment = 0; iNumSegment < iNumSegments; iNumSegment++)
			{
				Vector3 vOrigin = _vP1 + vStepSegments * iNumSegment;
				Vector3 vStep = (_vP2 - _vP1) / (_iSpheres - 1);
				for (int i = 0; i < _iSpheres; i++) {
					if (Physics.SphereCast (vOrigin + vStep * i, _fRadius, _vDirection, out hitInfo, _fMaxSegmentLength, _iLayer)) {
						multiCastHitInfos.Add (hitInfo);
					}
				}
			}
			return multiCastHitInfos.Count > 0;
		}

		public static bool lineVSplane (Vector3 _v1, Vector3 _v2, Plane _oPlane, float _fMaxDistance, out Vector3 _vResult)
		{
			// Ray normalizes the direction, so fDistance is in world units from _v1, and the hit
			// may lie past _v2. Plane.Raycast returns false for a ray that is parallel to the
			// plane or points away from it.
			Ray oRay = new Ray (_v1, _v2 - _v1);
			float fDistance;
			if (_oPlane.Raycast (oRay, out fDistance) && fDistance < _fMaxDistance) {
				_vResult = oRay.GetPoint (fDistance);
				return true;
			}
			_vResult = Vector3.zero;
			return false;
		}

		static bool QuadraticFormula(float a, float b, float c)
		{
			// Only tests for a non-negative discriminant, meaning a*t^2+b*t+c=0 has real roots; it
			// computes no root.
			if (b*b- 4.0f*a*c >= 0.0f)
				return true;
			else
				return false;
		}

		public static bool sphereSphereSweep(float ra, Vector3 a0, Vector3 a1, float rb, Vector3 b0, Vector3 b1)
		{
			// The spheres move linearly over t in 0..1. Their separation is vC+vD*t, and contact
			// at |vC+vD*t|^2 = rab^2 is the quadratic fA*t^2+fB*t+fC=0.
			Vector3 vA = a1 - a0;
			Vector3 vB = b1 - b0;

			Vector3 vC = b0 - a0;
			Vector3 vD = vB - vA;
			float rab = ra + rb;

			float fA = Vector3.Dot(vD, vD);
			float fB = 2 * Vector3.Dot(vD, vC);
			float fC = Vector3.Dot(vC, vC) - rab * rab;

			//if already intersects, return true
			if(Vector3.Dot(vC, vC) <= rab*rab)
			{
				// Because overlap at t=0 returns here, fC is positive below.
				return true;
			}

			//low speed collider Vs high speed collider
			if(fA > 0.0f && QuadraticFormula(fA, fB, fC))
			{
				// t0 is the smaller root, the first contact. With fC positive, both roots share a
				// sign, so a negative t0 means no contact ahead. Example: a at rest at the origin,
				// b moving from x=5 to x=1, both with radius 1: fA=16, fB=-40, fC=21, and
				// t0=(40-16)/32=0.75, a hit.
				float t0 = (-fB - Mathf.Sqrt(fB * fB - 4.0f * fA * fC)) / (2.0f * fA);
				if (t0 >= 0.0f && t0 <= 1.0f)
					return true;
			}

			// An fA of 0 means equal velocities, so the distance never changes.
			return false;
		}


	}
}
