/*
 * Static helpers that convert between 2D and 3D vectors, measure distances and angles, handle
 * lists and flags, and wrap object, animator and UI calls. The XZ helpers are built from xz and
 * toVector3xz, so they drop the height on the way in and give back height 0, or keep the source's
 * height where stated. rotateTowards and rotateClockwiseXZ both go through signedAngle and
 * rotateClockwise, which use the same clockwise sign. The random geometry reads values from
 * RandomUtils streams, and each call uses up draws from the stream it names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace bounce
{
    /// <summary>
    /// Plain helpers for vectors, angles, collections and objects. On the XZ plane x stays x and z
    /// becomes y; "clockwise" is seen from above, so a positive signed angle turns clockwise.
    /// </summary>
    public static class Utils
    {
        // ================================================================ //
        // VECTORS
        // ================================================================ //

        public static Vector3 toVector3xz(this Vector2 _v) { return new Vector3(_v.x, 0f, _v.y); }
        public static Vector3 toVector3xy(this Vector2 _v) { return new Vector3(_v.x, _v.y, 0f); }
        public static Vector2 xz(this Vector3 _v) { return new Vector2(_v.x, _v.z); }
        public static Vector2 posXZ(this Transform _o) { return _o.position.xz(); }
        public static float posX(this Component _o) { return _o.transform.position.x; }
        /// <summary>
        /// Unlike posX this is not an extension method, so it is called as Utils.posY(component).
        /// </summary>
        public static float posY(Component _o) { return _o.transform.position.y; }

        /// <summary>
        /// Transform.position returns a copy of a struct, so the y change goes into a local copy
        /// that is then assigned back.
        /// </summary>
        public static void setPositionY(this Transform _o, float _fY)
        {
            Vector3 v = _o.position;
            v.y = _fY;
            _o.position = v;
        }

        public static float distance(float _a, float _b) { return Mathf.Abs(_a - _b); }
        public static float distance(Vector2 _a, Vector2 _b) { return (_a - _b).magnitude; }
        public static float distance(Vector3 _a, Vector3 _b) { return (_a - _b).magnitude; }
        /// <summary>
        /// Skips the square root, so compare the result against a squared threshold.
        /// </summary>
        public static float sqrDistance(this Vector2 _a, Vector2 _b) { return (_a - _b).sqrMagnitude; }
        public static float sqrDistance(Vector3 _a, Vector3 _b) { return (_a - _b).sqrMagnitude; }
        /// <summary>
        /// Height is ignored: (0,5,0) and (3,-2,4) become (0,0) and (3,4), giving 5.
        /// </summary>
        public static float distanceXZ(this Vector3 _a, Vector3 _b) { return (_a.xz() - _b.xz()).magnitude; }
        public static float sqrDistanceXZ(this Vector3 _a, Vector3 _b) { return (_a.xz() - _b.xz()).sqrMagnitude; }

        public static Vector3 clamp(Vector3 _v, Vector3 _vMin, Vector3 _vMax)
        {
            return new Vector3(Mathf.Clamp(_v.x, _vMin.x, _vMax.x), Mathf.Clamp(_v.y, _vMin.y, _vMax.y), Mathf.Clamp(_v.z, _vMin.z, _vMax.z));
        }

        /// <summary>
        /// These turn the vector 90 degrees and keep its length: forward (0,1) gives left (-1,0)
        /// and right (1,0).
        /// </summary>
        public static Vector2 getLeft(Vector2 _v) { return new Vector2(-_v.y, _v.x); }
        public static Vector2 getRight(Vector2 _v) { return new Vector2(_v.y, -_v.x); }

        // ================================================================ //
        // ANGLES
        // ================================================================ //

        /// <summary>
        /// Degrees from _vFrom to _vTo, positive when _vTo lies clockwise.
        /// </summary>
        public static float signedAngle(this Vector2 _vFrom, Vector2 _vTo) { return -Vector2.SignedAngle(_vFrom, _vTo); }
        /// <summary>
        /// Always 0 to 180, so it does not say which side _vTo is on.
        /// </summary>
        public static float unsignedAngle(Vector2 _vFrom, Vector2 _vTo) { return Vector2.Angle(_vFrom, _vTo); }

        /// <summary>
        /// This is the rotation matrix with the angle negated: (0,1) turned by 90 gives (1,0). So
        /// rotateClockwise(v, v.signedAngle(w)) lines v up with w.
        /// </summary>
        public static Vector2 rotateClockwise(this Vector2 _v, float _fDegrees)
        {
            float fRadians = _fDegrees * Mathf.Deg2Rad, fCos = Mathf.Cos(fRadians), fSin = Mathf.Sin(fRadians);
            return new Vector2(_v.x * fCos + _v.y * fSin, -_v.x * fSin + _v.y * fCos);
        }

        public static Vector3 rotateClockwiseXZ(this Vector3 _v, float _fDegrees)
        {
            Vector2 vXZ = _v.xz().rotateClockwise(_fDegrees);
            return new Vector3(vXZ.x, _v.y, vXZ.y);
        }

        /// <summary>
        /// With the up axis, positive degrees turn (0,0,1) to (1,0,0), the same sense as
        /// rotateClockwiseXZ.
        /// </summary>
        public static Vector3 rotateAroundAxis(this Vector3 _v, Vector3 _vAxis, float _fDegrees) { return Quaternion.AngleAxis(_fDegrees, _vAxis) * _v; }

        /// <summary>
        /// Turns _vFrom toward _vTo by at most _fMaxDegrees, keeping its length.
        /// </summary>
        public static Vector2 rotateTowards(Vector2 _vFrom, Vector2 _vTo, float _fMaxDegrees)
        {
            // The signed angle is the shorter turn, from -180 to 180. For example, from (1,0)
            // toward (0,-1) it is 90, so a 30-degree limit turns the vector 30 degrees clockwise.
            float fAngle = _vFrom.signedAngle(_vTo);
            return _vFrom.rotateClockwise(Mathf.Clamp(fAngle, -_fMaxDegrees, _fMaxDegrees));
        }

        // ================================================================ //
        // GEOMETRY
        // ================================================================ //

        public static float getSqrDistanceToSegment(Vector2 _vPoint, Vector2 _vStart, Vector2 _vEnd)
        {
            Vector2 vSegment = _vEnd - _vStart;
            float fLengthSqr = vSegment.sqrMagnitude;
            // t is the projection of the point onto the segment as a fraction of its length,
            // clamped so the nearest point stays on the segment. For the segment (0,0)-(2,0), the
            // point (1,1) gives t = 0.5 and a squared distance of 1. The point (3,1) gives 1.5,
            // clamped to 1, and a squared distance of 2. A zero-length segment measures from its
            // start.
            float t = fLengthSqr > 0f ? Mathf.Clamp01(Vector2.Dot(_vPoint - _vStart, vSegment) / fLengthSqr) : 0f;
            return (_vStart + vSegment * t - _vPoint).sqrMagnitude;
        }

        public static float getDistanceToSegment(Vector2 _vPoint, Vector2 _vStart, Vector2 _vEnd) { return Mathf.Sqrt(getSqrDistanceToSegment(_vPoint, _vStart, _vEnd)); }

        /// <summary>
        /// Whether segments A and B cross, and where.
        /// </summary>
        public static bool isIntersecting(Vector2 _vA1, Vector2 _vA2, Vector2 _vB1, Vector2 _vB2, out Vector2 _vIntersection)
        {
            // Whenever the method returns false, the output stays at zero.
            _vIntersection = Vector2.zero;
            Vector2 vA = _vA2 - _vA1, vB = _vB2 - _vB1;
            // This is the cross product of the two directions. Zero means the segments are
            // parallel, so collinear overlapping segments also return false.
            float fDenominator = vA.x * vB.y - vA.y * vB.x;
            if (Mathf.Approximately(fDenominator, 0f)) return false;
            Vector2 vStarts = _vB1 - _vA1;
            // t is the position along A and u the position along B. Both must lie in [0,1], with
            // endpoints included. For A (0,0)-(2,2) and B (0,2)-(2,0): the denominator is -8, t =
            // u = 0.5, and the crossing is (1,1).
            float t = (vStarts.x * vB.y - vStarts.y * vB.x) / fDenominator;
            float u = (vStarts.x * vA.y - vStarts.y * vA.x) / fDenominator;
            if (t < 0f || t > 1f || u < 0f || u > 1f) return false;
            _vIntersection = _vA1 + vA * t;
            return true;
        }

        public static bool isPointInCircle(Vector2 _vCenter, float _fRadius, Vector2 _vPoint) { return (_vPoint - _vCenter).sqrMagnitude <= _fRadius * _fRadius; }

        /// <summary>
        /// A point between the two radii around _vCenter, uniform over that ring; _sSeed names the
        /// random stream of RandomUtils (none: the engine's).
        /// </summary>
        public static Vector2 randomPointInAnnulus(Vector2 _vCenter, float _fMinRadius, float _fMaxRadius, string _sSeed = null)
        {
            float fAngle = RandomUtils.value(_sSeed) * 2f * Mathf.PI;
            float fMinSqr = _fMinRadius * _fMinRadius, fMaxSqr = _fMaxRadius * _fMaxRadius;
            // Taking the square root of a uniform value between the squared radii spreads points
            // evenly by area. For radii 1 and 3, a draw of 0.5 gives sqrt(5), about 2.24, not 2,
            // so the outer part of the ring gets its larger share.
            float fRadius = Mathf.Sqrt(fMinSqr + RandomUtils.value(_sSeed) * (fMaxSqr - fMinSqr));
            return _vCenter + new Vector2(Mathf.Cos(fAngle), Mathf.Sin(fAngle)) * fRadius;
        }

        public static Vector2 randomPointInCircle(Vector2 _vCenter, float _fRadius, string _sSeed = null) { return randomPointInAnnulus(_vCenter, 0f, _fRadius, _sSeed); }

        /// <summary>
        /// A random unit direction on the XZ plane, at most 90 degrees from _vAround.
        /// </summary>
        public static Vector3 randomDirectionXZ(Vector3 _vAround)
        {
            // A direction with no XZ part falls back to +x. Height is ignored, and the result is a
            // unit vector with y = 0.
            Vector2 vAround = _vAround.xz().sqrMagnitude > 0f ? _vAround.xz().normalized : Vector2.right;
            return vAround.rotateClockwise(RandomUtils.range(-90f, 90f)).toVector3xz();
        }

        // ================================================================ //
        // NUMBERS
        // ================================================================ //

        public static bool approximately(this float _a, float _b, float _fEpsilon = 0.0001f) { return Mathf.Abs(_a - _b) <= _fEpsilon; }
        /// <summary>
        /// Both ends are included. If min is greater than max, the result is always false.
        /// </summary>
        public static bool isBetween(float _f, float _fMin, float _fMax) { return _f >= _fMin && _f <= _fMax; }
        public static bool isBetween(int _i, int _iMin, int _iMax) { return _i >= _iMin && _i <= _iMax; }

        /// <summary>
        /// Whether _f lies in the range [x, y].
        /// </summary>
        public static bool contains(Vector2 _vRange, float _f) { return isBetween(_f, _vRange.x, _vRange.y); }

        /// <summary>
        /// True with the given probability (0 to 1).
        /// </summary>
        public static bool evaluateProbability(float _fProbability) { return RandomUtils.value() < _fProbability; }

        // ================================================================ //
        // COLLECTIONS AND FLAGS
        // ================================================================ //

        public static bool isNullOrEmpty(this string _s) { return string.IsNullOrEmpty(_s); }
        /// <summary>
        /// A null collection counts as empty.
        /// </summary>
        public static bool isNullOrEmpty<T>(this ICollection<T> _ao) { return _ao == null || _ao.Count == 0; }
        /// <summary>
        /// A null array gives false. Matching uses each element's Equals.
        /// </summary>
        public static bool contains<T>(this T[] _ao, T _o) { return _ao != null && Array.IndexOf(_ao, _o) >= 0; }
        /// <summary>
        /// HasFlag is true when every bit of _eFlag is set, so a zero flag is always contained.
        /// </summary>
        public static bool contains<T>(this T _eFlags, T _eFlag) where T : struct, Enum { return _eFlags.HasFlag(_eFlag); }
        public static List<T> toList<T>(this T[] _ao) { return new List<T>(_ao); }
        public static List<T> copy<T>(List<T> _ao) { return new List<T>(_ao); }
        /// <summary>
        /// On an empty list RemoveAt(-1) throws ArgumentOutOfRangeException.
        /// </summary>
        public static void removeLast<T>(List<T> _ao) { _ao.RemoveAt(_ao.Count - 1); }

        public static void addIfNotContains<T>(this List<T> _ao, T _o)
        {
            // Contains scans the whole list, so the cost grows with its length.
            if (!_ao.Contains(_o)) _ao.Add(_o);
        }

        public static void addIfNotNull<T>(this List<T> _ao, T _o) where T : class
        {
            if (_o != null) _ao.Add(_o);
        }

        /// <summary>
        /// Grows or shrinks _aoTarget to the length of _aoSource; added entries are new.
        /// </summary>
        public static void ensureSameListLength<T1, T2>(List<T1> _aoSource, List<T2> _aoTarget) where T2 : new()
        {
            while (_aoTarget.Count < _aoSource.Count) _aoTarget.Add(new T2());
            // Cuts the tail and keeps the first entries unchanged, so the entries still paired
            // with the source keep their data.
            if (_aoTarget.Count > _aoSource.Count) _aoTarget.RemoveRange(_aoSource.Count, _aoTarget.Count - _aoSource.Count);
        }

        // ================================================================ //
        // OBJECTS
        // ================================================================ //

        public static T clone<T>(this T _oOriginal, Transform _oParent = null, bool _bWorldPositionStays = false) where T : Object
        {
            return Object.Instantiate(_oOriginal, _oParent, _bWorldPositionStays);
        }

        public static void destroy(this Object _o, float _fDelay = 0f, bool _bImmediate = false)
        {
            // Unity's overloaded == also treats already destroyed objects as null, so a second
            // call returns here.
            if (_o == null) return;
            // DestroyImmediate ignores _fDelay.
            if (_bImmediate) Object.DestroyImmediate(_o);
            else Object.Destroy(_o, _fDelay);
        }

        /// <summary>
        /// Plays the animator state; with _bRestart it starts again at _fNormalizedTime even when it
        /// is already the current state.
        /// </summary>
        public static void play(Animator _oAnimator, string _sAnimation, bool _bRestart = true, int _iLayer = -1, float _fNormalizedTime = 0f)
        {
            // A layer of -1 plays the first state found with that name.
            if (_bRestart) _oAnimator.Play(_sAnimation, _iLayer, _fNormalizedTime);
            else _oAnimator.Play(_sAnimation, _iLayer);
        }

        /// <summary>
        /// offsetMax.y is measured upward from the top anchor, so a top inset of 10 is stored as
        /// -10. offsetMin.y takes the bottom inset as given.
        /// </summary>
        public static void setTop(RectTransform _oRect, float _fTop) { _oRect.offsetMax = new Vector2(_oRect.offsetMax.x, -_fTop); }
        public static void setBottom(RectTransform _oRect, float _fBottom) { _oRect.offsetMin = new Vector2(_oRect.offsetMin.x, _fBottom); }
    }
}
