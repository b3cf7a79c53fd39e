// Stand-in for the community Math3d helpers the game calls: segment projection and capsule
// overlap, computed for real.
using UnityEngine;

public static class Math3d
{
    /// <summary>
    /// The point of the segment that starts at lineStart and runs lineLength along lineDirection
    /// (on the XZ plane) reached by projecting point along projectionDirection.
    /// </summary>
    public static Vector3 ProjectPointOnLineSegment(Vector3 lineStart, Vector2 lineDirection, Vector2 projectionDirection, float lineLength, Vector3 point)
    {
        Vector2 vLine = lineDirection.normalized, vProjection = projectionDirection.normalized;
        float fAlong = Vector2.Dot(vLine, vProjection);
        float t = fAlong == 0f ? 0f : Vector2.Dot(new Vector2(point.x - lineStart.x, point.z - lineStart.z), vProjection) / fAlong;
        t = Mathf.Clamp(t, 0f, lineLength);
        return lineStart + new Vector3(vLine.x, 0f, vLine.y) * t;
    }

    /// <summary>
    /// Whether capsule A (axis a1-a2, radius ra) and capsule B overlap.
    /// </summary>
    public static bool CapsuleVsCapsuleCollision(Vector3 a1, Vector3 a2, float ra, Vector3 b1, Vector3 b2, float rb)
    {
        return SegmentsSqrDistance(a1, a2, b1, b2) <= (ra + rb) * (ra + rb);
    }

    static float SegmentsSqrDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
    {
        Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
        float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
        float s, t;
        if (a <= 1e-8f && e <= 1e-8f) return r.sqrMagnitude;
        if (a <= 1e-8f) { s = 0f; t = Mathf.Clamp01(f / e); }
        else
        {
            float c = Vector3.Dot(d1, r);
            if (e <= 1e-8f) { t = 0f; s = Mathf.Clamp01(-c / a); }
            else
            {
                float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
                s = denom != 0f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
                t = (b * s + f) / e;
                if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
            }
        }
        return (p1 + d1 * s - (p2 + d2 * t)).sqrMagnitude;
    }
}
