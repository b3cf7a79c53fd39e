// Stand-in for UnityEngine.Gizmos and GUI: editor and immediate-mode drawing, which draws nothing;
// the gizmo colour is kept.
using System;

namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawWireSphere(Vector3 _vCenter, float _fRadius) { }
        public static void DrawLineStrip(ReadOnlySpan<Vector3> _avPoints, bool _bLooped) { }
    }

    public static class GUI
    {
        public static void Box(Rect _rPosition, string _sText) { }
    }
}
