// Stand-in for UnityEngine.Camera: it draws nothing. Its perspective projection is computed from
// its transform (x right, y up, z forward), its vertical field of view and its aspect; its pixels
// are the Screen's, or its target texture's. A render pass only raises onPostRender, with
// Camera.current set to the camera being rendered.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        public static Action<Camera> onPostRender;

        /// <summary>The camera being rendered; null outside a render.</summary>
        public static Camera current { get; private set; }

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get { return FindObjectsByType<Camera>(FindObjectsSortMode.None).FirstOrDefault(o => o.enabled && o.CompareTag("MainCamera")); }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.m_iWidth : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.m_iHeight : Screen.height; } }

        // ---------------------------------------------------------------- rendering

        public void Render()
        {
            Camera oPrevious = current;
            current = this;
            try { onPostRender?.Invoke(this); }
            finally { current = oPrevious; }
        }

        /// <summary>Stand-in for the engine's render pass after LateUpdate: every enabled camera on
        /// an active object is rendered once.</summary>
        internal static void renderAll()
        {
            foreach (Camera o in FindObjectsByType<Camera>(FindObjectsSortMode.None)) if (o.enabled) o.Render();
        }

        // ---------------------------------------------------------------- projection

        float tanHalfFov { get { return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
        float aspect { get { return (float)pixelWidth / pixelHeight; } }

        /// <summary>Viewport x and y (0..1 across the view), z the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 _vPosition)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (_vPosition - transform.position);
            float fX = v.x / (v.z * tanHalfFov * aspect), fY = v.y / (v.z * tanHalfFov);
            return new Vector3((fX + 1f) * 0.5f, (fY + 1f) * 0.5f, v.z);
        }

        /// <summary>Screen x and y in pixels from the bottom left, z the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 _vPosition)
        {
            Vector3 v = WorldToViewportPoint(_vPosition);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        /// <summary>The point seen at screen pixel x, y at distance z in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 _vScreen)
        {
            float fX = (_vScreen.x / pixelWidth * 2f - 1f) * tanHalfFov * aspect * _vScreen.z;
            float fY = (_vScreen.y / pixelHeight * 2f - 1f) * tanHalfFov * _vScreen.z;
            return transform.position + transform.rotation * new Vector3(fX, fY, _vScreen.z);
        }
    }
}
