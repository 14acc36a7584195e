// Stand-in for UnityEngine: Screen, a window of the size the host sets (default 1920x1080); nothing is shown.
namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        /// <summary>Settable by the host (a Unity player's window size).</summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 96f;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        /// <summary>
        /// Always the whole window; Unity shrinks it on devices with notches or rounded corners.
        /// </summary>
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { new Resolution { width = 1920, height = 1080, refreshRate = 60 } };

        public static void SetResolution(int width, int height, bool fullscreen, int refreshRate = 0)
            => SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, refreshRate);

        /// <summary>
        /// The refresh rate is ignored, so currentResolution stays at 60 Hz; Unity applies the rate
        /// asked for.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int refreshRate = 0)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }

        /// <summary>A new player's window (EngineHost.Reset).</summary>
        internal static void Reset()
        {
            width = 1920; height = 1080; dpi = 96f;
            fullScreenMode = FullScreenMode.FullScreenWindow;
        }
    }
}
