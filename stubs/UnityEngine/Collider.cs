// Stand-in for the engine's colliders and rigid bodies (Collider, BoxCollider, SphereCollider,
// MeshCollider, PhysicsMaterial, Collider2D, CircleCollider2D, PolygonCollider2D, Rigidbody): they
// keep their shape values and no physics runs. PolygonCollider2D.OverlapPoint is computed on its
// points, placed by its transform and seen in the XY plane as the engine's 2D physics does.
namespace UnityEngine
{
    public class PhysicsMaterial : Object
    {
        public float bounciness;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public PhysicsMaterial material;

        /// <summary>The world box around the shape; a shape with no extent is a point at the
        /// object's position.</summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    /// <summary>Its mesh is not here, so its bounds are a point at its position.</summary>
    public class MeshCollider : Collider
    {
    }

    public class Collider2D : Behaviour
    {
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        /// <summary>Whether the world point lies inside the polygon (even-odd rule).</summary>
        public bool OverlapPoint(Vector2 _vPoint)
        {
            if (!isActiveAndEnabled || points.Length < 3) return false;
            bool bInside = false;
            Vector2 vLast = transform.TransformPoint(points[points.Length - 1]);
            foreach (Vector2 vLocal in points)
            {
                Vector2 v = transform.TransformPoint(vLocal);
                if ((v.y > _vPoint.y) != (vLast.y > _vPoint.y) && _vPoint.x < (vLast.x - v.x) * (_vPoint.y - v.y) / (vLast.y - v.y) + v.x) bInside = !bInside;
                vLast = v;
            }
            return bInside;
        }
    }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public bool isKinematic;

        /// <summary>With no physics step to wait for, the body is moved at once.</summary>
        public void MovePosition(Vector3 _vPosition) { transform.position = _vPosition; }
        /// <summary>Nothing simulates the body, so it neither sleeps nor wakes.</summary>
        public void Sleep() { }
        public void WakeUp() { }
    }
}
