using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace bounce
{
	public static class Math2D
	{
        //-------------------------------------------------------------------
        public static float projectPointInLineDistance(Vector2 _v2Point, Vector2 _v2LineStart, Vector2 _v2LineDirection)
        {
            return Vector2.Dot(_v2Point - _v2LineStart, _v2LineDirection);
        }

        //-------------------------------------------------------------------
        static public Vector2? getLineIntersection(Vector2 _v2Line1Point1, Vector2 _v2Line1Point2, Vector2 _v2Line2Point1, Vector2 _v2Line2Point2)
        {
            Vector2? v2Intersection = null;

            Vector2 v2Line1 = _v2Line1Point1 - _v2Line1Point2;
            Vector2 v2Line2 = _v2Line2Point1 - _v2Line2Point2;

            float fDenominator = v2Line1.x * v2Line2.y - v2Line1.y * v2Line2.x;

            if (!Mathf.Approximately(fDenominator, 0.0f))
            {
                float fLine1Det = _v2Line1Point1.x * _v2Line1Point2.y - _v2Line1Point1.y * _v2Line1Point2.x;
                float fLine2Det = _v2Line2Point1.x * _v2Line2Point2.y - _v2Line2Point1.y * _v2Line2Point2.x;
                v2Intersection = new Vector2((fLine1Det * v2Line2.x - v2Line1.x * fLine2Det) / fDenominator,
                                             (fLine1Det * v2Line2.y - v2Line1.y * fLine2Det) / fDenominator);
            }

            return v2Intersection;
        }

        //-------------------------------------------------------------------
        static public float getSqrDistanceToSegment(Vector2 _v2Position, Vector2 _v2StartPoint, Vector2 _v2EndPoint)
        {
            Vector2 v2Direction = _v2EndPoint - _v2StartPoint;
            Vector2 v2SegmentDirection = v2Direction.normalized;
            float fSegmentLength = v2Direction.magnitude;

            return getSqrDistanceToSegment(_v2Position, _v2StartPoint, _v2EndPoint, v2SegmentDirection, fSegmentLength);
        }

        //-------------------------------------------------------------------
        static public float getSqrDistanceToSegment(Vector2 _v2Position, Vector2 _v2StartPoint, Vector2 _v2EndPoint, Vector2 _v2SegmentDirection, float _fSegmentLength)
        {
            return _v2Position.sqrDistance(getClosestPointInSegment(_v2Position, _v2StartPoint, _v2EndPoint, _v2SegmentDirection, _fSegmentLength));
        }

        //-------------------------------------------------------------------
        static public Vector2 getClosestPointInSegment(Vector2 _v2Position, Vector2 _v2StartPoint, Vector2 _v2EndPoint)
        {
            Vector2 v2Direction = _v2EndPoint - _v2StartPoint;
            Vector2 v2SegmentDirection = v2Direction.normalized;
            float fSegmentLength = v2Direction.magnitude;

            return getClosestPointInSegment(_v2Position, _v2StartPoint, _v2EndPoint, v2SegmentDirection, fSegmentLength);
        }

        //-------------------------------------------------------------------
        static public Vector2 getClosestPointInSegment(Vector2 _v2Position, Vector2 _v2StartPoint, Vector2 _v2EndPoint, Vector2 _v2SegmentDirection, float _fSegmentLength)
        {
            Vector2 v2Return;

            float fDistanceProjection = projectPointInLineDistance(_v2Position, _v2StartPoint, _v2SegmentDirection);
            if (fDistanceProjection <= 0)
            {
                v2Return = _v2StartPoint;
            }
            else if (fDistanceProjection >= _fSegmentLength)
            {
                v2Return = _v2EndPoint;
            }
            else
            {
                v2Return = _v2StartPoint + _v2SegmentDirection * fDistanceProjection;
            }

            return v2Return;
        }

        //-------------------------------------------------------------------
        static public (Vector2, Vector2) getPointsAroundRadius(Vector2 _v2Point, Vector2 _v2Center, float _fRadius)  
        {
            Vector2 v2Offset = _v2Point - _v2Center;

            float fAcos = Mathf.Acos(Mathf.Clamp(_fRadius / v2Offset.magnitude, -1, 1));
            Vector2 v2Left = _v2Center + _fRadius * v2Offset.rotateCounterClockwiseRadians(fAcos).normalized;
            Vector2 v2Right = _v2Center + _fRadius * v2Offset.rotateCounterClockwiseRadians(-fAcos).normalized;

            return (v2Left, v2Right);
        }

        //-------------------------------------------------------------------
        static public Vector2 getPointInCircle(Vector2 _v2Center, float _fRadius, float _fAngleRadians)
        {
            return new Vector2(_v2Center.x + _fRadius * Mathf.Cos(_fAngleRadians), _v2Center.y + _fRadius * Mathf.Sin(_fAngleRadians));
        }

        //-------------------------------------------------------------------
        public static Vector2 getPointInUnitCircle(float _fAngleRadians)
        {
            return new Vector2(Mathf.Cos(_fAngleRadians), Mathf.Sin(_fAngleRadians));
        }

        //-------------------------------------------------------------------
        static public float? getDistanceToCircleInLine(Vector2 _v2LineStart, Vector2 _v2LineDirection, Vector2 _v2CircleCenter, float _fRadius)
        {
            float? fDistance = null;

            float fNearestDistance = projectPointInLineDistance(_v2CircleCenter, _v2LineStart, _v2LineDirection);
            float fSqrDistanceToCircleCenter = (_v2LineStart + _v2LineDirection * fNearestDistance).sqrDistance(_v2CircleCenter);
            if (fSqrDistanceToCircleCenter <= _fRadius * _fRadius)
            {
                float fAsin = Mathf.Asin(Mathf.Sqrt(fSqrDistanceToCircleCenter) / _fRadius);
                float cosLenght = _fRadius * Mathf.Cos(fAsin);
                fDistance = fNearestDistance - cosLenght;
            }

            return fDistance;
        }
    }
}
