// Stand-in for UnityEngine.Time: a fixed step (1/60 s a frame, 0.02 s a physics step), so every run repeats.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameStep = 1f / 60f;
        static float s_TimeScale = 1f;
        internal static bool s_InFixedStep;
        static float s_NextFixed;

        public static int frameCount { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedTime { get; private set; }
        public static float deltaTime => s_InFixedStep ? fixedDeltaTime : unscaledDeltaTime * s_TimeScale;
        public static float unscaledDeltaTime => frameCount > 0 ? FrameStep : 0f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = value < 0f ? 0f : value; }
        // wall time is not read: real time runs with the loop's frames, so runs repeat
        public static float realtimeSinceStartup => unscaledTime;

        internal static void BeginFrame()
        {
            if (frameCount > 0)
            {
                unscaledTime += FrameStep;
                time += FrameStep * s_TimeScale;
            }
            frameCount++;
        }

        // true while another physics step is due this frame
        internal static bool NextFixedStep()
        {
            if (s_NextFixed > time + 1e-6f) return false;
            fixedTime = s_NextFixed;
            s_NextFixed += fixedDeltaTime;
            return true;
        }

        internal static void Reset()
        {
            frameCount = 0; time = unscaledTime = fixedTime = s_NextFixed = 0f;
            s_TimeScale = 1f; fixedDeltaTime = 0.02f; s_InFixedStep = false;
        }
    }
}
