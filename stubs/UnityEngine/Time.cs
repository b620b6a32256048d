// Stand-in for UnityEngine.Time: a fixed 1/60 s frame, scaled by timeScale; advanced only by the frame loop.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 60f;

        public static float timeScale { get; set; } = 1f;

        public static float deltaTime => FrameStep * timeScale;

        public static float unscaledDeltaTime => FrameStep;

        /// <summary>Frames begun so far: 0 before the first frame, 1 during it.</summary>
        public static int frameCount { get; internal set; }

        public static float time { get; internal set; }

        public static float realtimeSinceStartup { get; internal set; }

        /// <summary>The end of a frame: scaled and unscaled time move on by one frame step.</summary>
        internal static void Advance()
        {
            time += deltaTime;
            realtimeSinceStartup += FrameStep;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            frameCount = 0;
            time = 0f;
            realtimeSinceStartup = 0f;
        }
    }
}
