using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace bounce
{
    /// <summary>
    /// Helpers over the engine's objects and math: hierarchies, behaviours, curves, frames of
    /// reference and debug drawing.
    /// </summary>
    public static class UnityUtils
    {
        /// <summary>
        /// 1 / Time.fixedDeltaTime, set by initialize.
        /// </summary>
        public static float m_fFixedDeltaTimeInverse;

        public static void initialize()
        {
            m_fFixedDeltaTimeInverse = 1f / Time.fixedDeltaTime;
        }

        // ================================================================ //
        // VECTORS
        // ================================================================ //

        public static Vector2 toVector2xz(this Vector3 _v) { return new Vector2(_v.x, _v.z); }
        public static Vector2 toVector2zy(this Vector3 _v) { return new Vector2(_v.z, _v.y); }
        public static Vector2 toVector2xy(this Vector3 _v) { return new Vector2(_v.x, _v.y); }
        public static Vector3 toYAt(this Vector3 _v, float _fY) { return new Vector3(_v.x, _fY, _v.z); }
        public static Vector3 toVector3(this Color _c) { return new Vector3(_c.r, _c.g, _c.b); }
        public static bool isZero(this Vector2 _v) { return _v.x == 0f && _v.y == 0f; }
        public static bool isZero(this Vector3 _v) { return _v.x == 0f && _v.y == 0f && _v.z == 0f; }

        public static float absolute(this float _f) { return Mathf.Abs(_f); }
        public static float difference(float _a, float _b) { return Mathf.Abs(_a - _b); }
        public static float interpolate(float _a, float _b, float _t) { return Mathf.Lerp(_a, _b, _t); }
        public static Vector3 interpolate(Vector3 _a, Vector3 _b, float _t) { return Vector3.Lerp(_a, _b, _t); }

        /// <summary>
        /// Maps _f from [_fFromMin, _fFromMax] to [_fToMin, _fToMax], without clamping.
        /// </summary>
        public static float map(float _f, float _fFromMin, float _fFromMax, float _fToMin, float _fToMax)
        {
            return _fToMin + (_f - _fFromMin) / (_fFromMax - _fFromMin) * (_fToMax - _fToMin);
        }

        /// <summary>
        /// Where _fValue lies between _fFromMin and _fFromMax, applied to [_fToMin, _fToMax]; with
        /// _bClamp the progress stays within 0 and 1.
        /// </summary>
        public static float applyPercentageProgress(float _fFromMin, float _fFromMax, float _fValue, float _fToMin, float _fToMax, bool _bClamp)
        {
            float fProgress = _fFromMax == _fFromMin ? 1f : (_fValue - _fFromMin) / (_fFromMax - _fFromMin);
            if (_bClamp) fProgress = Mathf.Clamp01(fProgress);
            return _fToMin + fProgress * (_fToMax - _fToMin);
        }

        public static float applyPercentage01Progress(float _fFromMin, float _fFromMax, float _fValue, float _fToMin, float _fToMax)
        {
            return applyPercentageProgress(_fFromMin, _fFromMax, _fValue, _fToMin, _fToMax, true);
        }

        /// <summary>
        /// The point _fProgress (0 to 1) of the way from x to y.
        /// </summary>
        public static float range(Vector2 _vRange, float _fProgress) { return Mathf.Lerp(_vRange.x, _vRange.y, _fProgress); }

        /// <summary>
        /// A random whole number from x to y, both included.
        /// </summary>
        public static int rangeInt(Vector2 _vRange) { return RandomUtils.rangeInt((int)_vRange.x, (int)_vRange.y + 1); }

        public static string print(this float _f, int _iDecimals) { return _f.ToString("F" + _iDecimals, System.Globalization.CultureInfo.InvariantCulture); }
        public static string print(this Vector3 _v) { return _v.ToString(); }

        public static Vector2 clamp(Vector2 _v, Rect _oRect)
        {
            return new Vector2(Mathf.Clamp(_v.x, _oRect.xMin, _oRect.xMax), Mathf.Clamp(_v.y, _oRect.yMin, _oRect.yMax));
        }

        public static Rect expand(this Rect _oRect, float _fAmount)
        {
            return new Rect(_oRect.x - _fAmount, _oRect.y - _fAmount, _oRect.width + 2f * _fAmount, _oRect.height + 2f * _fAmount);
        }

        public static int clampIndex<T>(List<T> _ao, int _iIndex) { return Mathf.Clamp(_iIndex, 0, _ao.Count - 1); }

        // ================================================================ //
        // ANGLES
        // ================================================================ //

        public static float angleDifference(Vector2 _vA, Vector2 _vB) { return Vector2.Angle(_vA, _vB); }

        /// <summary>
        /// Degrees clockwise from _vFrom to _vTo, from 0 to 360.
        /// </summary>
        public static float angleFrom0to360Clockwise(Vector2 _vFrom, Vector2 _vTo)
        {
            float fAngle = -Vector2.SignedAngle(_vFrom, _vTo);
            return fAngle < 0f ? fAngle + 360f : fAngle;
        }

        public static float angleFrom0to360ClockwiseXZ(Vector3 _vFrom, Vector3 _vTo) { return angleFrom0to360Clockwise(_vFrom.toVector2xz(), _vTo.toVector2xz()); }

        /// <summary>
        /// Degrees from _vFrom to _vTo seen from above, positive clockwise.
        /// </summary>
        public static float signedAngleXZ(this Vector3 _vFrom, Vector3 _vTo) { return -Vector2.SignedAngle(_vFrom.toVector2xz(), _vTo.toVector2xz()); }

        public static float smoothDampAngle(float _fCurrent, float _fTarget, ref float _fVelocity, float _fSmoothTime)
        {
            return Mathf.SmoothDampAngle(_fCurrent, _fTarget, ref _fVelocity, _fSmoothTime);
        }

        public static void rotateTowardsXZ(Transform _oTransform, Vector3 _vDirection, float _fDegreesPerSecond)
        {
            Vector3 vDirection = _vDirection.toYAt(0f);
            if (vDirection.isZero()) return;
            Vector2 vForward = _oTransform.forward.toVector2xz();
            float fMaxDegrees = _fDegreesPerSecond * Time.deltaTime;
            float fAngle = Mathf.Clamp(-Vector2.SignedAngle(vForward, vDirection.toVector2xz()), -fMaxDegrees, fMaxDegrees);
            _oTransform.Rotate(Vector3.up, fAngle, Space.World);
        }

        // ================================================================ //
        // GEOMETRY
        // ================================================================ //

        /// <summary>
        /// Takes _v, given in the frame at _vFromOrigin facing _vFromForward with _vFromUp, to the same
        /// place in the frame at _vToOrigin facing _vToForward with _vToUp.
        /// </summary>
        public static Vector3 transformPoint(this Vector3 _v, Vector3 _vFromOrigin, Vector3 _vFromForward, Vector3 _vFromUp, Vector3 _vToOrigin, Vector3 _vToForward, Vector3 _vToUp)
        {
            Vector3 vLocal = Quaternion.Inverse(Quaternion.LookRotation(_vFromForward, _vFromUp)) * (_v - _vFromOrigin);
            return _vToOrigin + Quaternion.LookRotation(_vToForward, _vToUp) * vLocal;
        }

        public static bool isInsideAllignedCube(Vector3 _vPoint, Vector3 _vCenter, Vector3 _vSize)
        {
            Vector3 v = getRelativePosition01AllignedCube(_vPoint, _vCenter, _vSize);
            return v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f && v.z >= 0f && v.z <= 1f;
        }

        /// <summary>
        /// Where _vPoint lies in the axis-aligned box of centre _vCenter and size _vSize, each axis
        /// from 0 (min side) to 1 (max side).
        /// </summary>
        public static Vector3 getRelativePosition01AllignedCube(Vector3 _vPoint, Vector3 _vCenter, Vector3 _vSize)
        {
            Vector3 v = _vPoint - (_vCenter - _vSize * 0.5f);
            return new Vector3(v.x / _vSize.x, v.y / _vSize.y, v.z / _vSize.z);
        }

        /// <summary>
        /// Reflects the velocity on the surface of normal _vNormal, keeping _fRestitutionXZ of the
        /// horizontal and _fRestitutionY of the vertical speed.
        /// </summary>
        public static Vector3 bounceVelocity(Vector3 _vVelocity, Vector3 _vNormal, float _fRestitutionXZ, float _fRestitutionY)
        {
            Vector3 vNormal = _vNormal.normalized;
            Vector3 vReflected = _vVelocity - 2f * Vector3.Dot(_vVelocity, vNormal) * vNormal;
            return new Vector3(vReflected.x * _fRestitutionXZ, vReflected.y * _fRestitutionY, vReflected.z * _fRestitutionXZ);
        }

        /// <summary>
        /// How many points the segment from _vStart to _vEnd shares with the circle (0 to 2), and
        /// those points.
        /// </summary>
        public static int checkCircleIntersectionWithSegment(Vector2 _vCenter, float _fRadius, Vector2 _vStart, Vector2 _vEnd, out Pair<Vector2, Vector2> _oPoints)
        {
            _oPoints = new Pair<Vector2, Vector2>(Vector2.zero, Vector2.zero);
            Vector2 vDirection = _vEnd - _vStart, vFromCenter = _vStart - _vCenter;
            float a = Vector2.Dot(vDirection, vDirection), b = 2f * Vector2.Dot(vFromCenter, vDirection);
            float c = Vector2.Dot(vFromCenter, vFromCenter) - _fRadius * _fRadius;
            float fDiscriminant = b * b - 4f * a * c;
            if (a == 0f || fDiscriminant < 0f) return 0;
            float fRoot = Mathf.Sqrt(fDiscriminant);
            int iCount = 0;
            foreach (float t in fDiscriminant == 0f ? new[] { -b / (2f * a) } : new[] { (-b - fRoot) / (2f * a), (-b + fRoot) / (2f * a) })
            {
                if (t < 0f || t > 1f) continue;
                if (iCount == 0) _oPoints.First = _vStart + vDirection * t;
                else _oPoints.Second = _vStart + vDirection * t;
                iCount++;
            }
            return iCount;
        }

        // ================================================================ //
        // CURVES AND RANDOM
        // ================================================================ //

        /// <summary>
        /// The curve's value at _f, as a score from 0 to 100 for curves from 0 to 1.
        /// </summary>
        public static float evaluateTo100(AnimationCurve _oCurve, float _f) { return _oCurve.Evaluate(_f) * 100f; }

        /// <summary>
        /// The area under the curve from _fFrom to _fTo, sampled every _fStep.
        /// </summary>
        public static float getCurveAccumulatedValue(AnimationCurve _oCurve, float _fFrom, float _fTo, float _fStep)
        {
            float fSum = 0f;
            for (float t = _fFrom; t < _fTo; t += _fStep) fSum += _oCurve.Evaluate(t) * Mathf.Min(_fStep, _fTo - t);
            return fSum;
        }

        public static Color getRandom(Color[] _ac) { return _ac[RandomUtils.rangeInt(0, _ac.Length)]; }

        /// <summary>
        /// Shuffles the elements from _iFrom up to (not including) _iTo, or the end of the array.
        /// </summary>
        public static void shuffle<T>(T[] _ao, int _iFrom, int _iTo)
        {
            int iTo = Mathf.Min(_iTo, _ao.Length);
            for (int i = iTo - 1; i > _iFrom; i--)
            {
                int j = RandomUtils.rangeInt(_iFrom, i + 1);
                (_ao[i], _ao[j]) = (_ao[j], _ao[i]);
            }
        }

        // ================================================================ //
        // OBJECTS
        // ================================================================ //

        public static bool isNullOrDestroyed(this Object _o) { return _o == null; }

        /// <summary>
        /// Parents _oChild keeping its local values; with the flags its local position, rotation or
        /// scale are reset too.
        /// </summary>
        public static void setParent(this Transform _oChild, Transform _oParent, bool _bResetPosition = false, bool _bResetRotation = false, bool _bResetScale = false)
        {
            _oChild.SetParent(_oParent, false);
            if (_bResetPosition) _oChild.localPosition = Vector3.zero;
            if (_bResetRotation) _oChild.localRotation = Quaternion.identity;
            if (_bResetScale) _oChild.localScale = Vector3.one;
        }

        public static void setActive(List<GameObject> _ao, bool _bActive)
        {
            foreach (GameObject o in _ao) o.SetActive(_bActive);
        }

        public static void setEnabled(Behaviour _o, bool _bEnabled)
        {
            if (_o != null) _o.enabled = _bEnabled;
        }

        public static void setLayerAllHierarchy(this GameObject _o, int _iLayer)
        {
            _o.layer = _iLayer;
            foreach (Transform oChild in _o.transform) oChild.gameObject.setLayerAllHierarchy(_iLayer);
        }

        public static void setMaterial(GameObject _o, Material _oMaterial)
        {
            foreach (Renderer oRenderer in _o.GetComponentsInChildren<Renderer>(true)) oRenderer.material = _oMaterial;
        }

        public static void destroyAllChildrens(GameObject _o)
        {
            foreach (Transform oChild in _o.transform) Object.Destroy(oChild.gameObject);
        }

        public static Transform getChild(GameObject _o, string _sName) { return findChild(_o.transform, _sName, int.MaxValue, true); }

        /// <summary>
        /// The first descendant named _sName, searched breadth first down to _iMaxDepth levels.
        /// </summary>
        public static Transform findChild(Transform _oRoot, string _sName, int _iMaxDepth, bool _bIncludeInactive)
        {
            var aoLevel = new List<Transform> { _oRoot };
            for (int iDepth = 0; iDepth < _iMaxDepth && aoLevel.Count > 0; iDepth++)
            {
                var aoNext = new List<Transform>();
                foreach (Transform oParent in aoLevel)
                {
                    foreach (Transform oChild in oParent)
                    {
                        if (!_bIncludeInactive && !oChild.gameObject.activeInHierarchy) continue;
                        if (oChild.name == _sName) return oChild;
                        aoNext.Add(oChild);
                    }
                }
                aoLevel = aoNext;
            }
            return null;
        }

        /// <summary>
        /// The state of the next sibling of _oTransform.
        /// </summary>
        public static State getNextSibling(Transform _oTransform)
        {
            return _oTransform.parent.GetChild(_oTransform.GetSiblingIndex() + 1).GetComponent<State>();
        }

        /// <summary>
        /// Disables every enabled behaviour of type T but the ignored ones, and returns those it
        /// disabled.
        /// </summary>
        public static List<T> disableAllBehaviours<T>(List<T> _aoIgnore = null) where T : Behaviour
        {
            var aoDisabled = new List<T>();
            foreach (T o in Object.FindObjectsByType<T>(FindObjectsSortMode.None))
            {
                if (!o.enabled || (_aoIgnore != null && _aoIgnore.Contains(o))) continue;
                o.enabled = false;
                aoDisabled.Add(o);
            }
            return aoDisabled;
        }

        /// <summary>
        /// Pauses every playing audio source, and returns them.
        /// </summary>
        public static List<AudioSource> pauseAllAudiosources()
        {
            var aoPaused = new List<AudioSource>();
            foreach (AudioSource o in Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None))
            {
                if (!o.isPlaying) continue;
                o.Pause();
                aoPaused.Add(o);
            }
            return aoPaused;
        }

        public static void playParticles(GameObject _o, bool _bPlay)
        {
            foreach (ParticleSystem oParticles in _o.GetComponentsInChildren<ParticleSystem>(true))
            {
                if (_bPlay) oParticles.Play();
                else oParticles.Stop();
            }
        }

        // ================================================================ //
        // DEBUG DRAWING
        // ================================================================ //

        /// <summary>
        /// Draws a cross of size _fSize at the point for _fDuration seconds (debug lines only).
        /// </summary>
        public static void DrawPoint(this Vector3 _v, float _fSize, Color _c, float _fDuration)
        {
            Debug.DrawLine(_v - Vector3.right * _fSize, _v + Vector3.right * _fSize, _c, _fDuration);
            Debug.DrawLine(_v - Vector3.up * _fSize, _v + Vector3.up * _fSize, _c, _fDuration);
            Debug.DrawLine(_v - Vector3.forward * _fSize, _v + Vector3.forward * _fSize, _c, _fDuration);
        }

        /// <summary>
        /// Draws a flat cross of size _fSize on the XZ plane at the point (debug lines only).
        /// </summary>
        public static void DrawPoint2(this Vector3 _v, float _fSize, Color _c, float _fDuration)
        {
            Debug.DrawLine(_v - new Vector3(1f, 0f, 1f) * _fSize, _v + new Vector3(1f, 0f, 1f) * _fSize, _c, _fDuration);
            Debug.DrawLine(_v - new Vector3(1f, 0f, -1f) * _fSize, _v + new Vector3(1f, 0f, -1f) * _fSize, _c, _fDuration);
        }
    }
}
