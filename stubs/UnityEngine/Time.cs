// Stand-in for Unity's Time (engine not available here). Game time advances only with EngineHost.Frame, never with the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time;
        internal static double s_realtime;
        internal static double s_levelLoadTime;
        internal static float s_deltaTime;
        internal static float s_unscaledDeltaTime;
        internal static float s_smoothDeltaTime;
        internal static bool s_inFixedUpdate;
        static float s_timeScale = 1f;

        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; internal set; }

        public static float time { get { return (float)s_time; } }
        public static float deltaTime { get { return s_inFixedUpdate ? fixedDeltaTime : s_deltaTime; } }
        public static float smoothDeltaTime { get { return s_smoothDeltaTime; } }
        public static float realtimeSinceStartup { get { return (float)s_realtime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_time - s_levelLoadTime); } }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            s_unscaledDeltaTime = dt;
            // realtimeSinceStartup here is only the sum of frame steps, unlike Unity, where it
            // follows the real clock and also moves between frames.
            s_realtime += dt;
            s_deltaTime = dt * s_timeScale;
            s_time += s_deltaTime;
            s_smoothDeltaTime = frameCount == 1 ? s_deltaTime : s_smoothDeltaTime * 0.8f + s_deltaTime * 0.2f;
        }

        internal static void Reset()
        {
            s_time = s_realtime = s_levelLoadTime = 0;
            s_deltaTime = s_unscaledDeltaTime = s_smoothDeltaTime = 0f;
            s_inFixedUpdate = false;
            s_timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
