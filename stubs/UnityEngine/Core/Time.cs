// Stand-in for UnityEngine.Time (Unity engine): frame and fixed-step clocks, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal static float frameDelta = 1f / 60f;
        internal static bool inFixedStep;
        private static float _timeScale = 1f;

        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : frameDelta * _timeScale; }
        }

        public static float unscaledDeltaTime
        {
            get { return frameDelta; }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0 ? 0 : value; }
        }

        internal static void Reset()
        {
            time = unscaledTime = realtimeSinceStartup = fixedTime = 0;
            frameCount = 0;
            _timeScale = 1f;
            fixedDeltaTime = 0.02f;
            inFixedStep = false;
        }
    }
}
