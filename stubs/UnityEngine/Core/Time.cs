// Stand-in for Unity's Time: written from Unity's documented behaviour. Every frame advances by a
// fixed step (captureDeltaTime, default 0.02 s), scaled by timeScale; FixedUpdate runs in fixedDeltaTime steps.
namespace UnityEngine
{
    public static class Time
    {
        static float fixedStepValue = 0.02f;
        static bool inFixedStep;
        static float scaledDelta;

        /// <summary>The length of one frame in unscaled seconds (Unity: a fixed frame time when set).</summary>
        public static float captureDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float time { get; private set; }
        public static float fixedTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }
        public static float deltaTime { get { return inFixedStep ? fixedStepValue : scaledDelta; } }
        public static float fixedDeltaTime { get { return fixedStepValue; } set { fixedStepValue = value > 0f ? value : 0.0001f; } }

        internal static void BeginFrame()
        {
            frameCount++;
            unscaledDeltaTime = captureDeltaTime;
            unscaledTime += unscaledDeltaTime;
            scaledDelta = captureDeltaTime * timeScale;
            time += scaledDelta;
        }
        internal static void BeginFixedStep() { inFixedStep = true; }
        internal static void EndFixedStep() { inFixedStep = false; fixedTime += fixedStepValue; }

        internal static void Reset()
        {
            time = fixedTime = unscaledTime = unscaledDeltaTime = scaledDelta = 0f;
            frameCount = 0; timeScale = 1f; fixedStepValue = 0.02f; captureDeltaTime = 0.02f; inFixedStep = false;
        }
    }
}
