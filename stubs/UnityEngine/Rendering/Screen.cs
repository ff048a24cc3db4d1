// Engine stand-in: UnityEngine.Screen and UnityEngine.SleepTimeout, written from their callers in src.
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// The display: a portrait phone screen of 1080 x 1920 pixels until SetResolution changes it.
    /// Engine.Reset restores the defaults.
    /// </summary>
    public static class Screen
    {
        private const int DefaultWidth = 1080;
        private const int DefaultHeight = 1920;

        private static int screenWidth = DefaultWidth;
        private static int screenHeight = DefaultHeight;

        static Screen()
        {
            Engine.Resetting += () =>
            {
                screenWidth = DefaultWidth;
                screenHeight = DefaultHeight;
                fullScreen = true;
                sleepTimeout = SleepTimeout.SystemSetting;
            };
        }

        /// <summary>Width of the screen in pixels.</summary>
        public static int width
        {
            get { return screenWidth; }
        }

        /// <summary>Height of the screen in pixels.</summary>
        public static int height
        {
            get { return screenHeight; }
        }

        public static bool fullScreen { get; set; } = true;

        /// <summary>Seconds of inactivity before the screen dims, or a SleepTimeout constant.</summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>Switches the resolution; the new size holds from now on.</summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            screenWidth = width;
            screenHeight = height;
            fullScreen = fullscreen;
        }
    }

    /// <summary>Constants for Screen.sleepTimeout.</summary>
    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
