// Stand-in for UnityEngine's Screen, Resolution, Cursor and QualitySettings: a display with no
// window that keeps the values set on it.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        // The sizes the stand-in display offers; the largest is the current one.
        static readonly Resolution[] s_aoResolutions =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
        };
        static Resolution s_oCurrent = s_aoResolutions[s_aoResolutions.Length - 1];

        public static int width { get { return s_oCurrent.width; } }
        public static int height { get { return s_oCurrent.height; } }
        public static Resolution[] resolutions { get { return (Resolution[])s_aoResolutions.Clone(); } }

        /// <summary>Changes the size; there is no window, so full screen changes nothing.</summary>
        public static void SetResolution(int width, int height, bool fullscreen) { s_oCurrent = new Resolution { width = width, height = height }; }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class QualitySettings
    {
        static int s_iLevel;
        public static int vSyncCount = 1;
        public static int GetQualityLevel() { return s_iLevel; }
        public static void SetQualityLevel(int index) { s_iLevel = index; }
    }
}
