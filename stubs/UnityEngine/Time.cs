// Stand-in for UnityEngine.Time and Screen: simulated time advanced by Engine.Step (frames of 1/60 s), a 1080x1920 portrait screen.
namespace UnityEngine
{
    public static class Time
    {
        public static float unscaledTime => (float)Engine.time;

        public static float deltaTime => Engine.deltaTime;
    }

    public static class Screen
    {
        public static int width => 1080;

        public static int height => 1920;

        public static ScreenOrientation orientation => ScreenOrientation.Portrait;
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        AutoRotation = 5
    }
}
