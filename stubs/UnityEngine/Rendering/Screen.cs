// Stand-in for UnityEngine.Screen (the Unity engine is not available here): a 1920 by 1080
// screen whose size the host changes with SetResolution; the other settings are kept as values.
namespace UnityEngine
{
    public static class Screen
    {
        private static int m_Width = 1920;
        private static int m_Height = 1080;

        public static int width { get { return m_Width; } }
        public static int height { get { return m_Height; } }
        public static float dpi { get; set; } = 160f;
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>The whole screen: no notch or rounded corners here.</summary>
        public static Rect safeArea { get { return new Rect(0f, 0f, m_Width, m_Height); } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            m_Width = width;
            m_Height = height;
            fullScreen = fullscreen;
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            SetResolution(width, height, fullscreen);
        }
    }
}
