// Stand-in for UnityEngine.Time (the Unity engine is not available here): virtual time that the
// engine's loop advances by a fixed step each frame, never the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static float unscaledNow;
        internal static float scaledNow;
        internal static float lastDelta;
        internal static float lastUnscaledDelta;
        internal static int frames;
        internal static float levelLoadTime;

        public static float time { get { return scaledNow; } }
        public static float unscaledTime { get { return unscaledNow; } }
        public static float realtimeSinceStartup { get { return unscaledNow; } }
        public static float timeSinceLevelLoad { get { return scaledNow - levelLoadTime; } }
        public static float deltaTime { get { return lastDelta; } }
        public static float unscaledDeltaTime { get { return lastUnscaledDelta; } }
        public static float smoothDeltaTime { get { return lastDelta; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get { return scaledNow; } }
        public static float fixedUnscaledTime { get { return unscaledNow; } }
        public static float timeScale { get; set; } = 1f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get { return frames; } }
    }
}
