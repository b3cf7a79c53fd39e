using UnityEngine;

namespace bounce
{
    public static class Extensions
    {
        /// <summary>
        /// At least two digits, e.g. "05".
        /// </summary>
        public static string toString2(this int _i)
        {
            return _i.ToString("00");
        }

        public static bool hasIndex<T>(this T[] _ao, int _iIndex)
        {
            return _ao != null && _iIndex >= 0 && _iIndex < _ao.Length;
        }

        /// <summary>
        /// Sets the scale the transform has in the world, whatever its parents' scales.
        /// </summary>
        public static void setGlobalScale(this Transform _o, Vector3 _vScale)
        {
            Vector3 vParent = _o.parent != null ? _o.parent.lossyScale : Vector3.one;
            _o.localScale = new Vector3(_vScale.x / vParent.x, _vScale.y / vParent.y, _vScale.z / vParent.z);
        }

        /// <summary>
        /// The velocity after slowing down by _fDeceleration for _fTime seconds; it stops at zero
        /// and never turns back.
        /// </summary>
        public static Vector3 applyAcceleration(this Vector3 _vVelocity, float _fDeceleration, float _fTime)
        {
            float fSpeed = _vVelocity.magnitude;
            return fSpeed > 0f ? _vVelocity * (Mathf.Max(0f, fSpeed - _fDeceleration * _fTime) / fSpeed) : _vVelocity;
        }

        public static Vector2 rotateCounterClockwiseRadians(this Vector2 _v, float _fRadians)
        {
            float fCos = Mathf.Cos(_fRadians), fSin = Mathf.Sin(_fRadians);
            return new Vector2(_v.x * fCos - _v.y * fSin, _v.x * fSin + _v.y * fCos);
        }

        /// <summary>
        /// 1 when the circle lies inside the closed shape whose corners are _avShape, -1 when it
        /// lies outside, 0 when it crosses its border.
        /// </summary>
        public static int isCircleInsideShape(this Vector2[] _avShape, Vector2 _vCenter, float _fRadius)
        {
            bool bInside = false;
            float fNearestSqr = float.MaxValue;
            for (int i = 0, j = _avShape.Length - 1; i < _avShape.Length; j = i++)
            {
                Vector2 a = _avShape[i], b = _avShape[j];
                if ((a.y > _vCenter.y) != (b.y > _vCenter.y) && _vCenter.x < (b.x - a.x) * (_vCenter.y - a.y) / (b.y - a.y) + a.x) bInside = !bInside;
                fNearestSqr = Mathf.Min(fNearestSqr, Utils.getSqrDistanceToSegment(_vCenter, a, b));
            }
            if (fNearestSqr < _fRadius * _fRadius) return 0;
            return bInside ? 1 : -1;
        }
    }
}
