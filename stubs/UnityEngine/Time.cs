// Stand-in for UnityEngine (Unity 4 engine API): Time, advanced only by the host's frames.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_deltaTime;
        internal static float s_time;
        internal static float s_unscaledDeltaTime;
        internal static float s_unscaledTime;
        internal static int s_frameCount;
        static float s_timeScale = 1f;

        public static float deltaTime { get { return s_deltaTime; } }
        public static float time { get { return s_time; } }
        public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
        public static float unscaledTime { get { return s_unscaledTime; } }
        public static float realtimeSinceStartup { get { return s_unscaledTime; } }
        public static int frameCount { get { return s_frameCount; } }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }
    }
}
