// Stand-in for the engine's physics queries (Physics, Physics2D, RaycastHit, RaycastHit2D): there
// is no physics world, so every cast hits nothing.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    public struct RaycastHit2D
    {
        /// <summary>
        /// Here only code in this assembly can set point and normal; Unity's RaycastHit2D lets any
        /// code set them.
        /// </summary>
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Collider2D collider { get; internal set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray _oRay, out RaycastHit _oHit) { _oHit = default; return false; }
        public static bool Raycast(Ray _oRay, out RaycastHit _oHit, float _fMaxDistance, int _iLayerMask) { _oHit = default; return false; }
        public static bool Linecast(Vector3 _vStart, Vector3 _vEnd, out RaycastHit _oHit, int _iLayerMask) { _oHit = default; return false; }

        public static bool SphereCast(Vector3 _vOrigin, float _fRadius, Vector3 _vDirection, out RaycastHit _oHit, float _fMaxDistance, int _iLayerMask)
        {
            _oHit = default; return false;
        }
        public static RaycastHit[] SphereCastAll(Vector3 _vOrigin, float _fRadius, Vector3 _vDirection, float _fMaxDistance, int _iLayerMask) { return new RaycastHit[0]; }

        public static bool CapsuleCast(Vector3 _vPoint1, Vector3 _vPoint2, float _fRadius, Vector3 _vDirection, out RaycastHit _oHit, float _fMaxDistance, int _iLayerMask)
        {
            _oHit = default; return false;
        }
        public static RaycastHit[] CapsuleCastAll(Vector3 _vPoint1, Vector3 _vPoint2, float _fRadius, Vector3 _vDirection, float _fMaxDistance, int _iLayerMask) { return new RaycastHit[0]; }
    }

    public static class Physics2D
    {
        public static RaycastHit2D CircleCast(Vector2 _vOrigin, float _fRadius, Vector2 _vDirection, float _fDistance, int _iLayerMask) { return default; }
    }
}
