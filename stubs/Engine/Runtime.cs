// Stand-in of the Unity engine: Time, Debug, Application, Screen, Input, Physics and the yield instructions.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static double fixedTimeD;

        public static float fixedTime => (float)fixedTimeD;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Step() => fixedTimeD += Math.Round(fixedDeltaTime, 6);
        internal static void Reset() { fixedTimeD = 0; timeScale = 1f; fixedDeltaTime = 0.02f; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message == null ? "Null" : message.ToString());
    }

    public enum SystemLanguage
    {
        Chinese, English, French, German, Japanese, Korean, Spanish, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>
        /// Always "1.0" here, whereas Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.0";
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        // PERSISTENT_DATA_PATH is read at each access; else a folder under the user's home.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-standin", "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 here, whereas Unity reports the current screen size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    // The host sets the mouse with Engine.SetMouse; it holds for the next frame only.
    public static class Input
    {
        internal static bool down, up;
        internal static Vector3 position;

        /// <summary>
        /// Only button 0 ever reports here, whereas Unity also reports the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static Vector3 mousePosition => position;
    }

    public static class Physics
    {
        internal static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);
        public static Vector3 gravity { get; set; } = DefaultGravity;
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Everything here finishes at once.
    public class AsyncOperation : YieldInstruction { }
}
