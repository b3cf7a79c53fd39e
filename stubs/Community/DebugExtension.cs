// Stand-in for the community DebugExtension drawing helpers: they draw nothing.
using UnityEngine;

public static class DebugExtension
{
    public static void DrawBounds(Bounds bounds, Color color) { }
    public static void DebugPoint(Vector3 position, Color color) { }
}
