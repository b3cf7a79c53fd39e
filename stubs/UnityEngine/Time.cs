// Stand-in for UnityEngine.Time: a fixed step per frame (EngineLoop.frameTime), scaled by
// timeScale; inside FixedUpdate deltaTime is the fixed step.
namespace UnityEngine
{
    public static class Time
    {
        static float s_fDeltaTime, s_fUnscaledDeltaTime;
        static bool s_bInFixedStep;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedTime { get; private set; }
        /// <summary>
        /// Grows by the same frame step as unscaledTime, not by the wall clock as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// Equals time here; Unity's counts from the last scene load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        public static float deltaTime { get { return s_bInFixedStep ? fixedDeltaTime : s_fDeltaTime; } }
        public static float unscaledDeltaTime { get { return s_fUnscaledDeltaTime; } }

        internal static void beginFrame(float _fStep)
        {
            frameCount++;
            s_fUnscaledDeltaTime = _fStep;
            s_fDeltaTime = _fStep * timeScale;
            time += s_fDeltaTime;
            unscaledTime += _fStep;
            realtimeSinceStartup += _fStep;
        }

        internal static void beginFixedStep() { s_bInFixedStep = true; fixedTime += fixedDeltaTime; }
        internal static void endFixedStep() { s_bInFixedStep = false; }

        internal static void reset()
        {
            frameCount = 0; time = unscaledTime = fixedTime = realtimeSinceStartup = 0f;
            s_fDeltaTime = s_fUnscaledDeltaTime = 0f; timeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }
}
