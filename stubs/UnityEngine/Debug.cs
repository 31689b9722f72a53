// Stand-in for UnityEngine.Debug: log lines go to standard output (a release build: isDebugBuild is false).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild => false;

        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));

        /// <summary>
        /// Draws nothing in this stub; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }
}
