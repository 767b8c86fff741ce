// Stand-in for the engine's Time: a simulated clock advanced by EngineLoop.Step.
namespace UnityEngine
{
    public static class Time
    {
        static float timeScaleValue = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static float fixedTime => time;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get => timeScaleValue;
            set => timeScaleValue = value < 0f ? 0f : value;
        }
        static float levelLoadTime;

        internal static void Advance(float frameTime)
        {
            frameCount++;
            unscaledDeltaTime = frameTime;
            unscaledTime += frameTime;
            // Real time here is only the sum of the simulated frame times, unlike Unity, where
            // realtimeSinceStartup follows the wall clock.
            realtimeSinceStartup += frameTime;
            deltaTime = frameTime * timeScaleValue;
            time += deltaTime;
        }
        internal static void LevelLoaded() => levelLoadTime = time;
        internal static void ResetClock()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = levelLoadTime = 0f;
            frameCount = 0;
            timeScaleValue = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
